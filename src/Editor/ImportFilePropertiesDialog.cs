/*
 * Holds a tabbed dialog for setting up a Word import. The constructor registers seven pages and
 * one property bag, which all pages share. Outside preview mode, initialising the dialog creates
 * an "MsWordImport" subfolder under the project's temp folder. ScanSourceFiles reads the source
 * file list from the root dialog's bag and runs an ImporterController over it. On success it
 * passes the resulting XML files to an importer that is created on first use. Project is reached
 * through the editor found for Caller, so it is null when that editor is missing or of another
 * type.
 */
using System;
using System.Text;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.CatapultProjectKit;
using TELTATRO.CatapultImportUserInterfaceKit;
using TELTATRO.CatapultMsWordImportKit;
using TELTATRO.CatapultMsWordImportUserInterfaceKit;



namespace TELTATRO.CatapultImportFileEditorKit 
{
	public class ImportFilePropertiesDialog : PropertiesDialog, IWordImportDialog
	{
		IUrl mTempFolder;
		UrlList mXmlFiles;
		CatapultImportWordFile mImportDocument;
		MsWordImporter mImporter;
		IUrl mPrimaryCss;


		public IUrl TempFolder
		{
			get {return mTempFolder;}
		}

		public CatapultImportWordFile ImportDocument
		{
			get {return mImportDocument;}
			set {mImportDocument = value; LoadImportDocument();}
		}
	
		public CommonInterfacesKit.IImporter Importer
		{
			get {return mImporter;}
		}

		public CatapultProject Project
		{
			get
			{
				CatapultImportFileEditor editor = this.Editor;
				if(editor==null) return null;
				return editor.Project;
			}
		}

		public CatapultImportFileEditor Editor
		{
			get
			{
				return CommandRouter.FindEditor(Caller) as CatapultImportFileEditor;
			}
		}

		public ImportFilePropertiesDialog()
		{
			AddPage(new ImportSelectSourceFilesDialogPage(), "SourceFiles");
			AddPage(new ImportBreakOnStylesDialogPage(), "TopicBreakers");
			AddPage(new ImportOptionsDialogPage(), "Options");
			AddPage(new ImportSelectStylesDialogPage(), "Stylesheet");
			AddPage(new ImportMapStylesDialogPage(true), "ParagraphStyleMap");
			AddPage(new ImportMapStylesDialogPage(false), "CharacterStyleMap");
			AddPage(new GeneratedFilesDialogPage(), "GeneratedFiles");
			// AcceptPropertyBag points at the same instance as PropertyBag, so the pages and
			// acceptance share one set of values.
			this.PropertyBag = new PropertyBag(TELTATRO.AppKit.DialogPropertyPath.Delimiter);
			this.AcceptPropertyBag = this.PropertyBag;
		}

		protected override void OnAcceptInput(EventArgs e)
		{
			base.OnAcceptInput (e);
		}

		protected override bool OnControlClicked(Control c)
		{
			return base.OnControlClicked (c);
		}

		protected override void OnDialogInit(EventArgs e)
		{
			base.OnDialogInit(e);
			// In preview mode mTempFolder stays null, and a later ScanSourceFiles hands that null
			// folder to the controller.
			if (!PreviewMode)
				mTempFolder = this.Project.TempFolder.AddFolder("MsWordImport");
		}

		protected override void OnUpdateUI(Control c)
		{
			base.OnUpdateUI(c);
		}

		public bool ScanSourceFiles()
		{
			string sourceFilesString = this.RootDialog.PropertyBag.GetString("attribute_SourceFiles");
			// A stored value such as "a.doc|b.doc" yields two source URLs.
			UrlList sourceFiles = new UrlList(sourceFilesString, '|');
			ImporterController controller = new ImporterController(this);
			controller.ImportDocument = mImportDocument;
			controller.SourceFiles = sourceFiles;
			controller.TempFolder = mTempFolder;
			bool success = controller.ScanSourceFiles();
			// The importer is created even when the scan fails. Its SourceUrls change only on
			// success, so a failed rescan keeps the previous XML files.
			if(mImporter==null) 
				mImporter = new MsWordImporter();
			if(success) 
			{
				mXmlFiles = controller.XmlFiles;
				mImporter.SourceUrls = controller.XmlFiles;
			}
			return success;
		}

		public UrlList CollectStylesheets()
		{
			return Project.CollectStylesheets();
		}

		protected void WriteImportDocument()
		{
		}

		protected void LoadImportDocument()
		{
		}
	}
}
