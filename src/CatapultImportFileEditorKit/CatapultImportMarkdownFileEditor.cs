using System;
using System.Linq;
using System.Threading.Tasks;
using TELTATRO.AppKit;
using TELTATRO.CatapultImportUserInterfaceKit;
using TELTATRO.CatapultMarkdownImportUserInterfaceKit;
using TELTATRO.CatapultProjectKit;
using TELTATRO.CommonInterfacesKit;
using TELTATRO.CoreKit;

namespace TELTATRO.CatapultImportFileEditorKit
{
	/// <summary>
	/// Edits Markdown import files
	/// </summary>
	public class CatapultImportMarkdownFileEditor : CatapultImportFileEditor
	{
		/// <summary>
		/// Null until OnOpened builds it; CreateImporter, Reopen and LoadPropertyPages read it
		/// without a null check.
		/// </summary>
		private CatapultImportMarkdownFile _importFile;
		/// <summary>
		/// Set only in LoadPropertyPages. OnOpenedAsync, the reimport methods and
		/// GetImportFileCount use it without a null check, so they need the pages to be loaded
		/// first.
		/// </summary>
		private MarkdownImportWizardViewModel _viewModel;

		#region Properties (5) 

		/// <summary>
		/// Registry root
		/// </summary>
		/// <value>Registry key root</value>
		public override string RegistryRoot => "CatapultImportFileEditor";

		/// <summary>
		/// Get the type label for edited file
		/// </summary>
		/// <value></value>
		public override string TypeLabel => S.Get(53, "Markdown Import Editor");

		/// <summary>
		/// Import file being edited
		/// </summary>
		/// <value></value>
		public override CatapultImportFile ImportFile => this._importFile;


		public override IPaneView PaneView => this.mPaneView;


		#endregion Properties 

		#region Constructors (1) 

		/// <summary>
		/// Create the import file editor
		/// </summary>
		/// <param name="proj">Project</param>
		public CatapultImportMarkdownFileEditor(CatapultProject proj) : base(proj)
		{
			this.SmallTypeImage = this.LoadSmallImageForExtension(CatapultImportMarkdownFile.Extension);
			this.HelpSystemCSHID = "Markdown_Import_Editor";
		}

		#endregion Constructors 

		#region Methods (12) 

		// Protected Methods (9) 

		/// <summary>
		/// Create the property pane
		/// </summary>
		/// <returns>View for pane</returns>
		protected override IPropertiesPaneView CreatePaneView()
		{
			return Application.Shared.CreatePropertiesPaneView(this);
		}

		/// <summary>
		/// Loads the toolbar.
		/// </summary>
		/// <returns>IDataContextProvider. The provider containing the data context and the toolbar content.</returns>
		protected override IDataContextProvider LoadToolBar()
		{
			return ComponentLoader.TryLoadImportFileEditorToolBar();
		}

		/// <summary>
		/// Create the importer
		/// </summary>
		/// <returns>Import file</returns>
		protected override IImporter CreateImporter()
		{
			// DeleteOld is always true here. Scratch files go in a "MarkdownImport" subfolder,
			// which is separate from the Word editor's "MsWordImport".
			MarkdownImporterController ic = new MarkdownImporterController {
				DeleteOld = true,
				OutputFiles = this._importFile.GeneratedFiles,
				ImportDocument = this._importFile,
				SourceFiles = this._importFile.Files,
				Project = this.Project,
				RealTargetFolder = this.Project.BaseUrl,
				TempFolder = this.Project.TempFolder.AddFolder("MarkdownImport"),
				TempTargetFolder = Url.GenerateTemporaryDirectory(this.Project.TempFolder, "Project"),
			};
			// With no stylesheet on the file, PrimaryCss keeps whatever the controller starts
			// with.
			if (this._importFile.Stylesheet != null)
			{
				ic.PrimaryCss = this._importFile.Stylesheet;
			}

			return ic;
		}

		/// <summary>
		/// Create the editor
		/// </summary>
		protected override void OnOpened()
		{
			// Each open builds a new import file and binds it to the document and operation
			// manager before the base open runs.
			this._importFile = new CatapultImportMarkdownFile(this.Project);
			this._importFile.Document = base.Document;
			this._importFile.OperationManager = this.OperationManager;
			base.OnOpened();
		}

		/// <summary>
		/// Method is called when the item is opened in a paneview, intialize importer async
		/// </summary>
		/// <returns>async task</returns>
		public override async Task OnOpenedAsync()
		{
			// Needs the view model that LoadPropertyPages creates.
			await this._viewModel.Importer.InitAsync();
		}

