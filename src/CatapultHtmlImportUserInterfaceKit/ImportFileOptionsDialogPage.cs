/*
 * Builds the Options page of an HTML import as a two-column table of labels and inputs: the topics
 * folder, whether to import resources, the resources folder and the stylesheet.
 * InitLocalizedStrings sets the visible texts. OnDialogInit fills the stylesheet choices from
 * Project. OnUpdateUI ties the resources folder box to the check box.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CatapultProjectKit;

namespace TELTATRO.CatapultHtmlImportUserInterfaceKit
{
	/// <summary>The Options page of an HTML import: topics folder, resources and their folder, and the stylesheet.</summary>
	public class ImportFileOptionsDialogPage : Dialog
	{
		private readonly TextBox sync_attribute_TopicsFolder = new TextBox { Name = "sync_attribute_TopicsFolder", Dock = DockStyle.Fill };
		private readonly CheckBox sync_attribute_ImportResources = new CheckBox { Name = "sync_attribute_ImportResources", AutoSize = true };
		private readonly TextBox sync_attribute_ResourcesFolder = new TextBox { Name = "sync_attribute_ResourcesFolder", Dock = DockStyle.Fill };
		private readonly ComboBox sync_attribute_Stylesheet = new ComboBox { Name = "sync_attribute_Stylesheet", Dock = DockStyle.Fill };
		private readonly Label mTopicsLabel = new Label { AutoSize = true }, mResourcesLabel = new Label { AutoSize = true }, mStylesheetLabel = new Label { AutoSize = true };

		public CatapultProject Project { get; set; }
		public CatapultImportHtmlFile ImportFile { get; set; }

		public ImportFileOptionsDialogPage()
		{
			TableLayoutPanel table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2 };
			table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
			// The table fills row by row with two cells a row. The empty Label fills the cell to
			// the right of the check box, so the resources label and box begin the next row.
			table.Controls.AddRange(new Control[] { mTopicsLabel, sync_attribute_TopicsFolder, sync_attribute_ImportResources, new Label(),
				mResourcesLabel, sync_attribute_ResourcesFolder, mStylesheetLabel, sync_attribute_Stylesheet });
			Controls.Add(table);
		}

		public override void InitLocalizedStrings()
		{
			base.InitLocalizedStrings();
			Text = "Options";
			mTopicsLabel.Text = "Topics folder (in the project):";
			sync_attribute_ImportResources.Text = "Import resources (images and other linked files)";
			mResourcesLabel.Text = "Resources folder (in the project):";
			mStylesheetLabel.Text = "Stylesheet:";
		}

		protected override void OnDialogInit(EventArgs e)
		{
			base.OnDialogInit(e);
			// Without a Project the stylesheet list stays empty. Each stylesheet Url is offered as
			// its string form.
			if (Project != null)
				sync_attribute_Stylesheet.Items.AddRange(Project.CollectStylesheets().Select(u => u.ToString()).ToArray());
		}

		protected override void OnUpdateUI(Control c)
		{
			// The resources folder can be edited only while resources are to be imported.
			sync_attribute_ResourcesFolder.Enabled = sync_attribute_ImportResources.Checked;
			base.OnUpdateUI(c);
		}
	}
}
