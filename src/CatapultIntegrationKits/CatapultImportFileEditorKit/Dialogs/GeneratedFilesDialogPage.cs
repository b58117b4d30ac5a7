/*
 * Shows a read-only grid of the files an import file has produced and lets the user open one of
 * them. The editor is looked up from the dialog's caller through the command router, and the
 * stored _editor is used only when that lookup fails. OnDialogInit sets up the grid and its two
 * columns and then fills it from Editor.ImportFile.GeneratedFiles, storing each file's URL in its
 * row's Tag. OnUpdateUI reads that Tag to enable the Open button. OnControlClicked sends it to the
 * editor as a FileOpenThisFileCommand, and a double-click on a cell goes through the same path.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;

namespace TELTATRO.CatapultImportFileEditorKit
{
    public class GeneratedFilesDialogPage : Dialog
    {
        #region Member Variables
        /// <summary>
        /// Fallback editor, returned only when the caller does not resolve to a
        /// CatapultImportFileEditor.
        /// </summary>
        private CatapultImportFileEditor _editor;
        #endregion

        #region Properties
        public CatapultProjectKit.CatapultProject Project
        {
            get { return Editor?.Project; }
        }

        public CatapultImportFileEditor Editor
        {
            get
            {
                // The router result comes first, so an assigned editor is ignored whenever the
                // caller has an editor of this type.
                CatapultImportFileEditor ptr = CommandRouter.FindEditor(base.Caller) as CatapultImportFileEditor;
                if (ptr != null)
                    return ptr;

                return _editor;
            }
            set
            {
                _editor = value;
            }
        }
        #endregion

        #region Methods
        public GeneratedFilesDialogPage()
        {
            InitializeComponent();
        }

        public override void InitLocalizedStrings()
        {
            base.InitLocalizedStrings();

            Text = S.Get(4, "Imported Files");
            mEdit.Text = S.Get(3, "Open");
        }

        protected override void OnAcceptInput(EventArgs e)
        {
            base.OnAcceptInput(e);
        }

        protected override bool OnControlClicked(Control c)
        {
            if (c == mEdit)
            {
                // Only the first selected row is opened, even though MultiSelect is on. OnUpdateUI
                // keeps this button disabled unless a row is selected.
                IUrl url = mTable.SelectedRows[0].Tag as Url;

                // The command goes to the router with the resolved editor as target. Returning
                // true here skips the base click handling.
                CommandRouter.TryInvoke(Editor, this,
                    new FileOpenThisFileCommand(url), null);
                return true;
            }
            return base.OnControlClicked(c);
        }

        protected override void OnDialogInit(EventArgs e)
        {
            base.OnDialogInit(e);

            mTable.AllowUserToDeleteRows = false;
            mTable.AllowUserToResizeColumns = false;
            mTable.AllowUserToAddRows = false;
            mTable.AllowUserToResizeRows = false;
            mTable.MultiSelect = true;
            mTable.RowHeadersVisible = false;
            mTable.BackgroundColor = Color.White;
            // Grid lines take the background colour, so the cell borders do not show.
            mTable.GridColor = mTable.BackgroundColor;
            mTable.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            mTable.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            mTable.CellContentDoubleClick += mTable_CellContentDoubleClick;

            // Clearing the columns first means the column set is rebuilt from scratch on every
            // init, whatever the designer or saved settings left behind.
            mTable.Columns.Clear();
            // In Fill mode the two columns share the grid's width, but neither shrinks below a
            // DPI-scaled 100 pixels.
            mTable.AddStandardTextColumn("File", S.Get(11, "Imported File"), true, null).MinimumWidth =
                DpiScaleHelper.GetScaledIntX(100);
            mTable.AddStandardTextColumn("Folder", S.Get(2, "Folder"), true, null).MinimumWidth = 
                DpiScaleHelper.GetScaledIntX(100);

            // Rows must be loaded after the columns exist, because AddRow takes its values in
            // column order: file name, then folder.
            LoadGeneratedFiles();
        }

        public void LoadGeneratedFiles()
        {
            // Clearing first makes a repeated call reload the list rather than append duplicates.
            mTable.Rows.Clear();
            // In preview mode, or with no editor or import file, the grid is left empty.
            if (!PreviewMode && Editor != null && Editor.ImportFile != null)
            {
                foreach (UrlTimeStamp uts in Editor.ImportFile.GeneratedFiles)
                {
                    IUrl url = uts.Url;
                    var row = AddRow(mTable,
                        new object[] { url.GetFileNameAndExtension(), url.ToFolder().ToFileSystemPath() });
                    // The row keeps the URL itself, which the Open and double-click paths read
                    // back.
                    row.Tag = url;
                }
            }
        }

        protected override void OnDialogVisible(EventArgs e)
        {
            base.OnDialogVisible(e);
        }

        protected override void OnUpdateUI(Control c)
        {
            Url url = null;
            if (mTable.SelectedRows.Count > 0)
                url = mTable.SelectedRows[0].Tag as Url;

            // Requires both a selection and a Tag of type Url, the same cast OnControlClicked
            // uses.
            mEdit.Enabled = (mTable.SelectedRows.Count > 0 && url != null);
            base.OnUpdateUI(c);
        }

        protected override void OnValidateInput(System.ComponentModel.CancelEventArgs e)
        {
            base.OnValidateInput(e);
        }

        private void mTable_CellContentDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // A row index below zero comes from the column header, which has no URL.
            if (e.RowIndex < 0)
                return;

            Url path = mTable.Rows[e.RowIndex].Tag as Url;
            if (path == null)
                return;

            // This reuses the Open path, which acts on the first selected row rather than directly
            // on e.RowIndex.
            OnControlClicked(mEdit);
        }
        #endregion

        #region Windows Form Designer generated code
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components;
        private TELTATRO.AppKit.CustomDataGridView mTable;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Button mEdit;

        // NOTE: The following procedure is required by the Windows Form Designer.
        // It can be modified using the Windows Form Designer.  
        // Do not modify it using the code editor.
        private void InitializeComponent()
        {
            System.Drawing.StringFormat stringFormat2 = new System.Drawing.StringFormat();
            this.mTable = new TELTATRO.AppKit.CustomDataGridView();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.mEdit = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.mTable)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // mTable
            // 
            this.mTable.AllowUserToAddRows = false;
            this.mTable.AllowUserToDeleteRows = false;
            this.mTable.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mTable.AutoCommitCheckBoxes = false;
            this.mTable.AutoPatchHeaderCellsWithNonBreakingSpaces = true;
            this.mTable.AutoSaveSettings = true;
            this.mTable.AutoSelectOnRightClick = true;
            this.mTable.BackgroundColor = System.Drawing.Color.White;
            this.mTable.BorderColor = System.Drawing.Color.DarkGray;
            this.mTable.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.mTable.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.mTable.DisplayRowIndeces = false;
            this.mTable.HandleClipboardCommands = true;
            this.mTable.InLoadValue = 0;
            this.mTable.KeySearchColumnIndex = 0;
            this.mTable.Language = null;
            this.mTable.ListValueColumn = null;
            this.mTable.Location = new System.Drawing.Point(6, 6);
            this.mTable.Name = "mTable";
            this.mTable.ReadOnly = true;
            this.mTable.RemoveRowsOnDelete = false;
            this.mTable.RemoveSelectedRowsOnDelete = false;
            stringFormat2.Alignment = System.Drawing.StringAlignment.Far;
            stringFormat2.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.None;
            stringFormat2.LineAlignment = System.Drawing.StringAlignment.Center;
            stringFormat2.Trimming = System.Drawing.StringTrimming.Character;
            this.mTable.RowIndexFormat = stringFormat2;
            this.mTable.RowIndexFormatRightMargin = 5;
            this.mTable.SaveColumnOrder = true;
            this.mTable.SaveUniqueColumnOrder = true;
            this.mTable.ShowColumnHeaderContextMenu = false;
            this.mTable.Size = new System.Drawing.Size(443, 341);
            this.mTable.SupportsFind = false;
            this.mTable.SupportsReplace = false;
            this.mTable.SyncXml = false;
            this.mTable.SyncXmlChild = "Node";
            this.mTable.SyncXmlFromChildValues = false;
            this.mTable.SyncXmlRoot = "Root";
            this.mTable.TabIndex = 10;
            this.mTable.UpdateSelectedCheckBoxesInBulk = false;
            this.mTable.WithinInit = false;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.mTable, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.mEdit, 0, 1);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.Padding = new System.Windows.Forms.Padding(3);
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(455, 380);
            this.tableLayoutPanel1.TabIndex = 11;
            // 
            // mEdit
            // 
            this.mEdit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.mEdit.Location = new System.Drawing.Point(6, 353);
            this.mEdit.Name = "mEdit";
            this.mEdit.Size = new System.Drawing.Size(83, 21);
            this.mEdit.TabIndex = 9;
            this.mEdit.Text = "Open";
            // 
            // GeneratedFilesDialogPage
            // 
            this.ClientSize = new System.Drawing.Size(455, 380);
            this.Controls.Add(this.tableLayoutPanel1);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(434, 176);
            this.Name = "GeneratedFilesDialogPage";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "Imported Files";
            ((System.ComponentModel.ISupportInitialize)(this.mTable)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
