/*
 * Edits an Excel import file. One CatapultImportExcelFile, created in OnOpened from the project
 * and the editor's document, backs both an Excel-specific properties dialog and the importer. Only
 * the SourceFiles attribute is handled here, as a pipe-separated list; every other property path
 * goes to the base editor. CreateImporter fills an ImporterController from the import file and the
 * project's folders, so OnOpened must have run first.
 */
using TELTATRO.CoreKit;
using TELTATRO.AppKit;
using TELTATRO.CatapultProjectKit;
using TELTATRO.CatapultImportUserInterfaceKit;
using TELTATRO.CatapultMsExcelImportUserInterfaceKit;

namespace TELTATRO.CatapultImportFileEditorKit
{
    /// <summary>
    /// Editor for importing Excel files
    /// </summary>
	public class CatapultImportExcelFileEditor : CatapultImportFileEditor
	{
        /// <summary>
        /// Null until OnOpened builds it; the property overrides, LoadPropertyPages and
        /// CreateImporter all dereference it.
        /// </summary>
        CatapultImportExcelFile mImportFile;

	    public override string RegistryRoot
	    {
	    	get { return "CatapultImportFileEditor"; }
	    }

        #region

	    public override string TypeLabel
	    {
	    	get { return S.Get(51, "Excel Import Editor"); }
	    }

	    public override CatapultImportFile ImportFile
	    {
	    	get { return mImportFile; }
	    }

        #endregion

        /// <summary>
        /// create the importer
        /// </summary>
        /// <returns></returns>
        protected override CommonInterfacesKit.IImporter CreateImporter()
        {
            ImporterController importController = new ImporterController(this);

            // set it
            importController.DeleteOld = true;
            // Old generated files are deleted, and the file's GeneratedFiles list is handed on as
            // the outputs.
            importController.OutputFiles = mImportFile.GeneratedFiles;

            importController.ImportDocument = mImportFile;

            // stylesheet?
            if (mImportFile.Stylesheet != null)
            {
                // Set only when the import file names a stylesheet.
                importController.PrimaryCss = mImportFile.Stylesheet;
            }

            importController.SourceFiles = mImportFile.Files;
            importController.Project = Project;
            importController.RealTargetFolder = Project.BaseUrl;
            // Scratch files go to an MsExcelImport subfolder of the project temp folder. The
            // temporary target is a newly generated directory under the same folder, and the final
            // target is the project base URL.
            importController.TempFolder = Project.TempFolder.AddFolder("MsExcelImport");
            importController.TempTargetFolder = Url.GenerateTemporaryDirectory(Project.TempFolder, "Project");

            return importController;
        }

        /// <summary>
        /// opened
        /// </summary>
        protected override void OnOpened()
        {
            mImportFile = new CatapultImportExcelFile(Project);
            // The document must be attached before base.OnOpened runs the shared open logic.
            mImportFile.Document = base.Document;

            base.OnOpened();
        }

        /// <summary>
        /// props
        /// </summary>
        /// <returns></returns>
        protected override PropertiesDialog CreatePropertiesDialog()
        {
            // LoadPropertyPages casts PropertiesDialog to this type, so the two overrides have to
            // stay paired.
            return new ImportExcelFilePropertiesDialog();
        }

        /// <summary>
        /// load
        /// </summary>
        protected override void LoadPropertyPages()
        {
            // general props
            PropertiesDialog.RememberLastTab = false;

            // pages
            StartupPage = "SourceFiles";
            PropertiesDialog.AddPage(new ImportSelectSourceFilesDialogPage("MS Excel"), "SourceFiles");
            PropertiesDialog.AddPage(new ImportOptionsDialogPage(), "Options");
            PropertiesDialog.AddPage(new ImportSelectStylesDialogPage(), "Styles");
            // Filters is the page specific to Excel sheets. The other pages are shared import
            // pages, and the source file page is told "MS Excel".
            PropertiesDialog.AddPage(new ImportFilterSheetsDialogPage(), "Filters");
            PropertiesDialog.AddPage(new GeneratedFilesDialogPage(), "GeneratedFiles");

            ((ImportExcelFilePropertiesDialog)PropertiesDialog).ImportDocument = mImportFile;
        }

        /// <summary>
        /// Splits the SourceFiles string on '|', so "a.xlsx|b.xlsx" gives two URLs, stores the list
        /// and refreshes the dialog control. Every other path goes to the base.
        /// </summary>
        public override void SetProperty(PropertyPath path, object value)
        {
            if (path.TryGetAt(0) == "attribute" &&
                path.TryGetAt(1) == "SourceFiles")
            {
                UrlList files = new UrlList(Value.GetStringValue(value, ""), '|');
                mImportFile.Files = files;
                PropertiesDialog.SetControl(path, value);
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
                // Joins with '|', so the string matches what SetProperty splits.
                return mImportFile.Files.ToString("|");
            }
            else
            {
                return base.TryGetProperty(path, defValue);
            }
            
        }


        /// <summary>
        /// Only sets the icon and the help ID; the import file is not created until OnOpened.
        /// </summary>
        public CatapultImportExcelFileEditor(CatapultProject proj)
            : base(proj)
        {
            // has custom small icons
            SmallTypeImage = LoadSmallImageForExtension(CatapultImportExcelFile.Extension);

            this.HelpSystemCSHID = "Excel_Import_File";
        }
	}
}
