/*
 * Edits a DITA import file. It keeps one CatapultImportDitaFile, created in OnOpened around the
 * editor's document, and exposes its settings through a DITA-specific properties dialog. Paths for
 * source files, stylesheet and import styles are read from and written to that object; all other
 * paths go to the base editor. CreateImporter copies the file's sources, generated files and
 * stylesheet into an ImporterController, together with the project's base and temporary folders.
 * OnOpened has to run before properties are touched or an import starts.
 */
using TELTATRO.CoreKit;
using TELTATRO.AppKit;
using TELTATRO.CatapultProjectKit;
using TELTATRO.CatapultImportUserInterfaceKit;
using TELTATRO.CatapultDitaImportUserInterfaceKit;

namespace TELTATRO.CatapultImportFileEditorKit
{
    /// <summary>
    /// Editor for DITA file
    /// </summary>
	public class CatapultImportDitaFileEditor : CatapultImportFileEditor
	{
        /// <summary>
        /// Null until OnOpened assigns it.
        /// </summary>
        CatapultImportDitaFile mImportFile;

	    public override string RegistryRoot
	    {
	    	get { return "CatapultDitaImportDitaFileEditor"; }
	    }

        #region

	    public override string TypeLabel
	    {
	    	get { return S.Get(31, "DITA Import Editor"); }
	    }

	    public override CatapultImportFile ImportFile
	    {
	    	get { return mImportFile; }
	    }

        #endregion

        public CatapultImportDitaFileEditor(CatapultProject proj) : base(proj)
        {
            SmallTypeImage = LoadSmallImageForExtension(CatapultImportDitaFile.Extension);
            this.HelpSystemCSHID = "DITA_Import_Editor";
        }

        /// <summary>
        /// properties dialog
        /// </summary>
        /// <returns></returns>
        protected override PropertiesDialog CreatePropertiesDialog()
        {
            // Replaces the default dialog with the DITA one. LoadPropertyPages later casts
            // PropertiesDialog back to this type and gives it the import file.
            return new ImportDitaFilePropertiesDialog();
        }

        /// <summary>
        /// create the importer
        /// </summary>
        /// <returns></returns>
        protected override CommonInterfacesKit.IImporter CreateImporter()
        {
            // create
            ImporterController importController = new ImporterController(this);

            // set it
            importController.DeleteOld = true;
            // DeleteOld is turned on, and the file's GeneratedFiles list is handed over as
            // OutputFiles.
            importController.OutputFiles = mImportFile.GeneratedFiles;

            importController.ImportDocument = mImportFile;

            // stylesheet?
            if (mImportFile.Stylesheet != null)
            {
                // PrimaryCss is set only when a stylesheet is present; otherwise the controller
                // keeps its own value.
                importController.PrimaryCss = mImportFile.Stylesheet;
            }

            importController.SourceFiles = mImportFile.Files;
            importController.Project = Project;
            importController.RealTargetFolder = Project.BaseUrl;
            // Scratch work goes to a DitaImport1 subfolder of the project temp folder.
            // TempTargetFolder comes from GenerateTemporaryDirectory under that temp folder with
            // the name argument "Project", and RealTargetFolder is the project base URL.
            importController.TempFolder = Project.TempFolder.AddFolder("DitaImport1");
            importController.TempTargetFolder = Url.GenerateTemporaryDirectory(Project.TempFolder, "Project");
            return importController;
        }

        /// <summary>
        /// opened
        /// </summary>
        protected override void OnOpened()
        {
            // Created before base.OnOpened, so the base open handling and later property calls
            // find it.
            mImportFile = new CatapultImportDitaFile(Project);
            mImportFile.Document = Document;
            base.OnOpened();
        }

        /// <summary>
        /// load
        /// </summary>
        protected override void LoadPropertyPages()
        {
            // general props
            PropertiesDialog.RememberLastTab = false;

            StartupPage = "SourceFiles";
            // The generic source file page is told "DITA"; SourceFiles is also named as the
            // StartupPage.
            PropertiesDialog.AddPage(new ImportSelectSourceFilesDialogPage("DITA"), "SourceFiles");
            PropertiesDialog.AddPage(new ImportOptionsDialogPage(), "Options");
			PropertiesDialog.AddPage(new ImportSelectStylesDialogPage(), "Stylesheet");
            PropertiesDialog.AddPage(new GeneratedFilesDialogPage(), "GeneratedFiles");

            ((ImportDitaFilePropertiesDialog)PropertiesDialog).ImportDocument = mImportFile;
        }


        #region Properties

        public override void SetProperty(PropertyPath path, object value)
        {
            // Source files arrive as one pipe-separated string, so "x.dita|y.dita" gives two URLs.
            if (path.TryGetAt(0) == "attribute" &&
                path.TryGetAt(1) == "SourceFiles")
            {
                UrlList files = new UrlList(Value.GetStringValue(value, ""), '|');
                mImportFile.Files = files;
                PropertiesDialog.SetControl(path, value);
            }
            else if (path.TryGetAt(0) == "attribute" && path.TryGetAt(1) == "Stylesheet")
            {
                // An empty or missing value still builds a Url from an empty string. Stylesheet is
                // then non-null, and CreateImporter passes it on as PrimaryCss.
                Url url = new Url(Value.GetStringValue(value, ""));
                mImportFile.Stylesheet = url;
                PropertiesDialog.SetControl(path, value);
            }
			else if (path.TryGetAt(0) == "import-styles")
			{
				// Any path whose first segment is import-styles, whatever its second segment,
				// loads the value as the import styles document. Unlike the branches above, it
				// does not update the dialog control.
				mImportFile.ImportStyles.Load(Value.GetStringValue(value));
			}
			else
            {
                base.SetProperty(path, value);
            }
        }

        public override object TryGetProperty(PropertyPath path, object defValue)
        {
            if (path.TryGetAt(0) == "attribute" &&
                path.TryGetAt(1) == "SourceFiles")
            {
                return mImportFile.Files.ToString("|");
            }
            else if (path.TryGetAt(0) == "attribute" && path.TryGetAt(1) == "Stylesheet")
            {
                // Returns the Url object itself, not a string.
                return mImportFile.Stylesheet;
            }
			else if (path.TryGetAt(0) == "import-styles")
			{
				// Returns the import styles as serialized XML, the same form the setter loads.
				return mImportFile.ImportStyles.XmlDocument.OuterXml;
			}
			else
            {
                return base.TryGetProperty(path, defValue);
            }
        }
        #endregion
    }
}
