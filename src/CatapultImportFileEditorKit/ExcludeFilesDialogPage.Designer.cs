using System.ComponentModel;
using TELTATRO.AppKit;
namespace TELTATRO.CatapultImportFileEditorKit {
	partial class ExcludeFilesDialogPage : Dialog {
		private IContainer components = null;

		private System.Windows.Forms.Button mRemove;
		private CustomDataGridView sync_attribute_ExcludedFiles;
		private System.Windows.Forms.Button mOpen;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null))
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			System.Drawing.StringFormat stringFormat1 = new System.Drawing.StringFormat();
			this.mRemove = new System.Windows.Forms.Button();
			this.sync_attribute_ExcludedFiles = new TELTATRO.AppKit.CustomDataGridView();
			this.mOpen = new System.Windows.Forms.Button();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_ExcludedFiles)).BeginInit();
			this.tableLayoutPanel1.SuspendLayout();
			this.tableLayoutPanel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// mRemove
			// 
			this.mRemove.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.mRemove.AutoSize = true;
			this.mRemove.Location = new System.Drawing.Point(3, 3);
			this.mRemove.Name = "mRemove";
			this.mRemove.Size = new System.Drawing.Size(107, 23);
			this.mRemove.TabIndex = 9;
			this.mRemove.Text = "Restore Link";
			// 
			// sync_attribute_ExcludedFiles
			// 
			this.sync_attribute_ExcludedFiles.AllowUserToAddRows = false;
			this.sync_attribute_ExcludedFiles.AllowUserToDeleteRows = false;
			this.sync_attribute_ExcludedFiles.AutoCommitCheckBoxes = false;
			this.sync_attribute_ExcludedFiles.AutoPatchHeaderCellsWithNonBreakingSpaces = true;
			this.sync_attribute_ExcludedFiles.AutoSaveSettings = true;
			this.sync_attribute_ExcludedFiles.AutoSelectOnRightClick = true;
			this.sync_attribute_ExcludedFiles.BackgroundColor = System.Drawing.Color.White;
			this.sync_attribute_ExcludedFiles.BorderColor = System.Drawing.Color.DarkGray;
			this.sync_attribute_ExcludedFiles.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.sync_attribute_ExcludedFiles.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.sync_attribute_ExcludedFiles.DisplayRowIndeces = false;
			this.sync_attribute_ExcludedFiles.Dock = System.Windows.Forms.DockStyle.Fill;
			this.sync_attribute_ExcludedFiles.HandleClipboardCommands = true;
			this.sync_attribute_ExcludedFiles.InLoadValue = 0;
			this.sync_attribute_ExcludedFiles.KeySearchColumnIndex = 0;
			this.sync_attribute_ExcludedFiles.Language = null;
			this.sync_attribute_ExcludedFiles.ListValueColumn = null;
			this.sync_attribute_ExcludedFiles.Location = new System.Drawing.Point(6, 6);
			this.sync_attribute_ExcludedFiles.Name = "sync_attribute_ExcludedFiles";
			this.sync_attribute_ExcludedFiles.ReadOnly = true;
			this.sync_attribute_ExcludedFiles.RemoveRowsOnDelete = false;
			this.sync_attribute_ExcludedFiles.RemoveSelectedRowsOnDelete = false;
			stringFormat1.Alignment = System.Drawing.StringAlignment.Far;
			stringFormat1.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.None;
			stringFormat1.LineAlignment = System.Drawing.StringAlignment.Center;
			stringFormat1.Trimming = System.Drawing.StringTrimming.Character;
			this.sync_attribute_ExcludedFiles.RowIndexFormat = stringFormat1;
			this.sync_attribute_ExcludedFiles.RowIndexFormatRightMargin = 5;
			this.sync_attribute_ExcludedFiles.SaveColumnOrder = true;
			this.sync_attribute_ExcludedFiles.SaveUniqueColumnOrder = true;
			this.sync_attribute_ExcludedFiles.ShowColumnHeaderContextMenu = false;
			this.sync_attribute_ExcludedFiles.Size = new System.Drawing.Size(414, 291);
			this.sync_attribute_ExcludedFiles.SupportsFind = false;
			this.sync_attribute_ExcludedFiles.SupportsReplace = false;
			this.sync_attribute_ExcludedFiles.SyncXml = false;
			this.sync_attribute_ExcludedFiles.SyncXmlChild = "Node";
			this.sync_attribute_ExcludedFiles.SyncXmlFromChildValues = false;
			this.sync_attribute_ExcludedFiles.SyncXmlRoot = "Root";
			this.sync_attribute_ExcludedFiles.TabIndex = 10;
			this.sync_attribute_ExcludedFiles.UpdateSelectedCheckBoxesInBulk = false;
			this.sync_attribute_ExcludedFiles.WithinInit = false;
			// 
			// mOpen
			// 
			this.mOpen.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.mOpen.AutoSize = true;
			this.mOpen.Location = new System.Drawing.Point(116, 3);
			this.mOpen.Name = "mOpen";
			this.mOpen.Size = new System.Drawing.Size(104, 23);
			this.mOpen.TabIndex = 11;
			this.mOpen.Text = "Open";
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.AutoSize = true;
			this.tableLayoutPanel1.ColumnCount = 2;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.Controls.Add(this.mRemove, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.mOpen, 1, 0);
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(6, 303);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 1;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.Size = new System.Drawing.Size(414, 29);
			this.tableLayoutPanel1.TabIndex = 12;
			// 
			// tableLayoutPanel2
			// 
			this.tableLayoutPanel2.ColumnCount = 1;
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel2.Controls.Add(this.sync_attribute_ExcludedFiles, 0, 0);
			this.tableLayoutPanel2.Controls.Add(this.tableLayoutPanel1, 0, 1);
			this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel2.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel2.Name = "tableLayoutPanel2";
			this.tableLayoutPanel2.Padding = new System.Windows.Forms.Padding(3);
			this.tableLayoutPanel2.RowCount = 2;
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
			this.tableLayoutPanel2.Size = new System.Drawing.Size(426, 338);
			this.tableLayoutPanel2.TabIndex = 13;
			// 
			// ExcludeFilesDialogPage
			// 
			this.ClientSize = new System.Drawing.Size(426, 338);
			this.Controls.Add(this.tableLayoutPanel2);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(434, 176);
			this.Name = "ExcludeFilesDialogPage";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "Removed Links";
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_ExcludedFiles)).EndInit();
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.tableLayoutPanel2.ResumeLayout(false);
			this.tableLayoutPanel2.PerformLayout();
			this.ResumeLayout(false);

		}
	}
}
