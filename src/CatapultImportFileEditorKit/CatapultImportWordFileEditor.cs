using System;
using System.Linq;
using System.Threading.Tasks;
using TELTATRO.AppKit;
using TELTATRO.CatapultImportUserInterfaceKit;
using TELTATRO.CatapultMsWordImportUserInterfaceKit;
using TELTATRO.CatapultProjectKit;
using TELTATRO.CommonInterfacesKit;
using TELTATRO.CoreKit;

namespace TELTATRO.CatapultImportFileEditorKit
{
	/// <summary>
	/// Edits Catapult import files.
	/// </summary>
	public class CatapultImportWordFileEditor: CatapultImportFileEditor
	{
		/// <summary>
		/// Null until OnOpened builds it; the property accessors and importer setup use it without
		/// a null check.
		/// </summary>
		private CatapultImportWordFile mImportFile;
		/// <summary>
		/// Set only in LoadPropertyPages. OnOpenedAsync, the reimport methods and the command
		/// update use it without a null check.
		/// </summary>
		private WordImportWizardViewModel _viewModel;
		#region Properties (5) 

		/// <summary>
		/// Registry root
		/// </summary>
		/// <value>Registry key root</value>
		public override string RegistryRoot => "CatapultImportFileEditor";

		/// <summary>
		/// Get the type label for edited file
		/// </summary>
		/// <value>label</value>
		public override string TypeLabel => S.Get(5, "Word Import Editor");

		/// <summary>
		/// Import file being edited
		/// </summary>
		/// <value>Import file</value>
		public override CatapultImportFile ImportFile { get {return this.mImportFile; } }


		public override IPaneView PaneView => this.mPaneView;


		#endregion Properties 

		#region Constructors (1) 

		/// <summary>
		/// Create the import file editor
		/// </summary>
		/// <param name="proj">Project</param>
		public CatapultImportWordFileEditor(CatapultProject proj) : base(proj)
		{
			this.SmallTypeImage = this.LoadSmallImageForExtension(CatapultImportWordFile.Extension);
			this.HelpSystemCSHID = "Import_Editor";
		}

		#endregion Constructors 

		#region Methods (16) 

		// Protected Methods (12) 

		/// <summary>
		/// Create the property pane
		/// </summary>
		/// <returns>View for pane</returns>
		protected override IPropertiesPaneView CreatePaneView()
		{
			return Application.Shared.CreatePropertiesPaneView(this);
		}

		/// <summary>
		/// Create a PropertiesDialog
		/// </summary>
		/// <returns>Dialog</returns>
		protected override PropertiesDialog CreatePropertiesDialog()
		{
			// LoadPropertyPages casts PropertiesDialog to this type, so that cast depends on this
			// override.
			return new ImportWordFilePropertiesDialog();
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
			// Same settings as the Markdown editor, except that the temp subfolder is
			// "MsWordImport". Some are set after the initializer, but nothing reads them before
			// return.
			ImporterController ic = new ImporterController(null) {
				DeleteOld = true,
				OutputFiles = this.mImportFile.GeneratedFiles,
				ImportDocument = this.mImportFile
			};
			if (this.mImportFile.Stylesheet != null)
			{
				ic.PrimaryCss = this.mImportFile.Stylesheet;
			}

			ic.SourceFiles = this.mImportFile.Files;
			ic.Project = this.Project;
			ic.RealTargetFolder = this.Project.BaseUrl;
			ic.TempFolder = this.Project.TempFolder.AddFolder("MsWordImport");
			ic.TempTargetFolder = Url.GenerateTemporaryDirectory(this.Project.TempFolder, "Project");
			return ic;
		}

		/// <summary>
		/// Create the editor
		/// </summary>
		protected override void OnOpened()
		{
			this.mImportFile = new CatapultImportWordFile(this.Project);
			this.mImportFile.Document = base.Document;
			this.mImportFile.OperationManager = this.OperationManager;
			base.OnOpened();
		}

