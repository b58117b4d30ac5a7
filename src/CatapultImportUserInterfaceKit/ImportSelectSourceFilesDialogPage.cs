/*
 * Lets the user build the list of sources for one kind of import. Add Files opens a file picker
 * filtered by the kind's patterns. Add Folder is shown only for HTML and adds a folder path ending
 * with '/'. Remove drops the selected entries. Both kinds of change end with RunOperation on the
 * list, and OnUpdateUI enables Remove only while something is selected.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;

namespace TELTATRO.CatapultImportUserInterfaceKit
{
	/// <summary>The page on which the user lists the files (and, for HTML, the folders) to import: attribute SourceFiles.</summary>
	public class ImportSelectSourceFilesDialogPage : Dialog
	{
		/// <summary>
		/// The keys are the kinds given to the constructor. A kind not among them makes
		/// Patterns[mKind] throw KeyNotFoundException when Add Files is clicked.
		/// </summary>
		private static readonly Dictionary<string, string> Patterns = new Dictionary<string, string>
		{
			{ "HTML", "*.htm;*.html;*.xhtml" }, { "DITA", "*.dita;*.ditamap;*.xml" }, { "MS Excel", "*.xlsx" },
			{ "FrameMaker", "*.mif" }, { "MS Word", "*.docx" }
		};

		private readonly string mKind;
		private readonly ListBox sync_attribute_SourceFiles = new ListBox { Name = "sync_attribute_SourceFiles", Dock = DockStyle.Fill, SelectionMode = SelectionMode.MultiExtended };
		private readonly Button mAddFiles = new Button { Name = "mAddFiles", AutoSize = true };
		private readonly Button mAddFolder = new Button { Name = "mAddFolder", AutoSize = true };
		private readonly Button mRemove = new Button { Name = "mRemove", AutoSize = true };

		public ImportSelectSourceFilesDialogPage() : this("MS Word") { }

		public ImportSelectSourceFilesDialogPage(string kind)
		{
			mKind = kind;
			FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true };
			buttons.Controls.AddRange(new Control[] { mAddFiles, mAddFolder, mRemove });
			mAddFolder.Visible = kind == "HTML";
			Controls.Add(sync_attribute_SourceFiles);
			Controls.Add(buttons);
		}

		public override void InitLocalizedStrings()
		{
			base.InitLocalizedStrings();
			Text = string.Format("Source Files ({0})", mKind);
			mAddFiles.Text = "Add Files...";
			mAddFolder.Text = "Add Folder...";
			mRemove.Text = "Remove";
		}

		/// <summary>Adds files or folders (a folder path ends with '/') to the list, as one change.</summary>
		public void AddSources(IEnumerable<string> paths)
		{
			// Paths already listed are skipped by exact string comparison, so adding the same file
			// twice leaves one entry.
			foreach (string path in paths.Where(p => !sync_attribute_SourceFiles.Items.Contains(p)))
				sync_attribute_SourceFiles.Items.Add(path);
			RunOperation(sync_attribute_SourceFiles);
		}

		protected override bool OnControlClicked(Control c)
		{
			if (c == mAddFiles)
			{
				// For kind "HTML" the filter reads "HTML files|*.htm;*.html;*.xhtml|All
				// files|*.*".
				using (OpenFileDialog dlg = new OpenFileDialog { Multiselect = true, Filter = string.Format("{0} files|{1}|All files|*.*", mKind, Patterns[mKind]) })
					if (dlg.ShowDialog(this) == DialogResult.OK)
						AddSources(dlg.FileNames.Select(f => new Url(f).ToString()));
				return true;
			}
			if (c == mAddFolder)
			{
				using (FolderBrowserDialog dlg = new FolderBrowserDialog())
					if (dlg.ShowDialog(this) == DialogResult.OK)
						AddSources(new[] { new Url(dlg.SelectedPath).ToString().TrimEnd('/') + "/" });
				return true;
			}
			if (c == mRemove)
			{
				// The selection is copied to a list first, because removing items changes
				// SelectedItems while it is being enumerated.
				foreach (object item in sync_attribute_SourceFiles.SelectedItems.Cast<object>().ToList())
					sync_attribute_SourceFiles.Items.Remove(item);
				RunOperation(sync_attribute_SourceFiles);
				return true;
			}
			return base.OnControlClicked(c);
		}

		protected override void OnUpdateUI(Control c)
		{
			mRemove.Enabled = sync_attribute_SourceFiles.SelectedItems.Count > 0;
			base.OnUpdateUI(c);
		}
	}
}
