/*
 * Edits a FrameMaker import file. One CatapultImportFrameFile, created in OnOpened, is shared by
 * the properties dialog, the property accessors and the importer. After opening, the editor checks
 * that FrameMaker and its plugin are installed and offers to install the plugin when it is
 * missing. Property paths cover source files, topic styles, the stylesheet, three style maps keyed
 * by the path's second segment, and the import styles XML; unmatched paths fall through to the
 * base editor. CreateImporter copies the file's sources, outputs and stylesheet into an
 * ImporterController, along with the project's target and temporary folders.
 */
using System;
using TELTATRO.CoreKit;
using TELTATRO.AppKit;
using TELTATRO.CatapultProjectKit;
using TELTATRO.CatapultImportUserInterfaceKit;
using TELTATRO.FramePluginKit;
using TELTATRO.CatapultFrameImportUserInterfaceKit;

namespace TELTATRO.CatapultImportFileEditorKit
{
    /// <summary>
    /// Editor for Frame import
    /// </summary>
	public class CatapultImportFrameFileEditor : CatapultImportFileEditor
	{
        /// <summary>
        /// Null until OnOpened assigns it; every property override and CreateImporter dereference
        /// it.
        /// </summary>
        CatapultImportFrameFile mImportFile;

	    public override string RegistryRoot
	    {
	    	get { return "CatapultFrameImportFrameFileEditor"; }
	    }

        #region

	    public override string TypeLabel
	    {
	    	get { return S.Get(32, "Frame Import Editor"); }
	    }

	    public override CatapultImportFile ImportFile
	    {
	    	get { return mImportFile; }
	    }

        #endregion


        public CatapultImportFrameFileEditor(CatapultProject proj)
            : base(proj)
        {
            // load icon
            SmallTypeImage = LoadSmallImageForExtension(CatapultImportFrameFile.Extension);
            this.HelpSystemCSHID = "Frame_Import_Editor";
        }

        /// <summary>
        /// properties dialog
        /// </summary>
        /// <returns></returns>
        protected override PropertiesDialog CreatePropertiesDialog()
        {
            // Paired with the cast in LoadPropertyPages, which assigns the import file to this
            // dialog.
            return new ImportFrameFilePropertiesDialog();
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
            // DeleteOld is set, and the file's GeneratedFiles become the controller's OutputFiles.
            importController.OutputFiles = mImportFile.GeneratedFiles;

            importController.ImportDocument = mImportFile;

            // stylesheet?
            if (mImportFile.Stylesheet != null)
            {
                importController.PrimaryCss = mImportFile.Stylesheet;
            }

            importController.SourceFiles = mImportFile.Files;
            importController.Project = Project;
            importController.RealTargetFolder = Project.BaseUrl;
            // Scratch space is a FrameImport1 subfolder of the project temp folder. The temporary
            // target is a newly generated directory under the same folder.
            importController.TempFolder = Project.TempFolder.AddFolder("FrameImport1");
            importController.TempTargetFolder = Url.GenerateTemporaryDirectory(
                                                    Project.TempFolder, "Project");

            return importController;
        }

        /// <summary>
        /// opened
        /// </summary>
        protected override void OnOpened()
        {
            // create the import file
            mImportFile = new CatapultImportFrameFile(Project);
            // The import file and its document are set before base.OnOpened, so the base logic
            // sees them.
            mImportFile.Document = Document;

            base.OnOpened();

            // Runs the installation checks once opening is done; nothing here depends on what the
            // check returns.
            CheckFrameMakerInstalled();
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
            PropertiesDialog.AddPage(new ImportSelectSourceFilesDialogPage("FrameMaker"), "SourceFiles");
            PropertiesDialog.AddPage(new ImportBreakOnStylesDialogPage(), "TopicBreakers");
            PropertiesDialog.AddPage(new ImportOptionsDialogPage(), "Options");
            PropertiesDialog.AddPage(new ImportSelectStylesDialogPage(), "Stylesheet");
            // The same map page class is added three times, once per StyleMapType, each with its
            // own page name and title.
            PropertiesDialog.AddPage(new ImportMapStylesDialogPage(StyleMapType.Paragraph),
                                        "ParagraphStyleMap", S.Get(12, "Paragraph Styles"));

            PropertiesDialog.AddPage(new ImportMapStylesDialogPage(StyleMapType.Character),
                                        "CharacterStyleMap", S.Get(13, "Character Styles"));
            PropertiesDialog.AddPage(new ImportMapStylesDialogPage(StyleMapType.XRef),
                                        "XRefStyleMap", S.Get(35, "Cross-Reference Styles"));

            PropertiesDialog.AddPage(new GeneratedFilesDialogPage(), "GeneratedFiles");

            ((ImportFrameFilePropertiesDialog)PropertiesDialog).ImportDocument = mImportFile;
        }