		/// <summary>
		/// Method is called when the item is opened in a paneview, this will trigger the verifying of the Word prerequisites
		/// </summary>
		/// <returns>async task</returns>
		public override async Task OnOpenedAsync()
		{
			// The registry flag "Office/DontUseWord" defaults to false when absent.
			IMsWordWrapper wrapper = AppComponentLoader.TryLoadMsWordWrapper(Registry.Shared.GetBool("Office/DontUseWord", false));
			// A missing Word install is only reported. The wrapper is still quit and the importer
			// is still initialized.
			if (!wrapper.IsMinimumWordMLVersionInstalled(this))
			{
				this.UA.Format(S.Get(43, "Microsoft Word is not installed. To import/export Word documents without Microsoft Word installed, open the Options dialog and on the General tab click \"Import/Export Word Files Without MS Office.\""));
				this.UA.ReportException(); 
			}
			wrapper.Quit(false);
			await this._viewModel.Importer.InitAsync();
		}

		/// <summary>
		/// reopen opened file
		/// </summary>
		/// <param name="url">url to re-open</param>
		/// <returns>bool</returns>
		public override bool Reopen(IUrl url)
		{
			this.Open(url);
			this.mImportFile.Update(this.Document);
			return true;
		}

		/// <summary>
		/// Load property pages in editor
		/// </summary>
		protected override void LoadPropertyPages()
		{
			this.PropertiesDialog.RememberLastTab = false;
			this.StartupPage = "General";

			this._viewModel = new WordImportWizardViewModel(this.mImportFile, this.PropertiesDialog.PropertyBag, registerSettingsManager: true, bindSettingsStorage: false, markAsDirectProjectImport: false);

			GeneralImportSettingsPageViewModel generalSettingsPageViewModel = this._viewModel.Pages.FirstOrDefault(x => x.Name == "General") as GeneralImportSettingsPageViewModel;
			StylesImportSettingsPageViewModel stylesSettingsPageViewModel = this._viewModel.Pages.FirstOrDefault(x => x.Name == "Styles") as StylesImportSettingsPageViewModel;
			AdvancedImportSettingsPageViewModel advSettingsPageViewModel = this._viewModel.Pages.FirstOrDefault(x => x.Name == "AdvancedOptions") as AdvancedImportSettingsPageViewModel;
			
			this.PropertiesDialog.AddPage(new Dialog 
			{ 
				Text = generalSettingsPageViewModel.Title, 
				Element = new GeneralImportSettingsPage { DataContext = generalSettingsPageViewModel } 
			}, "General");
			this.PropertiesDialog.AddPage(new Dialog 
			{ 
				Text = stylesSettingsPageViewModel.Title, 
				Element = new StylesImportSettingsPage { DataContext = stylesSettingsPageViewModel } 
			}, "Styles");
			this.PropertiesDialog.AddPage(new Dialog 
			{ 
				Text = advSettingsPageViewModel.Title, 
				Element = new AdvancedImportSettingsPage { DataContext = advSettingsPageViewModel } 
			}, "AdvancedOptions");
			this.PropertiesDialog.AddPage(new GeneratedFilesDialogPage { Editor = this }, "GeneratedFiles");
			((ImportWordFilePropertiesDialog)this.PropertiesDialog).ImportDocument = this.mImportFile;
			this.FooterControl = ComponentLoader.TryLoadImportFileEditorStatusBar();
			this.FooterControl.DataContext = this._viewModel;
		}

		/// <summary>
		/// Is raised on closed
		/// </summary>
		/// <param name="e">EventArgs arguments</param>
		protected override void OnClosed(EventArgs e)
		{
			this._viewModel?.CleanUp();
			base.OnClosed(e);
		}
		
