/*
 * Edits the properties of a Word import file and prepares an MsWordImporter from a scan of its
 * sources. The editor, and through it the project, comes from the dialog's caller. Outside preview
 * mode, init creates a working subfolder under the project's temp folder. ScanSourceFiles gives an
 * ImporterController the root dialog's '|'-separated source list, the document and the temp
 * folder. After a successful scan it keeps the controller's XML file list and makes that list the
 * importer's sources.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.CatapultProjectKit;
using TELTATRO.CatapultImportUserInterfaceKit;
using TELTATRO.CatapultMsWordImportKit;
using TELTATRO.CatapultMsWordImportUserInterfaceKit;

namespace TELTATRO.CatapultImportFileEditorKit
{
	public class ImportWordFilePropertiesDialog : PropertiesDialog, IWordImportDialog
	{
		/// <summary>
		/// Stays null until OnDialogInit runs outside preview mode.
		/// </summary>
		private IUrl mTempFolder;
		private UrlList mXmlFiles;
		private CatapultImportWordFile mImportDocument;
		private MsWordImporter mImporter;

		public IUrl TempFolder
		{
			get	{ return mTempFolder; }
		}

		public CatapultImportWordFile ImportDocument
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

		public CatapultImportFileEditor Editor
		{
			get
			{
				// Null when no matching editor is found, which also makes Project null.
				return CommandRouter.FindEditor(Caller) as CatapultImportFileEditor;
			}
		}

		public ImportWordFilePropertiesDialog()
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
				mTempFolder = Project.TempFolder.AddFolder("MsWordImport");
			}
		}

		protected override void OnUpdateUI(Control c)
		{
			base.OnUpdateUI(c);
		}
		#endregion

		#region Interface
		public bool ScanSourceFiles()
		{
			UrlList sources = new UrlList(RootDialog.PropertyBag.GetString("attribute_SourceFiles"), '|');

			ImporterController ic = new ImporterController(this);
			ic.ImportDocument = mImportDocument;
			ic.SourceFiles = sources;
			ic.TempFolder = mTempFolder;

			// The scan runs before the importer is touched, so its result decides whether the
			// importer's sources change.
			bool result = ic.ScanSourceFiles();

			// Created once, even if the scan fails, and reused on later scans.
			if (mImporter == null)
				mImporter = new MsWordImporter();

			// On failure, the XML list and importer sources from any earlier successful scan are
			// kept.
			if (result)
			{
			    mXmlFiles = ic.XmlFiles;
			    mImporter.SourceUrls = ic.XmlFiles;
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

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() 
		{
			this.SuspendLayout();
			// 
			// ImportWordFilePropertiesDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(192F, 192F);
			this.ClientSize = new System.Drawing.Size(1314, 1194);
			this.MinimumSize = new System.Drawing.Size(500, 1265);
			this.Name = "ImportWordFilePropertiesDialog";
			this.RegistryKey = "TELTATRO.AppKit.PropertiesDialog_1784421613";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
		#region ImportDialog Implementation
		/// <summary>
		/// Forwards the interface's temp URL to the base dialog's TempUrl.
		/// </summary>
		IUrl IWordImportDialog.TempUrl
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