        /// <summary>
        /// check frame maker is installed
        /// </summary>
        /// <returns></returns>
        public bool CheckFrameMakerInstalled()
        {
            // create
            FramePlugin plugin = new FramePlugin();

            // frame maker installed
            if (plugin.LookupHighestFrameMakerVersion() == null)
            {
				// No FrameMaker version was found. The message goes to UA and false is returned
				// before the plugin is checked.
				string message = S.Get(16, "Adobe FrameMaker is required to import a FrameMaker document.");
                UA.Format(message);
                UA.ReportException();
                return false;
            }

            // check frame plugin
            bool framePluginInstalled = false;
            // From here on FrameMaker is present. True comes back only if the plugin is found, or
            // is installed successfully below.
            try
            {
                // An exception from the plugin check is passed to UA with its message and counts
                // as failure.
                framePluginInstalled = plugin.CheckFrameMakerPluginInstalled();
            }
            catch (Exception e)
            {
                UA.Format(e.Message);
                UA.ReportException();
                return false;
            }

            // not installed?
            if (!framePluginInstalled)
            {
				// The plugin is missing, so the user is asked whether to install it; declining
				// returns false.
				UA.Format(S.Get(33, "The Catapult plugin for FrameMaker is not installed.\n\nDo you want to install it?"));

                if (!UA.ConfirmYesNo())
                {
                    return false;
                }

                // install
                try
                {
                    // An install exception is caught, its message is appended after two line
                    // breaks to the fixed text, and false is returned.
                    plugin.InstallFrameMakerPlugin();
                }
                catch (Exception e)
                {
                    UA.Format(S.Get(18, "Failed to install the FrameMaker plugin") + Environment.NewLine + Environment.NewLine + e.Message);
                    UA.ConfirmOK();
                    return false;
                }
            }

            // yes
            return true;
        }

        #region Properties

        public override void SetProperty(PropertyPath path, object value)
        {
            if (path.TryGetAt(0) == "attribute" &&
                path.TryGetAt(1) == "SourceFiles")
            {
                UrlList files = new UrlList(Value.GetStringValue(value, ""), '|');
                mImportFile.Files = files;
                PropertiesDialog.SetControl(path, value);
            }
            else if (path.TryGetAt(0) == "attribute" && path.TryGetAt(1) == "TopicStyles")
            {
                // Topic styles form a pipe-separated StringList, so "Heading1|Heading2" gives two
                // entries. The getter writes them back with Save("|").
                StringList styles = new StringList(Value.GetStringValue(value, ""), '|');
                mImportFile.NewTopicStyles = styles;
                PropertiesDialog.SetControl(path, value);
            }
            else if (path.TryGetAt(0) == "attribute" && path.TryGetAt(1) == "Stylesheet")
            {
                Url url = new Url(Value.GetStringValue(value, ""));
                mImportFile.Stylesheet = url;
                PropertiesDialog.SetControl(path, value);
            }
            else if (path.TryGetAt(0) == "paragraph-map")
            {
                string key = path.TryGetAt(1);
                // The second path segment is the map key, so ("paragraph-map", "Title") writes the
                // Title entry. A missing value is stored as null, not as an empty string.
                mImportFile.ParagraphStylesMap[key] = Value.GetStringValue(value, null);
                PropertiesDialog.SetControl(path, value);
            }
            else if (path.TryGetAt(0) == "character-map")
            {
                string key = path.TryGetAt(1);
                mImportFile.CharacterStyleMap[key] = Value.GetStringValue(value, null);
                PropertiesDialog.SetControl(path, value);
            }
            else if (path.TryGetAt(0) == "xref-map")
            {
                string key = path.TryGetAt(1);
                mImportFile.XRefStylesMap[key] = Value.GetStringValue(value, null);
                PropertiesDialog.SetControl(path, value);
            }
            else if (path.TryGetAt(0) == "import-styles")
            {
                // Loads the whole import styles document from the value string; this path does not
                // refresh the dialog control.
                mImportFile.ImportStyles.Load(Value.GetStringValue(value));
            }
            else base.SetProperty(path, value);
        }

        public override object TryGetProperty(PropertyPath path, object defValue)
        {
            if (path.TryGetAt(0) == "attribute" &&
                    path.TryGetAt(1) == "SourceFiles")
            {
                return mImportFile.Files.ToString("|");
            }
            else if (path.TryGetAt(0) == "attribute" && path.TryGetAt(1) == "TopicStyles")
            {
                // Serialized with the same '|' separator that the setter splits on.
                return mImportFile.NewTopicStyles.Save("|");
            }
            else if (path.TryGetAt(0) == "attribute" && path.TryGetAt(1) == "Stylesheet")
            {
                return mImportFile.Stylesheet;
            }
            else if (path.TryGetAt(0) == "paragraph-map")
            {
                string key = path.TryGetAt(1);
                // A key that is not in the map returns defValue instead of being read through the
                // indexer.
                if (mImportFile.ParagraphStylesMap.ContainsKey(key))
                    return mImportFile.ParagraphStylesMap[key];
                else return defValue;
            }
            else if (path.TryGetAt(0) == "character-map")
            {
                string key = path.TryGetAt(1);
                if (mImportFile.CharacterStyleMap.ContainsKey(key))
                    return mImportFile.CharacterStyleMap[key];
                else return defValue;
            }
            else if (path.TryGetAt(0) == "xref-map")
            {
                string key = path.TryGetAt(1);
                if (mImportFile.XRefStylesMap.ContainsKey(key))
                    return mImportFile.XRefStylesMap[key];
                else return defValue;
            }
            else if (path.TryGetAt(0) == "import-styles")
            {
                // Returns the import styles as XML text, the form the setter loads.
                return mImportFile.ImportStyles.XmlDocument.OuterXml;
            }
            else return base.TryGetProperty(path, defValue);
        }
        #endregion
	}
}
