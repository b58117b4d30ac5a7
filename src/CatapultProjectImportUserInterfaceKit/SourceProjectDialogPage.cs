/*
 * Builds the page's layout in the constructor and sets its texts in InitLocalizedStrings. A click
 * on the Browse button picks a .flprj file and writes its Url into the project text box, and every
 * other click goes to the base Dialog.
 */
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;

namespace TELTATRO.CatapultProjectImportUserInterfaceKit
{
	/// <summary>The Source Project page: the other project's .flprj (attribute Files) and the condition tag expression (prop conditionTagExpression).</summary>
	public class SourceProjectDialogPage : Dialog
	{
		private readonly TextBox sync_attribute_Files = new TextBox { Name = "sync_attribute_Files", Dock = DockStyle.Fill };
		private readonly Button mBrowse = new Button { Name = "mBrowse", AutoSize = true };
		private readonly TextBox sync_prop_conditionTagExpression = new TextBox { Name = "sync_prop_conditionTagExpression", Dock = DockStyle.Fill };
		private readonly Label mProjectLabel = new Label { AutoSize = true }, mConditionsLabel = new Label { AutoSize = true };

		public SourceProjectDialogPage()
		{
			// Controls fill the three columns row by row, in AddRange order. The project label,
			// path box and Browse button make the first row, and the conditions label and
			// expression box make the second.
			TableLayoutPanel table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 3 };
			table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			// The middle column takes all the remaining width, so the text boxes stretch. The
			// third column gets no style here.
			table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
			table.Controls.AddRange(new Control[] { mProjectLabel, sync_attribute_Files, mBrowse, mConditionsLabel, sync_prop_conditionTagExpression });
			// Spanning two columns lets the expression box run under the Browse button to the
			// table's right edge.
			table.SetColumnSpan(sync_prop_conditionTagExpression, 2);
			Controls.Add(table);
		}

		public override void InitLocalizedStrings()
		{
			base.InitLocalizedStrings();
			Text = "Source Project";
			mProjectLabel.Text = "Project file (.flprj):";
			mBrowse.Text = "Browse...";
			mConditionsLabel.Text = "Condition tags (include[A or B] exclude[C]):";
		}

		protected override bool OnControlClicked(Control c)
		{
			// The base handler is never called for Browse clicks.
			if (c != mBrowse)
				return base.OnControlClicked(c);
			using (OpenFileDialog dlg = new OpenFileDialog { Filter = "Catapult projects|*.flprj" })
				if (dlg.ShowDialog(this) == DialogResult.OK)
					sync_attribute_Files.Text = new Url(dlg.FileName).ToString();
			// Returns true even when the file dialog is cancelled, and a cancel leaves the path
			// text as it was.
			return true;
		}
	}
}
