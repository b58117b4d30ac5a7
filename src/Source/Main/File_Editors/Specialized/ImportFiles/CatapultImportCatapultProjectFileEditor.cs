/*
 * Edits a project import file. The editor holds one CatapultImportCatapultProjectFile, which
 * OnOpened builds from the editor's project, URL and document. SetProperty and TryGetProperty
 * route paths by their first two segments, so the pipe-separated Files and ExcludedFiles strings
 * and the condition tag expression stay in step with the dialog pages that LoadPropertyPages adds.
 * CreateImporter hands the same import file and project to an ImporterController. OnOpened must
 * run before any property access or import, because mImportFile is only assigned there.
 */
using TELTATRO.CoreKit;
using TELTATRO.AppKit;
using TELTATRO.CatapultProjectKit;
using TELTATRO.CatapultProjectImportUserInterfaceKit;
using TELTATRO.CatapultImportUserInterfaceKit;

namespace TELTATRO.CatapultImportFileEditorKit
{
    /// <summary>
    /// Editor for Project Import file
    /// </summary>
	public class CatapultImportCatapultProjectFileEditor : CatapultImportFileEditor
	{
        // data...
        CatapultImportCatapultProjectFile mImportFile;

	    public override string RegistryRoot
	    {
	    	get { return "CatapultImportCatapultProjectFileEditor"; }
	    }

        #region

	    public override string TypeLabel
	    {
	    	get { return S.Get(30, "Project Import Editor"); }
	    }

	    public override CatapultImportFile ImportFile
	    {
	    	get { return mImportFile; }
	    }

        #endregion

        public CatapultImportCatapultProjectFileEditor(CatapultProject proj) : base(proj)
        {
            // The small icon is loaded from the import file type's extension, not from anything
            // specific to the editor.
            SmallTypeImage = LoadSmallImageForExtension(CatapultImportCatapultProjectFile.Extension);
            this.HelpSystemCSHID = "Project_Import_Editor";
        }


        /// <summary>
        /// create the importer
        /// </summary>
        /// <returns></returns>
        protected override CommonInterfacesKit.IImporter CreateImporter()
        {
            // create
			ImporterController importController = new ImporterController(this, null, null, null, null, null, null, null);

            // load
            importController.ImportDocument = mImportFile;
            // Only the import document and project are set here; every other controller input
            // keeps whatever the constructor produced from the null arguments above.
            importController.Project = Project;

            return importController;
        }

        /// <summary>
        /// load
        /// </summary>
        protected override void LoadPropertyPages()
        {
            // general props
            PropertiesDialog.RememberLastTab = false;

            // source files
            StartupPage = "SourceFiles";
            // SourceFiles is the first page added and the StartupPage, and RememberLastTab is
            // turned off just above.
            PropertiesDialog.AddPage(new SourceProjectDialogPage(), "SourceFiles");

            // generated files
            PropertiesDialog.AddPage(new GeneratedFilesDialogPage(), "GeneratedFiles");

            // exclude files
            PropertiesDialog.AddPage(new ExcludeFilesDialogPage(), "ExcludedFiles");
        }

        /// <summary>
        /// opened
        /// </summary>
        protected override void OnOpened()
        {
            // no project yet? use the current one
            if (Project == null && RootEditor.GetCurrentProject() is CatapultProject)
            {
                // Falls back to the root editor's current project only when that project is a
                // CatapultProject; otherwise Project stays null and the import file below is built
                // with null.
                Project = RootEditor.GetCurrentProject() as CatapultProject;
            }

            // create the import file
            mImportFile = new CatapultImportCatapultProjectFile(Project);
            mImportFile.SourceUrl = this.CurrentUrl;
            mImportFile.Document = Document;

            // Called last, so the base open logic already finds mImportFile with its URL and
            // document set.
            base.OnOpened();
        }

        /// <summary>
        /// set porperty
        /// </summary>
        /// <param name="path"></param>
        /// <param name="value"></param>
        public override void SetProperty(PropertyPath path, object value)
        {
            if (path.TryGetAt(0) == "attribute" &&
                path.TryGetAt(1) == "Files")
            {
                // The setting is one pipe-separated string, so "a.htm|b.htm" becomes a two-entry
                // UrlList; when the value yields no string, an empty string is used.
                UrlList files = new UrlList(Value.GetStringValue(value, ""), '|');
                mImportFile.Files = files;
                // Pushes the same value back to the dialog control for this path, so the page
                // shows what was stored.
                PropertiesDialog.SetControl(path, value);
            }
            else if (path.TryGetAt(0) == "attribute" &&
                path.TryGetAt(1) == "ExcludedFiles")
            {
                UrlList files = new UrlList(Value.GetStringValue(value, ""), '|');
                mImportFile.ExcludedFiles = files;
                PropertiesDialog.SetControl(path, value);
            }
            else if (path.TryGetAt(0) == "prop" &&
                path.TryGetAt(1) == "conditionTagExpression")
            {
                // The prop path is renamed to the attribute ConditionTagExpression and stored by
                // the base editor, not written to mImportFile here.
                PropertyPath attrib = new PropertyPath("attribute", "ConditionTagExpression");
                base.SetProperty(attrib, value);
            }
            else
            {
                base.SetProperty(path, value);
            }
        }

        /// <summary>
        /// try to get property
        /// </summary>
        /// <param name="path"></param>
        /// <param name="defValue"></param>
        /// <returns></returns>
        public override object TryGetProperty(PropertyPath path, object defValue)
        {
            if (path.TryGetAt(0) == "attribute" &&
                path.TryGetAt(1) == "Files")
            {
                // Joins with the same '|' separator that SetProperty splits on, so a stored value
                // round-trips.
                return mImportFile.Files.ToString("|");
            }
            else if (path.TryGetAt(0) == "attribute" &&
                path.TryGetAt(1) == "ExcludedFiles")
            {
                return mImportFile.ExcludedFiles.ToString("|");
            }
            else if (path.TryGetAt(0) == "prop" &&
                path.TryGetAt(1) == "conditionTagExpression")
            {
				// Reads that attribute back through the import file. defValue is cast to string,
				// so it must be a string or null.
				return mImportFile.LookupAttributeString("ConditionTagExpression", (string)defValue);
            }
            else
            {
                return base.TryGetProperty(path, defValue);
            }
        }
	}
}
