using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using TELTATRO.CatapultFrameImportUserInterfaceKit;
using TELTATRO.CatapultImportUserInterfaceKit;
using TELTATRO.CatapultImportWpfKit;
using TELTATRO.CatapultMsWordImportKit;
using TELTATRO.CatapultProjectKit;
using TELTATRO.CoreKit;

namespace TELTATRO.CatapultMsWordImportUserInterfaceKit
{
	/// <summary>The dialog that a Word import works for.</summary>
	public interface IWordImportDialog : IImportDialog
	{
		IUrl TempUrl { get; set; }
	}

	/// <summary>Imports .docx files, through their WordML, as topics in Content/.</summary>
	public class ImporterController : StyledImporterController
	{
		private CatapultImportWordFile mFile;

		public ImporterController(IWin32Window owner) : base(owner) { }

		/// <summary>Writes the styles and document parts of each .docx into one WordML file; false where none exists.</summary>
		public bool ScanSourceFiles()
		{
			Url folder = StartScan();
			// Missing sources are skipped silently.
			foreach (Url source in SourceFiles.Where(u => u.DoesFileExist()))
				using (ZipArchive zip = new ZipArchive(File.OpenRead(source.ToFileSystemPath())))
				{
					XmlFiles.Add(folder.AddFile(source.GetFileName() + ".xml"));
					// The document part's children go straight under the root, beside the styles
					// part, so Read finds both.
					new XElement(MsWordImporter.W + "wordDocument", Part(zip, "word/styles.xml"), Part(zip, "word/document.xml")?.Elements()).Save(XmlFiles.Last().ToFileSystemPath());
				}
			// False when no listed source exists.
			return XmlFiles.Count > 0;
		}

		protected override void Convert()
		{
			mFile = (CatapultImportWordFile)ImportDocument;
			StringList topicStyles = mFile.NewTopicStyles;
			// Rescans first, so the WordML matches the current sources.
			ScanSourceFiles();
			MsWordImporter importer = new MsWordImporter { SourceUrls = XmlFiles };
			importer.ImportAsync().Wait();
			foreach (XElement doc in importer.Documents)
			{
				BeginTopic((string)doc.Attribute("Name"));
				foreach (XElement para in doc.Elements("P"))
				{
					string style = (string)para.Attribute("Style");
					XElement p = Format(mFile.ParagraphStylesMap, style, "p");
					foreach (XElement run in para.Elements("R"))
					{
						// Unstyled runs add their text to the paragraph itself; styled runs become
						// a nested span.
						XElement r = run.Attribute("Style") == null ? p : Format(mFile.CharacterStylesMap, (string)run.Attribute("Style"), "span");
						r.Add(run.Value);
						if (r != p)
							p.Add(r);
					}
					// A topic starts when the paragraph's style name, as Read reports it, is in
					// NewTopicStyles.
					AddParagraph(p, topicStyles.Contains(style));
				}
				EndTopic();
			}
		}

		private XElement Format(Dictionary<string, KeyValuePair<string, string>> map, string style, string element)
		{
			KeyValuePair<string, string> to;
			// An unmapped style leaves the default pair, so a null mapped style is passed on.
			map.TryGetValue(style, out to);
			return Format(style, to.Key, mFile.PreserveSourceStyles, element);
		}
	}

	/// <summary>The paragraph or character style map; a (mapped style, type) value shows the mapped style.</summary>
	public class ImportMapStylesDialogPage : CatapultFrameImportUserInterfaceKit.ImportMapStylesDialogPage
	{
		public ImportMapStylesDialogPage(bool paragraph) : base(paragraph ? StyleMapType.Paragraph : StyleMapType.Character)
		{
			Text = paragraph ? "Paragraph Styles" : "Character Styles";
			((DataGridView)Controls["mGrid"]).CellFormatting += (s, e) => e.Value = e.Value is KeyValuePair<string, string> mapping ? mapping.Key : e.Value;
		}
	}

	/// <summary>Word import pages and importer; the flags (for the host's other wizards) are ignored.</summary>
	public class WordImportWizardViewModel : WizardViewModel
	{
		public WordImportWizardViewModel(CatapultImportWordFile importFile, PropertyBag bag, bool registerSettingsManager, bool bindSettingsStorage, bool markAsDirectProjectImport)
		{
			var general = new GeneralImportSettingsPageViewModel(this, importFile, bag, "MS Word files|*.docx");
			Pages.Add(general);
			Pages.Add(new StylesImportSettingsPageViewModel(this, importFile, bag));
			Pages.Add(new AdvancedImportSettingsPageViewModel(this, importFile, bag,
				new Dictionary<string, string> { { "PreserveSourceStyles", "Preserve the sources' style names" } }));
			Importer = new WordImporterViewModel(general);
		}
	}

	/// <summary>Scans the listed .docx files through the controller, for the styles they use.</summary>
	public class WordImporterViewModel : ImporterViewModel
	{
		public WordImporterViewModel(GeneralImportSettingsPageViewModel general) : base(general) { }

		/// <summary>One at a time, as they write the same files.</summary>
		protected override UrlList Scan(UrlList sources)
		{
			ImporterController ic = new ImporterController(null) { SourceFiles = sources, TempFolder = General.ImportFile.Project.TempFolder.AddFolder("MsWordImport") };
			lock (General)
			{
				ic.ScanSourceFiles();
				// Styles are set inside the lock, so they match the WordML just written.
				Styles = new[] { "paragraph", "character" }.ToDictionary(k => k, new MsWordImporter { SourceUrls = ic.XmlFiles }.GetStyles);
			}
			// Raised on the worker thread that runs Scan.
			OnPropertyChanged("Styles");
			// Returns the existing sources, not the WordML files.
			return new UrlList(sources.Where(u => u.DoesFileExist()));
		}

		/// <summary>A Word import file's Files are its sources, which an older scan must not replace.</summary>
		public override void UpdateImportDocument() { }
	}
}
