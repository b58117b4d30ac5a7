using System;
using System.Linq;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CatapultProjectKit;
using TELTATRO.CoreKit;

namespace TELTATRO.CatapultImportUserInterfaceKit
{
	/// <summary>A page that offers the styles that the dialog's sources use.</summary>
	public abstract class ImportStylesPage : Dialog
	{
		/// <summary>The styles of a kind that the sources now listed use; none where they can't be read.</summary>
		protected StringList ScanStyles(string kind)
		{
			IImportDialog dialog = RootDialog as IImportDialog;
			IStyleScanner scanner = dialog != null && !PreviewMode && dialog.ScanSourceFiles() ? dialog.Importer as IStyleScanner : null;
			return scanner == null ? new StringList() : scanner.GetStyles(kind);
		}

		protected static void AddItems(CheckedListBox list, StringList items)
		{
			list.Items.AddRange(items.Where(i => !list.Items.Contains(i)).ToArray<object>());
		}
	}

	/// <summary>The Options page: keep the sources' style names, or map them (attribute PreserveSourceStyles).</summary>
	public class ImportOptionsDialogPage : Dialog
	{
		private readonly CheckBox sync_attribute_PreserveSourceStyles = new CheckBox { Name = "sync_attribute_PreserveSourceStyles", AutoSize = true, Dock = DockStyle.Top };

		public ImportOptionsDialogPage()
		{
			Controls.Add(sync_attribute_PreserveSourceStyles);
		}

		public override void InitLocalizedStrings()
		{
			base.InitLocalizedStrings();
			Text = "Options";
			sync_attribute_PreserveSourceStyles.Text = "Preserve the sources' style names (else map them as the style maps say)";
		}
	}

	/// <summary>The stylesheet that the topics link (attribute Stylesheet) and the sources' styles to add to it (import-styles).</summary>
	public class ImportSelectStylesDialogPage : ImportStylesPage
	{
		private readonly ComboBox sync_attribute_Stylesheet = new ComboBox { Name = "sync_attribute_Stylesheet", Dock = DockStyle.Top };
		private readonly CheckedListBox mImportStyles = new CheckedListBox { Name = "sync_import-styles", Dock = DockStyle.Fill, CheckOnClick = true };

		public ImportSelectStylesDialogPage()
		{
			Controls.Add(mImportStyles);
			Controls.Add(sync_attribute_Stylesheet);
		}

		protected override void OnDialogInit(EventArgs e)
		{
			base.OnDialogInit(e);
			IImportDialog dialog = RootDialog as IImportDialog;
			if (dialog != null && !PreviewMode)
				sync_attribute_Stylesheet.Items.AddRange(dialog.CollectStylesheets().Select(u => u.ToString()).ToArray());
		}

		protected override void OnDialogVisible(EventArgs e)
		{
			base.OnDialogVisible(e);
			AddItems(mImportStyles, ScanStyles("paragraph"));
		}

		/// <summary>import-styles is the XML of ImportStyles: a Style element for each style checked.</summary>
		public override object GetControl1(Control c)
		{
			if (c != mImportStyles)
				return base.GetControl1(c);
			return ImportStyles.ToXml(new StringList(Value.GetStringValue(base.GetControl1(c)), '|'));
		}

		public override void SetControl1(Control c, object val)
		{
			if (c == mImportStyles)
				val = new ImportStyles(Value.GetStringValue(val, "")).Names.Save("|");
			base.SetControl1(c, val);
		}
	}

	/// <summary>The paragraph styles at which a new topic begins (attribute TopicStyles).</summary>
	public class ImportBreakOnStylesDialogPage : ImportStylesPage
	{
		private readonly CheckedListBox sync_attribute_TopicStyles = new CheckedListBox { Name = "sync_attribute_TopicStyles", Dock = DockStyle.Fill, CheckOnClick = true };

		public ImportBreakOnStylesDialogPage()
		{
			Controls.Add(sync_attribute_TopicStyles);
		}

		public override void InitLocalizedStrings()
		{
			base.InitLocalizedStrings();
			Text = "Topic Breakers";
		}

		protected override void OnDialogVisible(EventArgs e)
		{
			base.OnDialogVisible(e);
			AddItems(sync_attribute_TopicStyles, ScanStyles("paragraph"));
		}
	}
}
