/*
 * A properties dialog for an HTML import document. It holds the import document, a temp folder
 * created under the project's temp folder outside preview mode, and the source file list, which is
 * read as a '|'-separated string from the root dialog's property bag. The importer exposed through
 * Importer is created on demand by ScanSourceFiles. The project comes from the editor found for
 * the dialog's caller, and the dialog's property bag also serves as its AcceptPropertyBag.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CatapultProjectKit;
using TELTATRO.CommonInterfacesKit;
using TELTATRO.CoreKit;
using TELTATRO.CatapultHtmlImportUserInterfaceKit;
using TELTATRO.CatapultImportUserInterfaceKit;

namespace TELTATRO.CatapultImportFileEditorKit {
	public class ImportHtmlFilePropertiesDialog : PropertiesDialog, IHtmlImportDialog {

		private IUrl mTempFolder;
		private UrlList mMifFiles;
		private UrlList mMifBookFiles;
		private CatapultImportHtmlFile mImportDocument;
		private HtmlImporterController mImporter;

		public IUrl TempFolder { get { return mTempFolder; } }
		public CatapultImportHtmlFile ImportDocument {
			get { return mImportDocument; }
			set {
				// The document is stored before LoadImportDocument runs, so that method sees the
				// new value in mImportDocument.
				mImportDocument = value;
				LoadImportDocument();
			}
		}
		public HtmlImporterController Importer { get { return mImporter; } }

		/// <summary>
		/// Editor is looked up from Caller on each access, and Project is null when no
		/// CatapultImportHtmlFileEditor is found.
		/// </summary>
		public CatapultProject Project { get { CatapultImportHtmlFileEditor editor = Editor; return editor == null ? null : editor.Project; } }
		public CatapultImportHtmlFileEditor Editor { get { return CommandRouter.FindEditor(Caller) as CatapultImportHtmlFileEditor; } }

		public ImportHtmlFilePropertiesDialog() {
			PropertyBag = new PropertyBag(DialogPropertyPath.Delimiter);
			AcceptPropertyBag = PropertyBag;
		}
		protected override void OnAcceptInput(EventArgs e) {
			base.OnAcceptInput(e);
		}
		protected override bool OnControlClicked(Control c) {
			return base.OnControlClicked(c);
		}
		protected override void OnUpdateUI(Control c) {
			base.OnUpdateUI(c);
		}
		protected override void OnDialogInit(EventArgs e) {
			base.OnDialogInit(e);

			// In preview mode mTempFolder stays null, and TempFolder returns null.
			if (!PreviewMode)
				mTempFolder = Project.TempFolder.AddFolder("HtmlImport1");
		}
		public bool ScanSourceFiles() {

			// The importer is created on the first scan with a null argument and then kept for
			// later calls.
			if (mImporter == null)
				mImporter = new HtmlImporterController(null);

			var sourceFiles = new UrlList(RootDialog.PropertyBag.GetString("attribute_SourceFiles"), '|');
			var controller = new HtmlImporterController(this);
				controller.ImportDocument = mImportDocument;
				controller.SourceFiles = sourceFiles;
				controller.TempFolder= mTempFolder;

			return true;
		}
		public UrlList CollectStylesheets() {
			return Project.CollectStylesheets();
		}
		protected void LoadImportDocument() {
		}
		/// <summary>
		/// Maps the interface's TempUrl onto the dialog's own TempUrl property, so both names read
		/// and write one value.
		/// </summary>
		IUrl IHtmlImportDialog.TempUrl {
			get { return TempUrl; }
			set { TempUrl = value;  }
		}
	}
}
