/*
 * Lets the user view and restore file links excluded from a Catapult project, in a read-only grid
 * of file name and folder. The grid's value is one '|'-separated string of URLs. SetControl1
 * splits it into rows, each tagged with its Url, and GetControl1 joins the tags of the remaining
 * rows back together. Restore Link removes the selected rows and then runs the dialog operation on
 * the grid. Open and a cell double-click send a file-open command for the first selected row,
 * through the editor found for the dialog's caller.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.CatapultProjectKit;

namespace TELTATRO.CatapultImportFileEditorKit {
	public partial class ExcludeFilesDialogPage : Dialog {

		public CatapultProject Project { get { CatapultImportCatapultProjectFileEditor editor = Editor; return editor == null ? null : editor.Project; } } 
		/// <summary>
		/// The editor is looked up from Caller on every access, and Project is null when no
		/// CatapultImportCatapultProjectFileEditor is found.
		/// </summary>
		public CatapultImportCatapultProjectFileEditor Editor { get { return CommandRouter.FindEditor(Caller) as CatapultImportCatapultProjectFileEditor; } }

		public ExcludeFilesDialogPage() {
			InitializeComponent();
			SetControlProperty(sync_attribute_ExcludedFiles, "valueList", true);
		}
		public override void InitLocalizedStrings() {
			base.InitLocalizedStrings();

			mRemove.Text = S.Get(19, "Restore Link");
			this.Text =  S.Get(20, "Removed Links");
			mOpen.Text = S.Get(3, "Open");
		}
		protected override void OnAcceptInput(EventArgs e) {
			base.OnAcceptInput(e);
		}
		protected override bool OnControlClicked(Control c) {

			if (c == mOpen) {
				// Only the first selected row is opened, even when several rows are selected.
				Url u = sync_attribute_ExcludedFiles.SelectedRows[0].Tag as Url;
				CommandRouter.TryInvoke(Editor, this, new FileOpenThisFileCommand(u), null);
				return true;
			} else if (c == mRemove) {
				try {
					// The counter is raised around the removal and lowered in finally, so it is
					// restored even if RemoveSelectedRows throws. RunOperation runs only after it
					// is back.
					InSetControl++;
					sync_attribute_ExcludedFiles.RemoveSelectedRows();
				} finally {
					InSetControl--;
				}
				RunOperation(sync_attribute_ExcludedFiles);
				return true;
			}
			return base.OnControlClicked(c);
		}
		protected override void OnDialogInit(EventArgs e) {
			base.OnDialogInit(e);

			sync_attribute_ExcludedFiles.AllowUserToDeleteRows = false;
			sync_attribute_ExcludedFiles.AllowUserToResizeColumns = false;
			sync_attribute_ExcludedFiles.AllowUserToAddRows = false;
			sync_attribute_ExcludedFiles.AllowUserToResizeRows = false;
			sync_attribute_ExcludedFiles.MultiSelect = true;
			sync_attribute_ExcludedFiles.RowHeadersVisible = false;
			sync_attribute_ExcludedFiles.BackgroundColor = System.Drawing.Color.White;
			sync_attribute_ExcludedFiles.GridColor = sync_attribute_ExcludedFiles.BackgroundColor;
			sync_attribute_ExcludedFiles.SelectionMode = DataGridViewSelectionMode.FullRowSelect;

			sync_attribute_ExcludedFiles.CellContentDoubleClick += mTable_CellContentDoubleClick;

			sync_attribute_ExcludedFiles.Columns.Clear();
			DataGridViewTextBoxColumn column = new DataGridViewTextBoxColumn();
			column.Name = S.Get(21, "Removed Link");
			column.HeaderText = S.Get(36, "File");
			column.ReadOnly = true;
			column.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
			column.Resizable = DataGridViewTriState.True;
			sync_attribute_ExcludedFiles.Columns.Add(column);

			column = new DataGridViewTextBoxColumn();
			column.Name = "Folder";
			column.HeaderText = S.Get(2, "Folder");
			column.ReadOnly = true;
			column.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			column.Resizable = DataGridViewTriState.True;
			sync_attribute_ExcludedFiles.Columns.Add(column);
		}
		protected override void OnDialogActivated(EventArgs e) {
			base.OnDialogActivated(e);
		}
		public override object GetControl1(Control c) {
			if (c == sync_attribute_ExcludedFiles) {
				UrlList files = new UrlList();
				foreach(DataGridViewRow row in sync_attribute_ExcludedFiles.Rows) {
					if (row.Tag != null) {
						Url url = (Url)row.Tag;
						files.Add(url);
					}
				}
				// Rows without a tag are skipped. The URLs are joined with '|', the same separator
				// SetControl1 splits on.
				return files.ToString("|");
			}
			return base.GetControl1(c);
		}
		public override void SetControl1(Control c, object val) {
			if (c == sync_attribute_ExcludedFiles) {
				UrlList urls = new UrlList(new StringList(Value.GetStringValue(val, ""), '|', false));
				foreach (Url u in urls) {
					// A value holding two '|'-separated URLs adds two rows, each showing the file
					// name and its folder as a file-system path, with the Url kept in Tag.
					AddRow(sync_attribute_ExcludedFiles, new object[] { u.GetFileName(), u.ToFolder().ToFileSystemPath() }).Tag = u;
				}
				return;
			}
			base.SetControl1(c, val);
		}
		protected override void OnDialogVisible(EventArgs e) {
			base.OnDialogVisible(e);
		}
		protected override void OnUpdateUI(Control c) {

			// Only the first selected row decides the state: Restore Link needs a Url-tagged row,
			// and Open also needs that file to exist on disk.
			Url selectedUrl = null;
			if (sync_attribute_ExcludedFiles.SelectedRows.Count > 0) {
				selectedUrl = sync_attribute_ExcludedFiles.SelectedRows[0].Tag as Url;
			}

			mRemove.Enabled = selectedUrl != null;
			mOpen.Enabled = selectedUrl != null && selectedUrl.DoesFileExist();

			base.OnUpdateUI(c);
		}
		protected override void OnValidateInput(CancelEventArgs e) {
			base.OnValidateInput(e);
		}
		private void mTable_CellContentDoubleClick(object sender, DataGridViewCellEventArgs e) {
			// A negative row index is a header cell. Rows without a Url tag are ignored, and every
			// other row goes through the same path as clicking Open.
			if (e.RowIndex < 0)
				return;

			if (!(sync_attribute_ExcludedFiles.Rows[e.RowIndex].Tag is Url))
				return;

			OnControlClicked(mOpen);
		}
	}
}
