using System.Windows.Forms;
using TELTATRO.CatapultDitaImportKit;
using TELTATRO.CatapultImportUserInterfaceKit;
using TELTATRO.CatapultProjectKit;
using TELTATRO.CoreKit;

namespace TELTATRO.CatapultDitaImportUserInterfaceKit
{
	/// <summary>The dialog that a DITA import works for.</summary>
	public interface IDitaImportDialog : IImportDialog
	{
		IUrl TempUrl { get; set; }
	}

	/// <summary>Imports DITA topics and maps as XHTML topics in the project's Content folder, and adds the import styles to PrimaryCss.</summary>
	public class ImporterController : ImporterControllerBase
	{
		public ImporterController(IWin32Window owner) : base(owner) { }

		protected override void Convert()
		{
			CatapultImportDitaFile file = (CatapultImportDitaFile)ImportDocument;
			DitaImporter importer = new DitaImporter { SourceUrls = SourceFiles, PreserveSourceStyles = file.PreserveSourceStyles };
			importer.ImportAsync().Wait();
			foreach (DitaTopic topic in importer.Topics)
				WriteTopic(Project.ContentFolder.AddFile(topic.Path), topic.Title, topic.Body);
			foreach (var image in importer.Images)
				System.IO.File.Copy(image.Value.ToFileSystemPath(), TempPathOf(Project.ContentFolder.AddFile(image.Key)), true);
			AddStylesToStylesheet(file.ImportStyles.Names);
		}
	}
}
