/*
 * Lists the sheets of the workbooks now listed as "workbook/sheet", one check box each, where a
 * checked sheet is imported. The stored value names the unchecked sheets. SetControl1 turns that
 * excluded list into the checked list for the base, and GetControl1 turns the checked list back
 * into the excluded names.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CatapultMsExcelImportKit;
using TELTATRO.CoreKit;

namespace TELTATRO.CatapultMsExcelImportUserInterfaceKit
{
	/// <summary>The Filters page: the sheets of the workbooks listed, checked where imported; the unchecked ones are attribute ExcludedSheets.</summary>
	public class ImportFilterSheetsDialogPage : Dialog
	{
		private readonly CheckedListBox sync_attribute_ExcludedSheets = new CheckedListBox { Name = "sync_attribute_ExcludedSheets", Dock = DockStyle.Fill, CheckOnClick = true };

		public ImportFilterSheetsDialogPage()
		{
			Controls.Add(sync_attribute_ExcludedSheets);
		}

		public override void InitLocalizedStrings()
		{
			base.InitLocalizedStrings();
			Text = "Filters";
		}

		/// <summary>Lists the sheets that the workbooks now listed hold.</summary>
		protected override void OnDialogVisible(EventArgs e)
		{
			base.OnDialogVisible(e);
			IExcelImportDialog dialog = RootDialog as IExcelImportDialog;
			// Nothing is listed in preview mode, without an Excel dialog, or when a workbook could
			// not be read, since ScanSourceFiles then returns false.
			MsExcelImporter excel = dialog != null && !PreviewMode && dialog.ScanSourceFiles() ? dialog.Importer as MsExcelImporter : null;
			if (excel == null)
				return;
			// Sheets must be filled from the scan's XML files before the list is built.
			excel.ImportAsync().Wait();
			sync_attribute_ExcludedSheets.Items.Clear();
			foreach (string sheet in excel.Sheets.Select(MsExcelImporter.NameOf).Where(s => !sync_attribute_ExcludedSheets.Items.Contains(s)))
				sync_attribute_ExcludedSheets.Items.Add(sheet);
			// The stored value is applied again after the items are rebuilt, since which boxes can
			// be checked depends on the items present.
			SetControl(sync_attribute_ExcludedSheets, RootDialog.PropertyBag[GetSyncKey(sync_attribute_ExcludedSheets)]);
		}

		public override object GetControl1(Control c)
		{
			StringList imported = new StringList(Value.GetStringValue(base.GetControl1(c)), '|');
			// With items A/1, A/2 and B/1 checked as "A/1|B/1", this returns "A/2".
			return string.Join("|", sync_attribute_ExcludedSheets.Items.Cast<string>().Where(s => !imported.Contains(s)));
		}

		public override void SetControl1(Control c, object val)
		{
			StringList excluded = new StringList(Value.GetStringValue(val, ""), '|');
			// An excluded value "A/2" over the same items is passed to the base as "A/1|B/1" to
			// check.
			base.SetControl1(c, string.Join("|", sync_attribute_ExcludedSheets.Items.Cast<string>().Where(s => !excluded.Contains(s))));
		}
	}
}