		/// <summary>
		/// reopen opened file
		/// </summary>
		/// <param name="url">url to re-open</param>
		/// <returns>bool</returns>
		public override bool Reopen(IUrl url)
		{
			// Open replaces Document, so the import file is refreshed from the new document.
			// Always reports success.
			this.Open(url);
			this._importFile.Update(this.Document);
			return true;
		}

		/// <summary>
		/// Load property pages in editor
		/// </summary>
		protected override void LoadPropertyPages()
		{
			// Together with StartupPage, this makes the dialog open on General every time instead
			// of the last tab used.
			this.PropertiesDialog.RememberLastTab = false;
			this.StartupPage = "General";
			this._viewModel = new MarkdownImportWizardViewModel(this._importFile, this.PropertiesDialog.PropertyBag, registerSettingsManager: true, bindSettingsStorage: false, markAsDirectProjectImport: false);

			// Each "as" cast gives null if the page is missing or of another type. The AddPage
			// calls below read Title, so that case throws.
			GeneralImportSettingsPageViewModel generalSettingsPageViewModel = this._viewModel.Pages.FirstOrDefault(x => x.Name == "General") as GeneralImportSettingsPageViewModel;
			StylesImportSettingsPageViewModel stylesSettingsPageViewModel = this._viewModel.Pages.FirstOrDefault(x => x.Name == "Styles") as StylesImportSettingsPageViewModel;
			AdvancedImportSettingsPageViewModel advSettingsPageViewModel = this._viewModel.Pages.FirstOrDefault(x => x.Name == "AdvancedOptions") as AdvancedImportSettingsPageViewModel;
			// Page keys match the names looked up above and StartupPage.
			this.PropertiesDialog.AddPage(new Dialog
			{
				Text = generalSettingsPageViewModel.Title,
				Element = new GeneralImportSettingsPage
				{
					DataContext = generalSettingsPageViewModel
				}
			}, "General");
			this.PropertiesDialog.AddPage(new Dialog
			{
				Text = stylesSettingsPageViewModel.Title,
				Element = new StylesImportSettingsPage
				{
					DataContext = stylesSettingsPageViewModel
				}
			}, "Styles");
			this.PropertiesDialog.AddPage(new Dialog
			{
				Text = advSettingsPageViewModel.Title,
				Element = new AdvancedImportSettingsPage
				{
					DataContext = advSettingsPageViewModel
				}
			}, "AdvancedOptions");
			this.PropertiesDialog.AddPage(new GeneratedFilesDialogPage
			{
				Editor = this
			}, "GeneratedFiles");
			// The status bar binds to the same wizard view model as the pages.
			this.FooterControl = ComponentLoader.TryLoadImportFileEditorStatusBar();
			this.FooterControl.DataContext = this._viewModel;
		}

		/// <summary>
		/// Is raised on closed
		/// </summary>
		/// <param name="e">EventArgs arguments</param>
		protected override void OnClosed(EventArgs e)
		{
			// Null-conditional because the view model exists only if the property pages were
			// loaded.
			this._viewModel?.CleanUp();
			base.OnClosed(e);
		}

		/// <summary>
		/// Starts the reimport function
		/// </summary>
		/// <returns>Task for async operation</returns>
		protected override async Task StartReimportAsync()
		{
			//start the source file matching
			await ((MarkdownImporterViewModel)this._viewModel.Importer).ScanSourceFilesAsync();
			// The scan runs first so the import document holds the matched source files before the
			// base reimport reads it.
			this.UpdateImportDocument();
			await base.StartReimportAsync();
		}

		/// <summary>
		/// Save the file to memory
		/// </summary>
		/// <param name="url">Url to view the file from</param>
		/// <returns>stream with loaded file</returns>
		public override System.IO.MemoryStream SaveToMemory(IUrl url)
		{
			//update before saving as it may be used for import on open
			this.UpdateImportDocument();
			return base.SaveToMemory(url);
		}

		/// <summary>
		/// Event that is raised when we reimport the current import file
		/// </summary>
		/// <param name="cc">Command context</param>
		/// <returns>Bool indicating if they were enabled or not</returns>
		protected override bool OnUpdateProjectReimportThisFileCommand(CommandContext cc)
		{
			base.OnUpdateProjectReimportThisFileCommand(cc);
			// Replaces the base result. Enabled only when the wizard can finish and no scan is
			// running.
			cc.Enabled = this._viewModel.CanFinish && !this._viewModel.Importer.IsScanning;
			return true;
		}

		/// <summary>
		/// Counts the importer view model's files, not _importFile.Files.
		/// </summary>
		protected override int GetImportFileCount() => this._viewModel.Importer.Files.Count;

		private void UpdateImportDocument()
		{
			((MarkdownImporterViewModel)this._viewModel.Importer).UpdateImportDocument();
		}
		#endregion Methods 
	}
}
