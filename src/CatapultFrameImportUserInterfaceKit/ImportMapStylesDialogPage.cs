using System;
using System.Linq;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CatapultImportUserInterfaceKit;

namespace TELTATRO.CatapultFrameImportUserInterfaceKit
{
	public enum StyleMapType { Paragraph, Character, XRef }

	/// <summary>A grid of the styles of a kind that the sources use and what each maps to: bag key &lt;kind&gt;-map_&lt;style&gt;.</summary>
	public class ImportMapStylesDialogPage : ImportStylesPage
	{
		private readonly string mKind;
		private readonly CustomDataGridView mGrid = new CustomDataGridView { Name = "mGrid", Dock = DockStyle.Fill, AllowUserToAddRows = false };

		public ImportMapStylesDialogPage(StyleMapType type)
		{
			mKind = type.ToString().ToLowerInvariant();
			mGrid.AddStandardTextColumn("Style", "Source style", true, null);
			mGrid.AddStandardTextColumn("MappedStyle", "Mapped style", false, null);
			mGrid.CellValueChanged += (s, e) =>
			{
				if (InSetControl == 0 && e.RowIndex >= 0)
					RootDialog.PropertyBag[Key((string)mGrid[0, e.RowIndex].Value)] = mGrid[1, e.RowIndex].Value;
			};
			Controls.Add(mGrid);
		}

		private string Key(string style)
		{
			return mKind + "-map" + DialogPropertyPath.Delimiter + style;
		}

		/// <summary>Adds a row, with its mapped style, for each style that the sources now listed use.</summary>
		protected override void OnDialogVisible(EventArgs e)
		{
			base.OnDialogVisible(e);
			InSetControl++;
			foreach (string style in ScanStyles(mKind).Where(s => !mGrid.Rows.Cast<DataGridViewRow>().Any(r => (string)r.Cells[0].Value == s)))
				AddRow(mGrid, new[] { style, RootDialog.PropertyBag[Key(style)] });
			InSetControl--;
		}
	}
}
