/*
 * Edits a Confluence import document by reusing the HTML import editor and swapping in a
 * Confluence import file, property pages, importer and credential handling. The inherited OnOpened
 * calls CreateImportFile, so the stored import file is a CatapultImportConfluenceFile, and
 * ConfluenceImportFile can reach its Username, Password and credential state. LoadPropertyPages
 * builds one wizard view model whose page view models back the General, workspace selection and
 * advanced tabs. It keeps the General page so a reimport can first push that page's form content
 * into the property bag. The reimport command is offered only when the document lists files and
 * has a credential, and closing the editor cleans up the view model.
 */
using System;
using System.Threading.Tasks;
using TELTATRO.AppKit;
using TELTATRO.CatapultConfluenceImportUserInterfaceKit;
using TELTATRO.CatapultProjectKit;
using TELTATRO.CommonInterfacesKit;
using TELTATRO.CoreKit;
using TELTATRO.CatapultImportUserInterfaceKit;
using System.Windows.Forms;
using System.Linq;
using Application = TELTATRO.AppKit.Application;

namespace TELTATRO.CatapultImportFileEditorKit
{
	public class CatapultImportConfluenceFileEditor : CatapultImportHtmlFileEditor
	{
		#region Fields
		/// <summary>
		/// Created in LoadPropertyPages; the page view models for the General, WorkspaceSelection
		/// and AdvancedOptions tabs all come from this one object.
		/// </summary>
		private ConfluenceImportWizardViewModel _viewModel;
		#endregion

		public override string RegistryRoot { get { return "CatapultImportFileEditor"; } }

		public override string TypeLabel
		{
			get { return S.Get(52, "Confluence Import Editor"); }
		}

        /// <summary>
        /// Null when the import file is not a CatapultImportConfluenceFile; CreateImportFile below
        /// makes sure the one this editor creates is.
        /// </summary>
        private CatapultImportConfluenceFile ConfluenceImportFile
        {
            get { return ImportFile as CatapultImportConfluenceFile; }
        }

		public override IPaneView PaneView => mPaneView;

		#region Constructor

		public CatapultImportConfluenceFileEditor(CatapultProject proj) : base(proj)
		{
			SmallTypeImage = LoadSmallImageForExtension(CatapultImportHtmlFile.Extension);

			HelpSystemCSHID = "Confluence_Import_Editor";
		}

		#endregion

		protected override IPropertiesPaneView CreatePaneView()
		{
			return Application.Shared.CreatePropertiesPaneView(this);
		}

		protected override PropertiesDialog CreatePropertiesDialog()
		{
			return new ImportConfluenceFilePropertiesDialog();
		}

		protected override IDataContextProvider LoadToolBar()
		{
			return ComponentLoader.TryLoadImportFileEditorToolBar();
		}

        /// <summary>
        /// Builds a Confluence importer that replaces earlier output (DeleteOld) and writes into
        /// the project base folder. Work is staged in a ConfluenceImport folder and in a newly
        /// generated temporary directory under the project temp folder. Unlike the HTML importer,
        /// no stylesheet, topics folder or resources folder is set.
        /// </summary>
        protected override TELTATRO.CommonInterfacesKit.IImporter CreateImporter()
        {
            ConfluenceImporterController importer = new ConfluenceImporterController();
            importer.DeleteOld = true;
            importer.OutputFiles = ImportFile.GeneratedFiles;
            importer.ImportDocument = ImportFile;
            importer.SourceFiles = ImportFile.Files;
            importer.Project = Project;
            importer.RealTargetFolder = Project.BaseUrl;
            importer.TempFolder = Project.TempFolder.AddFolder("ConfluenceImport");
            importer.TempTargetFolder = Url.GenerateTemporaryDirectory(Project.TempFolder, "Project");

            return importer;
        }


        protected override void LoadPropertyPages()
		{
            var pd = this.PropertiesDialog;

            // dont remember the last tab selected
            pd.RememberLastTab = false;

			StartupPage = "General";

            // The view model works on this editor's import file and on the dialog's property bag.
            _viewModel = new ConfluenceImportWizardViewModel(
                ConfluenceImportFile,
                PropertiesDialog.PropertyBag,
                skipWorkspaceSelectionPage: true,
                skipGettingMoreContentPage: false,
                skipAdvancedOptionsPage: false);

			// Each page view model is found by name and cast to its expected type; the code below
			// reads Title on all three without a null check, so it assumes all three exist with
			// these names and types.
			var generalPageVM = _viewModel.Pages.FirstOrDefault(x => x.Name == "General") as GeneralImportSettingsPageViewModel;
			var selectContentPageVM = _viewModel.Pages.FirstOrDefault(x => x.Name == "WorkspaceSelection") as ConfluenceSelectContentPageViewModel;
			var advancedPageVM = _viewModel.Pages.FirstOrDefault(x => x.Name == "AdvancedOptions") as AdvancedImportSettingsPageViewModel;

			// Stored in GeneralPage so OnProjectReimportThisFileCommandAsync can call
			// ProcessChanges on it; that method therefore depends on this one having run first.
			GeneralPage = new GeneralImportSettingsPage(generalPageVM, pd);

			// General
			pd.AddPage(
				   new Dialog { Text = generalPageVM.Title, Element = GeneralPage },
				   "General");
			// Select workspace
			pd.AddPage(
				   new Dialog { Text = selectContentPageVM.Title, Element = new ConfluenceSelectContentPage(selectContentPageVM) },
				   "WorkspaceSelection");
			// Advanced Settings
			pd.AddPage(
				   new Dialog { Text = advancedPageVM.Title, Element = new AdvancedImportSettingsPage(advancedPageVM) },
				   "AdvancedOptions");
			// Generated Files
			pd.AddPage(new GeneratedFilesDialogPage { Editor = this }, "GeneratedFiles");
		}

