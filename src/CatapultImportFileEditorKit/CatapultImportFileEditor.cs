/*
 * Provides the shared behaviour of the import document editors. It holds the project, routes the
 * project reimport command to overridable handlers, and keeps file links consistent when files
 * move. Those links live in the import document, in the undo and redo history and in the
 * properties dialog. Subclasses supply ImportFile and CreateImporter. A reimport runs validation,
 * an optional save prompt, a recache and a file count before StartReimportAsync builds the
 * importer and runs it with application updates suspended. Rename and file set events feed
 * RenameLinks, and changes to import or CSS files make the properties dialog reload from its
 * property bag.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Linq;
using TELTATRO.AppKit;
using TELTATRO.CatapultImportUserInterfaceKit;
using TELTATRO.CatapultMdiEditorApi;
using TELTATRO.CatapultProjectKit;
using TELTATRO.CommonInterfacesKit;
using TELTATRO.CoreKit;
using Path = System.IO.Path;
using Application = TELTATRO.AppKit.Application;

namespace TELTATRO.CatapultImportFileEditorKit
{
    /// <summary>
    /// Most members here use ImportFile without a null check, so a subclass must have it set once
    /// the editor is open.
    /// </summary>
    public abstract class CatapultImportFileEditor : PropertiesEditor
	{
		private CatapultProject mProject = null;
		#region Properties

		public abstract CatapultImportFile ImportFile  { get; }

		public CatapultProject Project
		{
			get { return mProject; }
			set { mProject = value; }
		}

		#endregion

		protected abstract TELTATRO.CommonInterfacesKit.IImporter CreateImporter();

		#region Constructor

		public CatapultImportFileEditor(CatapultProject proj)
		{
			this.mProject     = proj;
			this.HideExtension = true;
		}

		#endregion

		#region IO

		protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
		}

		public override void Init()
        {
            base.Init();
		}

		#endregion

        protected override void OnOpened()
        {
            base.OnOpened();
        }

        /// <summary>
        /// Links are renamed before the check, so a dialog reload already sees the new paths. A
        /// null ImportFilesExtension makes every outside rename trigger the reload.
        /// </summary>
        public override void OnFileRenamedOutside(RenamedEventArgs e)
        {
            base.OnFileRenamedOutside(e);
            UrlList oldUrls = new UrlList(e.OldFullPath);
            UrlList newUrls = new UrlList(e.FullPath);
            RenameLinks(oldUrls, newUrls);

            bool urlsContainHtmlOrCssFiles =
               ImportFile.ImportFilesExtension == null || oldUrls.FindFileWithExtensionIn(ImportFile.ImportFilesExtension) != null ||
               newUrls.FindFileWithExtensionIn(CatapultCssFile.ExtensionList) != null;

            // Ask the properties for a new import list if html or css has changed location
            if (urlsContainHtmlOrCssFiles)
            {
                PropertiesDialog.ReloadFromPropertyBag(PropertiesDialog.PropertyBag);
            }
        }

        /// <summary>
        /// Rename actions only relink and return. When the import document has no extension filter,
        /// nothing else happens. Otherwise any action other than the five listed reloads the dialog
        /// when a source is an import-extension or CSS file.
        /// </summary>
        public override void OnMainThreadFileSetEvent(FileSetEventArgs e)
        {
            base.OnMainThreadFileSetEvent(e);

            if (e.Action == FileSetAction.Rename)
            {
                RenameLinks(e.Sources, e.Targets);
                return;
            }

            if (ImportFile.ImportFilesExtension == null)
                return;

            if (e.Action != FileSetAction.Link
                && e.Action != FileSetAction.Detach
                && e.Action != FileSetAction.Edit
                && e.Action != FileSetAction.Keep
                && e.Action != FileSetAction.ChangeStatus)
            {

                // Ask the properties for a new import list if html is in list
                if (e.Sources.FindFileWithExtensionIn(ImportFile.ImportFilesExtension) != null ||
                    e.Sources.FindFileWithExtensionIn(CatapultCssFile.ExtensionList) != null)
                {
                    PropertiesDialog.ReloadFromPropertyBag(PropertiesDialog.PropertyBag);
                }

            }

        }

        // returns number of links changed but does NOT propagate the changes, but simply relinks the properties
		protected int RenameLinks(UrlList from, UrlList to)
		{
            // The total covers the import document, both bags of each property change in the undo
            // and redo lists, and the dialog's bag; only a nonzero total rebinds the dialog.
            int changed = 0; // only count the changes made to the properties in this file

			EndEditing(); // Commit any pending changes

            // Link history and undo list
            changed += ImportFile.RenameLinks(from, to);

            // Now query the operations list and rename the links in the operations
            OperationManager mgr = this.OperationManager;
            // Both the applied bag and the undo bag of each change are relinked, so undoing after
            // the rename restores values that point at the new paths.
            foreach (Operation op in mgr.UndoableOperations)
            {
                foreach (Change change in op.Changes)
                {
                    if (change is PropertyChange)
                    {
                        PropertyChange propchange = change as PropertyChange;

                        changed += ImportFile.RenameLinksInBag(propchange.PropertyBag, from, to);
                        changed += ImportFile.RenameLinksInBag(propchange.UndoPropertyBag, from, to);
                    }
                }
            }

            // Redo entries get the same relinking as undo entries, so redoing also applies the new
            // paths.
            foreach (Operation op in mgr.RedoableOperations)
            {
                foreach (Change change in op.Changes)
                {
                    if (change is PropertyChange)
                    {
                        PropertyChange propchange = change as PropertyChange;

                        changed += ImportFile.RenameLinksInBag(propchange.PropertyBag, from, to);
                        changed += ImportFile.RenameLinksInBag(propchange.UndoPropertyBag, from, to);
                    }
                }
            }

            int count = ImportFile.RenameLinksInBag(PropertiesDialog.PropertyBag, from, to);
            changed += count;

            OpenTime = CurrentUrl.GetLastWriteTime();

            if (changed > 0)
            {
                // If we made link changes, the properties dialog will not show them since the
                // binding is shared and already up to date.  So re-bind the dialog to the doc.
                PropertiesDialog.PropertyBag = new LazyPropertyBag(this, DialogPropertyPath.Delimiter);
                PropertiesDialog.ReloadFromPropertyBag(PropertiesDialog.PropertyBag);
            }

			return changed;
		}

		public override void SetProperty(PropertyPath path, object value)
		{
			base.SetProperty(path, value);
		}

		public override object TryGetProperty(PropertyPath path, object defValue)
		{
            return base.TryGetProperty(path, defValue);
        }

        public override object GetDefaultValue(PropertyPath path, object defValue)
		{
			return ImportFile.GetDefaultValue(path, defValue);
		}

		public override bool OnUpdateCommand(CommandContext cc)
		{
			if (cc.Command is ProjectReimportThisFileCommand)
				return OnUpdateProjectReimportThisFileCommand(cc);
			else
				return base.OnUpdateCommand(cc);
		}

		public override async Task<bool> OnCommandAsync(CommandContext cc)
		{
			if (cc.Command is ProjectReimportThisFileCommand)
				return await OnProjectReimportThisFileCommandAsync(cc);
			else
				return await base.OnCommandAsync(cc);
		}

		/// <summary>
		/// Saves under another URL by pointing the import file's SourceUrl at it for the duration
		/// of the save. The finally block resets SourceUrl to the captured CurrentUrl, not to its
		/// earlier value, and does so even if the save throws.
		/// </summary>
		public override MemoryStream SaveToMemory(IUrl url)
		{
			IUrl oldSourceOrg = CurrentUrl;

			try
			{
				ImportFile.SourceUrl = url;
				return ImportFile.SaveToMemory();
			}
			finally
			{
				ImportFile.SourceUrl = oldSourceOrg;
			}
		}

        protected override void BuildStandardToolStripItems(ToolStrip strip)
        {
            base.BuildStandardToolStripItems(strip);

            Command.AddSeparatorTo(strip);

            var cmd = new ProjectReimportThisFileCommand();
            cmd.AddTo(this, strip);
        }

        #region Events

        /// <summary>
        /// Always enabled at this level. The caption reads Reimport once the import document
        /// records generated files and Import otherwise, and the menu uses the same caption.
        /// </summary>
        protected virtual bool OnUpdateProjectReimportThisFileCommand(CommandContext cc)
        {
			cc.Enabled = true;

			if (ImportFile != null && ImportFile.GeneratedFiles.Count > 0)
			{
				cc.Caption = S.Get(7, "Reimport");
				cc.ToolTipText = S.Get(47, "Reimport file(s)");
			}
			else
			{
				cc.Caption = S.Get(8, "Import");
				cc.ToolTipText = S.Get(49, "Import file(s)");
			}
			cc.MenuCaption = cc.Caption;

            return true;
        }

        /// <summary>
        /// Returns true on every path, so the command counts as handled even when validation fails,
        /// the user cancels the save prompt or there are no files. Answering No to the prompt
        /// carries on without saving.
        /// </summary>
        protected virtual async Task<bool> OnProjectReimportThisFileCommandAsync(CommandContext cc)
        {

            if (!ValidateInput())
                return true;

            if (HasChangesToSave())
            {
                DialogResult saveanswer;

                if (CurrentUrl == null)
                {
                    UA.Format(S.Get(9, "Save changes?"));
                }
                else
                {
	                UA.Format(S.Get(10, "Save changes to\n\n\n{0} ?"), CurrentUrl.ToUIString());
                }

                saveanswer = UA.ConfirmYesNoCancel();

                if (saveanswer == DialogResult.Yes)
                {
                    Save();
                } else if (saveanswer == DialogResult.Cancel)
                {
                    return true;
                }
            }

            // We need to recache this tree if the source file has changed
            ImportFile.Recache();

            // The count comes from the overridable GetImportFileCount, so the HTML editor counts
            // the files found inside listed folders, while this class counts the listed entries.
            if (GetImportFileCount() == 0)
            {
				ReportNoImportFiles();
				return true;
			}

			await StartReimportAsync();

			return true;
        }

		/// <summary>
		/// Points the import file at the current URL before the subclass builds its importer, which
		/// reads from the import file. Updates are suspended only around ImportAsync and resumed in
		/// finally, so a failed import still resumes them; its exception then skips the selection
		/// and dialog refresh.
		/// </summary>
		protected virtual async Task StartReimportAsync()
		{
			ImportFile.SourceUrl = CurrentUrl;

			var importer = this.CreateImporter();
			try
			{
				Application.Shared.SuspendUpdate();
				await importer.ImportAsync();
			}
			finally
			{
				Application.Shared.ResumeUpdate();
			}

			// After the import, the dialog reloads from its property bag and, when a
			// GeneratedFiles page exists, lists the new output.
			SelectPrimary();
			PropertiesDialog.ReloadFromPropertyBag(PropertiesDialog.PropertyBag);
			(PropertiesDialog.GetPage("GeneratedFiles") as GeneratedFilesDialogPage)?.LoadGeneratedFiles();
		}

		/// <summary>
		/// Counts listed entries without checking that they exist on disk.
		/// </summary>
		protected virtual int GetImportFileCount()
        {
			return ImportFile.Files.Count;
		}

		/// <summary>
		/// Shown by OnProjectReimportThisFileCommandAsync when the count is zero; the HTML editor
		/// replaces it with a more specific message when folders were listed.
		/// </summary>
		protected virtual void ReportNoImportFiles()
		{
			UA.ReportException(S.Get(45, "There are no files to import."));
		}

		#endregion
	}
}
