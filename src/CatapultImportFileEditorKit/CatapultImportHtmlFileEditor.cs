/*
 * Edits an HTML import document. It creates the CatapultImportHtmlFile when the editor opens and
 * shows pages for the source files, the options and the generated files. CreateImporter builds an
 * HtmlImporterController from the document's stylesheet and resource settings and from values in
 * the dialog's property bag. Source files and stylesheet pass between the import file and the
 * dialog as properties, with the file list carried as one '|' separated string. Before a reimport,
 * GetImportFileCount expands folder entries into the HTML and XHTML files they contain, and
 * ReportNoImportFiles picks its message by whether folders were listed.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using System.Linq;
using TELTATRO.AppKit;
using TELTATRO.CatapultImportUserInterfaceKit;
using TELTATRO.CatapultProjectKit;
using TELTATRO.CommonInterfacesKit;
using TELTATRO.CoreKit;
using TELTATRO.CatapultHtmlImportUserInterfaceKit;
using Path = System.IO.Path;

namespace TELTATRO.CatapultImportFileEditorKit
{
	public class CatapultImportHtmlFileEditor : CatapultImportFileEditor
	{
		public override string RegistryRoot { get { return "CatapultImportFileEditor"; } }

		public override string TypeLabel
		{
			get { return S.Get(44, "HTML Import Editor"); }
		}

		/// <summary>
		/// Null until OnOpened has run.
		/// </summary>
		public override CatapultImportFile ImportFile
		{
			get { return mImportFile; }
		}

		#region Fields
		CatapultImportHtmlFile mImportFile = null;
		#endregion

		#region Constructor
		public CatapultImportHtmlFileEditor(CatapultProject proj) : base(proj)
		{
			this.SmallTypeImage = LoadSmallImageForExtension(CatapultImportHtmlFile.Extension);
            this.HelpSystemCSHID = "HTML_Import_Editor";
		}
		#endregion

		#region UI
		protected override PropertiesDialog CreatePropertiesDialog()
		{
			return new ImportHtmlFilePropertiesDialog();
		}
		#endregion

		#region Imports
		/// <summary>
		/// The topics folder is always read from the dialog's property bag, and so is the resources
		/// folder when resources are not taken from the import file; either can be null.
		/// </summary>
		protected override TELTATRO.CommonInterfacesKit.IImporter CreateImporter()
        {
			HtmlImporterController importer = new HtmlImporterController(this);
            importer.DeleteOld = true;
            importer.OutputFiles = mImportFile.GeneratedFiles;
            importer.ImportDocument = mImportFile;
			if (mImportFile.Stylesheet != null)
				importer.PrimaryCss = mImportFile.Stylesheet;
			importer.TopicsFolder = this.PropertiesDialog.PropertyBag.GetUrl("attribute_TopicsFolder", null);
			if (mImportFile.ImportResources && mImportFile.ResourceFolder != null)
			{
				// A resource folder already inside the project is used as is. A "root" URL is
				// rebuilt as a folder under the project base from its string form. Any other URL
				// is placed under the project base by its normalized plain path.
				if (Project.BaseUrl.IsPrefixOf(mImportFile.ResourceFolder))
				    importer.ResourcesFolder = mImportFile.ResourceFolder;
				else if (mImportFile.ResourceFolder.Scheme == "root")
					importer.ResourcesFolder = Project.BaseUrl.AddFolder(mImportFile.ResourceFolder.ToString());
				else
				    importer.ResourcesFolder = Project.BaseUrl.AddFile(mImportFile.ResourceFolder.NormalizedPlainPath);
			}
            else
			{
				//Using setting here in case the source does not have a folder (is a file and not folder),
				//And user wants to import to another folder.
				importer.ResourcesFolder = this.PropertiesDialog.PropertyBag.GetUrl("attribute_ResourcesFolder", null);
			}
			importer.SourceFiles = ImportFile.Files;
            importer.Project = Project;
            importer.RealTargetFolder = Project.BaseUrl;
            importer.TempFolder = Project.TempFolder.AddFolder("HtmlImport");
            importer.TempTargetFolder = Url.GenerateTemporaryDirectory(Project.TempFolder, "Project");
            importer.RootEditor = this;
            importer.SkipPasteCheck = true;

            return importer;
        }
        #endregion

        /// <summary>
        /// The import file is created before the base open logic runs, so anything that step calls
        /// can already use ImportFile.
        /// </summary>
        protected override void OnOpened()
        {
            mImportFile = CreateImportFile();
            base.OnOpened();
        }

        /// <summary>
        /// Subclasses override this to supply their own import file type, as the Confluence editor
        /// does.
        /// </summary>
        protected virtual CatapultImportHtmlFile CreateImportFile()
        {
            CatapultImportHtmlFile result = new CatapultImportHtmlFile(Project);
            result.Document = Document;

            return result;
        }

        protected override void LoadPropertyPages()
		{
            var pd = this.PropertiesDialog;

            // dont remember the last tab selected
            pd.RememberLastTab = false;

			// Matches the key under which the source files page is added below, so the dialog
			// opens on that page.
			StartupPage = "SourceFiles";

			pd.AddPage(new ImportSelectSourceFilesDialogPage("HTML"), "SourceFiles");

			ImportFileOptionsDialogPage options = new ImportFileOptionsDialogPage();
			options.Project = Project;
			options.ImportFile = ImportFile as CatapultImportHtmlFile;
			pd.AddPage(options, "Options");

			pd.AddPage(new GeneratedFilesDialogPage(), "GeneratedFiles");

			((ImportHtmlFilePropertiesDialog)PropertiesDialog).ImportDocument = mImportFile;
		}

		/// <summary>
		/// SourceFiles arrives as one '|' separated string. Every entry becomes part of Files, and
		/// the entries that are folder paths are also added once to Folders. For a two-entry string
		/// whose second entry is a folder path, Files holds both entries and Folders holds only the
		/// second.
		/// </summary>
		public override void SetProperty(PropertyPath path, object value)
		{
			if (path.TryGetAt(0) == "attribute" && path.TryGetAt(1) == "SourceFiles")
			{
                UrlList files = new UrlList(Value.GetStringValue(value, ""), '|');
                UrlList folders = new UrlList();

                foreach (Url file in files)
				{
					if (file.IsFolderPath)
						folders.AddUnique(file);
				}

                CatapultImportHtmlFile importFile = ImportFile as CatapultImportHtmlFile;

				importFile.Files = files;
				importFile.Folders = folders;
				PropertiesDialog.SetControl(path, value);
			}
			else if (path.TryGetAt(0) == "attribute" && path.TryGetAt(1) == "Stylesheet")
			{
				Url url = new Url(Value.GetStringValue(value, ""));
                mImportFile.Stylesheet = url;
				PropertiesDialog.SetControl(path, value);
			}
			else
            {
				base.SetProperty(path, value);
			}
		}

		/// <summary>
		/// SourceFiles is returned in the same '|' joined form that SetProperty splits, so reading
		/// the value and writing it back yields the same list.
		/// </summary>
		public override object TryGetProperty(PropertyPath path, object defValue)
		{
			if (path.TryGetAt(0) == "attribute" && path.TryGetAt(1) == "SourceFiles")
			{
				return mImportFile.Files.ToString("|");
            }

            if (path.TryGetAt(0) == "attribute" && path.TryGetAt(1) == "Stylesheet")
                return mImportFile.Stylesheet;

            return base.TryGetProperty(path, defValue);
        }

        /// <summary>
        /// Missing folders and missing files add nothing, and hidden files inside folders are not
        /// reported. For example, one existing folder holding three .htm files plus one listed file
        /// that no longer exists gives 3.
        /// </summary>
        protected override int GetImportFileCount()
        {
            // the importfile is setup to pull from a folder or source -- iterate and extract those urls
            var fileList = new UrlList();
            foreach (var url in ImportFile.Files)
            {
                if (url.IsFolderPath)
                {
                    if (url.DoesDirectoryExist())
                    {
                        fileList.AddRange(
                            FileSystem.Shared.CollectFiles(
                            url,
                            Url.ExtensionListToPatternList(FileExtensions.Union(FileExtensions.HtmlFile, "xhtml")),
                            FileTreeOperation.TreeFilesAndFolders,
                            HiddenAttributeOperation.DontReportHidden));
                    }
                }
                else
                {
                    if (url.DoesFileExist())
                        fileList.AddUnique(url);
                }
            }
            return fileList.Count;
        }

        /// <summary>
        /// The detailed message appears when entries are listed and Folders is unset or non-empty,
        /// pointing at empty or moved folders. When Folders is empty, as SetProperty leaves it for
        /// a list of plain files, the generic base message is shown.
        /// </summary>
        protected override void ReportNoImportFiles()
        {
            var imp = ImportFile as CatapultImportHtmlFile;
            if (imp.Files.Count > 0 && (imp.Folders == null || imp.Folders.Count > 0))
            {
				UA.ReportException(S.Get(46, "There are no files to import. Check to see if the folders are empty or if the files have been moved."));
            }
            else
                base.ReportNoImportFiles();
        }
    }
}