        private GeneralImportSettingsPage GeneralPage { get; set; }

        /// <summary>
        /// Overrides the HTML editor's factory, which the inherited OnOpened calls, so the import
        /// file this editor holds is a Confluence file sharing the editor's document and operation
        /// manager.
        /// </summary>
        protected override CatapultImportHtmlFile CreateImportFile()
		{
			CatapultImportConfluenceFile result = new CatapultImportConfluenceFile(Project);
			result.Document = Document;
            result.OperationManager = OperationManager;

            return result;
		}

		/// <summary>
		/// Counts listed entries as they are, without the HTML editor's folder expansion or
		/// existence checks; zero makes the reimport report that there is nothing to import.
		/// </summary>
		protected override int GetImportFileCount()
		{
			return ImportFile.Files.Count;
		}

		/// <summary>
		/// Username, Password and ImportLinkedHtmlFiles under the "attribute" path are read
		/// straight from the Confluence file; any other path goes to the HTML editor, which handles
		/// SourceFiles and Stylesheet.
		/// </summary>
		public override object TryGetProperty(PropertyPath path, object defValue)
		{
			if (path.TryGetAt(0) == "attribute" && path.TryGetAt(1) == "Username")
			{
				return this.ConfluenceImportFile.Username;
			}
			if (path.TryGetAt(0) == "attribute" && path.TryGetAt(1) == "Password")
			{
				return this.ConfluenceImportFile.Password;
			}
			if (path.TryGetAt(0) == "attribute" && path.TryGetAt(1) == "ImportLinkedHtmlFiles")
			{
				return this.ConfluenceImportFile.ImportLinkedHtmlFiles;
			}
			return base.TryGetProperty(path, defValue);
		}

		/// <summary>
		/// Only Username and Password are written here: null stays null, other values are stored as
		/// their ToString(), and SetControl updates the matching dialog control. Every other path,
		/// ImportLinkedHtmlFiles included, goes to the base.
		/// </summary>
		public override void SetProperty(PropertyPath path, object value)
		{
			if (path.TryGetAt(0) == "attribute" && path.TryGetAt(1) == "Username")
			{
				this.ConfluenceImportFile.Username = value?.ToString();
				PropertiesDialog.SetControl(path, value);
			}
			else if (path.TryGetAt(0) == "attribute" && path.TryGetAt(1) == "Password")
			{
				this.ConfluenceImportFile.Password = value?.ToString();
				PropertiesDialog.SetControl(path, value);
			}
			else
			{
				base.SetProperty(path, value);
			}
		}

		protected override bool OnUpdateProjectReimportThisFileCommand(CommandContext cc)
		{
			// The base call sets the Import or Reimport caption and tooltip; the Enabled value it
			// sets is replaced on the next line.
			base.OnUpdateProjectReimportThisFileCommand(cc);
			// NOTE: Actually the wizard should be able to get files since 
			//       it is probably ad-hoc defined project.xml if files == 0
			cc.Enabled = this.ConfluenceImportFile.Files.Count > 0 && this.ConfluenceImportFile.HasCredential;
			return true;
		}

		protected override Task<bool> OnProjectReimportThisFileCommandAsync(CommandContext cc)
		{
			// Ensure form content is saved to the property bag
			this.GeneralPage.ProcessChanges();
			return base.OnProjectReimportThisFileCommandAsync(cc);
		}

		protected override void OnClosed(EventArgs e)
		{
			// Null-conditional, so closing works even when LoadPropertyPages never created the
			// view model.
			this._viewModel?.CleanUp();

			base.OnClosed(e);
		}

		/// <summary>
		/// Loads the URL, then refreshes the import file from the newly loaded document; it always
		/// reports success.
		/// </summary>
		public override bool Reopen(IUrl url)
		{
			Open(url);
            ImportFile.Update(Document);
            return true;
		}
	}
}