		/// <summary>
		/// set an property value
		/// </summary>
		/// <param name="path">Path for the property</param>
		/// <param name="value">Value to set</param>
		public override void SetProperty(PropertyPath path, object value)
		{
			// Only the two style-map branches use this. It is stored as the enum name, e.g.
			// mapping "Heading 1" with PreserveSourceStyles true stores ("Heading 1", "Preserve").
			StyleMappingType preserveStyle = this.mImportFile.PreserveSourceStyles ? StyleMappingType.Preserve : StyleMappingType.Map;
			string styleMappingType = preserveStyle.ToString();
			// Every handled path updates the import file, mirrors the value into the dialog
			// control and returns without calling the base. Unhandled paths fall through to the
			// base.
			if (path.TryGetAt(0) == "attribute" && path.TryGetAt(1) == "SourceFiles")
			{
				// The value is a "|"-separated list, e.g. "a.docx|b.docx" gives two URLs. A null
				// value is read as an empty string.
				UrlList fileUrlList = new UrlList(Value.GetStringValue(value, string.Empty), '|');
				this.mImportFile.Files = fileUrlList;
				this.PropertiesDialog.SetControl(path, value);
				return;
			}
			else if (path.TryGetAt(0) == "attribute" && path.TryGetAt(1) == "TopicStyles")
			{
				// Also "|"-separated. TryGetProperty writes it back with Save("|").
				ValueStringList styleList = new ValueStringList(Value.GetStringValue(value, string.Empty), '|');
				this.mImportFile.NewTopicStyles = styleList;
				this.PropertiesDialog.SetControl(path, value);
				return;
			}
			else if (path.TryGetAt(0) == "attribute" && path.TryGetAt(1) == "Stylesheet")
			{
				// Accepts relative or absolute paths. A null value is parsed as an empty string.
				Url stylesheetUrl = new Url(Value.GetStringValue(value, string.Empty), UrlParseOptions.Default, UriKind.RelativeOrAbsolute);
				this.mImportFile.Stylesheet = stylesheetUrl;
				this.PropertiesDialog.SetControl(path, value);
				return;
			}
			else if (path.TryGetAt(0) == "paragraph-map")
			{
				string key = path.TryGetAt(1);
				string mapping = Value.GetStringValue(value, null);
				// A null or empty mapping leaves any existing entry as it is, but the dialog
				// control is still updated.
				if (!String.IsNullOrEmpty(mapping))
				{
					this.mImportFile.ParagraphStylesMap[key] = new System.Collections.Generic.KeyValuePair<string, string>(mapping, styleMappingType);
				}
				this.PropertiesDialog.SetControl(path, value);
				return;
			}
			else if (path.TryGetAt(0) == "character-map")
			{
				string key = path.TryGetAt(1);
				string mapping = Value.GetStringValue(value, null);
				if (!String.IsNullOrEmpty(mapping))
				{
					this.mImportFile.CharacterStylesMap[key] = new System.Collections.Generic.KeyValuePair<string, string>(mapping, styleMappingType);
				}
				this.PropertiesDialog.SetControl(path, value);
				return;
			}
			base.SetProperty(path, value);
		}

		/// <summary>
		/// Get the property. Try to get the value from the attribute, otherwise call the base method.
		/// </summary>
		/// <param name="path">Property path</param>
		/// <param name="defValue">Default value</param>
		/// <returns>object</returns>
		public override object TryGetProperty(PropertyPath path, object defValue)
		{
			// Mirrors SetProperty. Lists are joined with "|" so they round-trip through the same
			// format.
			if (path.TryGetAt(0) == "attribute" && path.TryGetAt(1) == "SourceFiles")
			{
				return this.mImportFile.Files.ToString("|");
			}
			else if (path.TryGetAt(0) == "attribute" && path.TryGetAt(1) == "TopicStyles")
			{
				return this.mImportFile.NewTopicStyles.Save("|");
			}
			else if (path.TryGetAt(0) == "attribute" && path.TryGetAt(1) == "Stylesheet")
			{
				// Returns the Url object itself, not a string like the list branches.
				return this.mImportFile.Stylesheet;
			}
			else if (path.TryGetAt(0) == "paragraph-map")
			{
				string key = path.TryGetAt(1);
				// Returns the stored (mapping, type) pair, not the plain string SetProperty
				// accepted. Returns defValue when the key is absent.
				return this.mImportFile.ParagraphStylesMap.ContainsKey(key) ? this.mImportFile.ParagraphStylesMap[key] : defValue;
			}
			else if (path.TryGetAt(0) == "character-map")
			{
				string key = path.TryGetAt(1);
				return this.mImportFile.CharacterStylesMap.ContainsKey(key) ? this.mImportFile.CharacterStylesMap[key] : defValue;
			}
			return base.TryGetProperty(path, defValue);
		}


		/// <summary>
		/// Starts the reimport function
		/// </summary>
		/// <returns>Task for async operation</returns>
		protected override async Task StartReimportAsync()
		{
			//start the source file matching
			await ((WordImporterViewModel)this._viewModel.Importer).ScanSourceFilesAsync();
			// The scan runs first so the import document reflects matched source files before the
			// base reimport.
			UpdateImportDocument();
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
			UpdateImportDocument();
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

		private void UpdateImportDocument()
		{
			((WordImporterViewModel)this._viewModel.Importer).UpdateImportDocument();
		}
		#endregion Methods 
	}
}
