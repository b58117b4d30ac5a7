/*
 * Edits the properties of a FrameMaker import file and prepares a FrameImporter from a scan of its
 * sources. The editor, and through it the project, comes from the dialog's caller. Outside preview
 * mode, init creates a working subfolder under the project's temp folder. ScanSourceFiles passes
 * the '|'-separated source list from the root dialog, together with the document and temp folder,
 * to an ImporterController. When that controller's scan succeeds, the MIF and MIF book lists it
 * produced are copied into this dialog and into the importer.
 */
using System;
using System.Windows.Forms;

using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.CatapultProjectKit;
using TELTATRO.CatapultImportUserInterfaceKit;
using TELTATRO.CatapultFrameImportKit;
using TELTATRO.CatapultFrameImportUserInterfaceKit;

namespace TELTATRO.CatapultImportFileEditorKit
{
    public class ImportFrameFilePropertiesDialog : PropertiesDialog, IFrameImportDialog
	{
	    #region Member Variables
		/// <summary>
		/// Stays null until OnDialogInit runs outside preview mode. It is passed to the controller
		/// on each scan.
		/// </summary>
		private IUrl mTempFolder;
		private UrlList mMifFiles;
		private UrlList mMifBookFiles;
		private CatapultImportFrameFile mImportDocument;
		private FrameImporter mImporter;
	    #endregion

	    #region Properties
		public IUrl TempFolder
		{
			get	{ return mTempFolder; }
		}

		public CatapultImportFrameFile ImportDocument
		{
			get	{ return mImportDocument;	}
			set	
			{	
				mImportDocument = value;
				// Assigning a document immediately triggers a load from it.
				LoadImportDocument();
			}
		}

		public CommonInterfacesKit.IImporter Importer
		{
			get	{ return mImporter;	}
		}

	    public CatapultProject Project
	    {
	        get { return Editor?.Project; }
	    }

	    public CatapultImportFrameFileEditor Editor
	    {
            // Null when the caller has no editor of this type, which also makes Project null.
            get { return CommandRouter.FindEditor(Caller) as CatapultImportFrameFileEditor; }
	    }
	    #endregion

	    #region Methods
		public ImportFrameFilePropertiesDialog()
		{
			// Edited values and accepted values share one bag.
			PropertyBag = new PropertyBag(DialogPropertyPath.Delimiter);
			AcceptPropertyBag = PropertyBag;
		}

		#region Event/InputHandling
		protected override void OnAcceptInput(EventArgs e)
		{
			base.OnAcceptInput(e);
		}

		protected override bool OnControlClicked(Control c)
		{
			return base.OnControlClicked(c);
		}

		protected override void OnDialogInit(EventArgs e)
		{
			base.OnDialogInit(e);

			if (!PreviewMode)
			{
				// Needs a resolved editor with a project, because Project is dereferenced here.
				mTempFolder = Project.TempFolder.AddFolder("FrameImport1");
			}
		}

		protected override void OnUpdateUI(Control c)
		{
			base.OnUpdateUI(c);
		}
	    #endregion

		#region Interface

        #region Methods
		public bool ScanSourceFiles()
		{
			// For example, "a.mif|b.book" yields two source URLs.
			UrlList sources = new UrlList(RootDialog.PropertyBag.GetString("attribute_SourceFiles"), '|');

			ImporterController ic = new ImporterController(this);
			ic.ImportDocument = mImportDocument;
			ic.SourceFiles = sources;
			ic.TempFolder = mTempFolder;

			bool result = ic.ScanSourceFiles();

			// The importer is created even when the scan fails, so Importer is non-null after the
			// first scan.
			if (mImporter == null)
				mImporter = new FrameImporter();

			// On failure, the MIF lists and importer sources from any earlier successful scan stay
			// in place.
			if (result)
			{
				mMifFiles = ic.MifFiles;
				mMifBookFiles = ic.MifBookFiles;
				mImporter.SourceUrls = ic.MifFiles;
				mImporter.MifBooks = ic.MifBookFiles;
			}
			return result;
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
		#endregion
			
		#region IFrameImportDialog Implementation
		/// <summary>
		/// Reads and writes the base dialog's TempUrl.
		/// </summary>
		IUrl IFrameImportDialog.TempUrl
		{
			get
			{
				return base.TempUrl;
			}
			set
			{
				base.TempUrl = value;
			}
		}
		#endregion
		#endregion
		#endregion
	}
}
