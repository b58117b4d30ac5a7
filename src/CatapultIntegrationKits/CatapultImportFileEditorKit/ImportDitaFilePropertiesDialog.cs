/*
 * Edits the properties of a DITA import file and prepares a DitaImporter for it. The editor, and
 * through it the project, is found from the dialog's caller. Outside preview mode, init creates a
 * working subfolder under the project's temp folder. ScanSourceFiles reads the '|'-separated
 * source list from the root dialog's property bag, hands it to a lazily created importer, fills an
 * ImporterController with the document, sources and temp folder, and returns true.
 */
using System;
using System.Windows.Forms;

using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.CatapultProjectKit;
using TELTATRO.CatapultImportUserInterfaceKit;
using TELTATRO.CatapultDitaImportKit;
using TELTATRO.CatapultDitaImportUserInterfaceKit;

namespace TELTATRO.CatapultImportFileEditorKit
{
	public class ImportDitaFilePropertiesDialog : PropertiesDialog, IDitaImportDialog
	{
		/// <summary>
		/// Stays null until OnDialogInit runs outside preview mode.
		/// </summary>
		private IUrl mTempFolder;
		private UrlList mMifFiles;
		private UrlList mMifBookFiles;
		private CatapultImportDitaFile mImportDocument;
		private DitaImporter mImporter;

		public IUrl TempFolder
		{
			get	{ return mTempFolder; }
		}

		public CatapultImportDitaFile ImportDocument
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
	        get	{ return Editor?.Project; }
	    }

	    public CatapultImportDitaFileEditor Editor
	    {
	        get
	        {
	            // Null when the caller has no editor of this type, and Project is then null too.
	            return CommandRouter.FindEditor(Caller) as CatapultImportDitaFileEditor;
	        }
	    }

		public ImportDitaFilePropertiesDialog()
		{
			// Edited values and accepted values live in one shared bag.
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
				// Needs a resolved editor with a project, since Project is dereferenced here.
				mTempFolder = Project.TempFolder.AddFolder("DitaImport1");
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
			// The importer is created once and reused, and each scan replaces its source URLs.
			if (mImporter == null)
				mImporter = new DitaImporter();

			UrlList sources = new UrlList(RootDialog.PropertyBag.GetString("attribute_SourceFiles"), '|');
			mImporter.SourceUrls = sources;

			ImporterController ic = new ImporterController(this);
			ic.ImportDocument = mImportDocument;
			ic.SourceFiles = sources;
			ic.TempFolder = mTempFolder;

		    return true;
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
		#region IDitaImportDialog Implementation
		/// <summary>
		/// The interface's temp URL is the base dialog's own TempUrl.
		/// </summary>
		IUrl IDitaImportDialog.TempUrl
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
	}
}
