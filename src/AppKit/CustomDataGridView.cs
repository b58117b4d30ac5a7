/*
 * A DataGridView with a set of settings for the designer to set, and two helpers that the pages
 * call: one appends a text column, the other removes the selected rows.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace TELTATRO.AppKit
{
	/// <summary>The grid of the dialog pages. The designer sets the settings below; the pages use the methods.</summary>
	public class CustomDataGridView : DataGridView
	{
		public bool AutoCommitCheckBoxes { get; set; }
		public bool AutoPatchHeaderCellsWithNonBreakingSpaces { get; set; }
		public bool AutoSaveSettings { get; set; }
		public bool AutoSelectOnRightClick { get; set; }
		public Color BorderColor { get; set; }
		public bool DisplayRowIndeces { get; set; }
		public bool HandleClipboardCommands { get; set; }
		public int InLoadValue { get; set; }
		public int KeySearchColumnIndex { get; set; }
		public string Language { get; set; }
		public string ListValueColumn { get; set; }
		public bool RemoveRowsOnDelete { get; set; }
		public bool RemoveSelectedRowsOnDelete { get; set; }
		public StringFormat RowIndexFormat { get; set; }
		public int RowIndexFormatRightMargin { get; set; }
		public bool SaveColumnOrder { get; set; }
		public bool SaveUniqueColumnOrder { get; set; }
		public bool ShowColumnHeaderContextMenu { get; set; }
		public bool SupportsFind { get; set; }
		public bool SupportsReplace { get; set; }
		public bool SyncXml { get; set; }
		public string SyncXmlChild { get; set; }
		public bool SyncXmlFromChildValues { get; set; }
		public string SyncXmlRoot { get; set; }
		public bool UpdateSelectedCheckBoxesInBulk { get; set; }
		public bool WithinInit { get; set; }

		/// <summary>
		/// Appends a text column and returns it so the caller can set more on it. A null
		/// dataPropertyName, as the style pages pass, leaves the column unbound.
		/// </summary>
		public DataGridViewColumn AddStandardTextColumn(string name, string header, bool readOnly, string dataPropertyName)
		{
			DataGridViewTextBoxColumn column = new DataGridViewTextBoxColumn
			{
				Name = name, HeaderText = header, ReadOnly = readOnly, DataPropertyName = dataPropertyName
			};
			Columns.Add(column);
			return column;
		}

		public void RemoveSelectedRows()
		{
			// The selection is copied into a list first, because removing a row changes
			// SelectedRows, and enumerating it while removing could skip rows or throw.
			foreach (DataGridViewRow row in SelectedRows.Cast<DataGridViewRow>().ToList())
				Rows.Remove(row);
		}
	}
}
