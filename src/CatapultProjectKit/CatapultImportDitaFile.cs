using System.Xml;

namespace TELTATRO.CatapultProjectKit
{
	/// <summary>A DITA import file (.flimpdita): DITA topics and maps to import as topics.</summary>
	public class CatapultImportDitaFile : CatapultImportFile
	{
		public const string Extension = "flimpdita";

		public CatapultImportDitaFile(CatapultProject project) : base(project) { }

		/// <summary>The sources' styles to add to the stylesheet, kept in the child element ImportStyles.</summary>
		public ImportStyles ImportStyles { get; private set; }

		public bool PreserveSourceStyles { get { return LookupAttributeBool("PreserveSourceStyles", false); } }

		protected override void LoadEdited()
		{
			ImportStyles = new ImportStyles(GetList("ImportStyles", false)?.OuterXml);
		}

		protected override void WriteBack()
		{
			base.WriteBack();
			Root.ReplaceChild(Document.ImportNode(ImportStyles.XmlDocument.DocumentElement, true), GetList("ImportStyles", true));
		}
	}
}
