/*
 * A properties dialog for an Excel import document. It scans the chosen source files through an
 * ImporterController and passes the XML files the scan yields to an MsExcelImporter. Outside
 * preview mode, OnDialogInit creates a temp subfolder in the project. ScanSourceFiles later hands
 * that folder, the import document and the '|'-separated source file list to the controller. The
 * project is reached through the editor found for the dialog's caller.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CatapultMsExcelImportKit;
using TELTATRO.CoreKit;
using TELTATRO.CommonInterfacesKit;
using TELTATRO.CatapultMsExcelImportUserInterfaceKit;
using TELTATRO.CatapultImportUserInterfaceKit;
using TELTATRO.CatapultProjectKit;

namespace TELTATRO.CatapultImportFileEditorKit {
	public class ImportExcelFilePropertiesDialog : PropertiesDialog, IExcelImportDialog {
        public CatapultImportExcelFile ImportDocument { get; set; }
        public CatapultProject Project { get { return Editor?.Project; } }
        private CatapultImportFileEditor Editor { get { return CommandRouter.FindEditor(Caller) as CatapultImportFileEditor; } }
        public IImporter Importer { get { return mImporter; } }

        private MsExcelImporter mImporter; 

		private IUrl mTempFolder;
		private UrlList mXmlFiles;

		public ImportExcelFilePropertiesDialog() {
			PropertyBag = new PropertyBag(DialogPropertyPath.Delimiter);
			AcceptPropertyBag = PropertyBag;
		}
		protected override void OnDialogInit(EventArgs e) {
			base.OnDialogInit(e);

			// In preview mode no temp folder is made, so mTempFolder stays null and
			// ScanSourceFiles passes null to the controller.
			if (!PreviewMode)
                mTempFolder = Project.TempFolder.AddFolder("MsExcelImport");
		}
		public UrlList CollectStylesheets() {
            return Project?.CollectStylesheets();
		}
		public bool ScanSourceFiles() {

			var sourceFiles = new UrlList(RootDialog.PropertyBag.GetString("attribute_SourceFiles"), '|');
			var controller = new ImporterController(this);
				controller.ImportDocument = ImportDocument;
				controller.SourceFiles = sourceFiles;
				controller.TempFolder= mTempFolder;

			bool result = controller.ScanSourceFiles();

			// The importer is created once, even when the scan fails, so Importer is non-null
			// after the first call. Its SourceUrls change only when the scan succeeds.
			if (mImporter == null)
				mImporter = new MsExcelImporter();

			if (result) {
				mXmlFiles = controller.XmlFiles;
				mImporter.SourceUrls = controller.XmlFiles;
			}

			return result;
		}
		IUrl IExcelImportDialog.TempUrl {
			get { return TempUrl; }
			set { TempUrl = value; }
		}
	}
}
