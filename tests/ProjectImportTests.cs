/*
 * Tests importing from another project. Each test writes a source project whose topics carry
 * conditions, then points the editor at it with a condition expression. The tests check the saved
 * settings, which files the expression lets through, and that a deleted imported file stays
 * excluded until its entry is removed.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Linq;
using TELTATRO.AppKit;
using TELTATRO.CatapultMdiEditorApi;
using TELTATRO.CoreKit;
using Xunit;

namespace TELTATRO.CatapultImportFileEditorKit.Tests
{
	public class ProjectImportTests : System.IDisposable
	{
		private const string ImportFile = "Project/Project/Imports/Global.flimpfl", Expression = "include[Default.Web] exclude[Default.Print]";
		private readonly Fixture f = new Fixture();
		private readonly string flprj, a;

		public ProjectImportTests()
		{
			flprj = f.Write("Source/Source.flprj", "<CatapultProject />");
			f.Write("Source/Content/Topics/a.htm", "<html><body>a</body></html>");
			// a.htm has no conditions and web.htm has only Default.Web, so both pass. print.htm
			// also carries Default.Print through a namespaced attribute, and exclude wins over
			// include, so print.htm is left out.
			f.Write("Source/Content/Topics/web.htm", "<html conditions='Default.Web' />");
			f.Write("Source/Content/print.htm", "<html xmlns:MadCap='urn:m' MadCap:conditions='Default.Print, Default.Web' />");
			f.Write("Source/Content/Resources/p.png", "png");
			f.Write(ImportFile, "<CatapultImport />");
			a = Path.Combine(f.ProjectFolder, "Content/Topics/a.htm");
		}

		public void Dispose() { f.Dispose(); }

		private CatapultImportCatapultProjectFileEditor Open()
		{
			var editor = f.Open<CatapultImportCatapultProjectFileEditor>(ImportFile);
			Fixture.Find<TextBox>(editor, "sync_attribute_Files").Text = flprj;
			Fixture.Find<TextBox>(editor, "sync_prop_conditionTagExpression").Text = Expression;
			return editor;
		}

		private Task<bool> Import(Editor editor)
		{
			// Open leaves unsaved edits, so each import first asks to save and Yes is queued for
			// that prompt.
			f.Answers.Enqueue(DialogResult.Yes);
			return CommandRouter.TryInvoke(editor, editor, new ProjectReimportThisFileCommand(), null);
		}

		[Fact]
		public void SettingsGoThroughTheSourceProjectPageIntoTheSavedFile()
		{
			var editor = Open();
			Assert.Equal(new[] { "Source Project", "Imported Files", "Removed Links" },
				Fixture.Find<TabControl>(editor, "mTabs").TabPages.Cast<TabPage>().Select(t => t.Text));
			editor.Save();
			XElement root = XDocument.Load(Path.Combine(f.Root, ImportFile)).Root;
			Assert.Equal(Expression, root.Attribute("ConditionTagExpression").Value);
			Assert.Equal("../../../Source/Source.flprj", root.Element("Files").Element("Url").Value);
			var again = f.Open<CatapultImportCatapultProjectFileEditor>(ImportFile);
			Assert.Equal(flprj, Fixture.Find<TextBox>(again, "sync_attribute_Files").Text);
			Assert.Equal(Expression, Fixture.Find<TextBox>(again, "sync_prop_conditionTagExpression").Text);
		}

		[Fact]
		public async Task ImportCopiesTheContentFilesThatTheConditionsLetThrough()
		{
			var editor = Open();
			await Import(editor);
			Assert.All(new[] { "Resources/p.png", "Topics/a.htm", "Topics/web.htm" }, m => Assert.True(File.Exists(Path.Combine(f.ProjectFolder, "Content", m))));
			Assert.False(File.Exists(Path.Combine(f.ProjectFolder, "Content/print.htm")));
			// The three rows are the image and the two topics that passed.
			Assert.Equal(3, Fixture.Find<CustomDataGridView>(editor, "mTable").Rows.Count);
		}

		[Fact]
		public async Task DeletedFilesStayOutUntilTheirLinkIsRestored()
		{
			var editor = Open();
			await Import(editor);
			// Reimporting twice does not bring back the deleted file. Its Url is listed as
			// excluded instead.
			File.Delete(a);
			await Import(editor);
			await Import(editor);
			Assert.False(File.Exists(a));
			var grid = Fixture.Find<CustomDataGridView>(editor, "sync_attribute_ExcludedFiles");
			Assert.Equal(new object[] { new Url(a) }, grid.Rows.Cast<DataGridViewRow>().Select(r => r.Tag));

			editor.PropertiesDialog.SelectPage("ExcludedFiles");
			grid.ClearSelection();
			grid.Rows[0].Selected = true;
			var open = Fixture.Find<Button>(editor, "mOpen");
			// Open stays disabled while the file is missing. It is enabled once the file exists
			// again and the page refreshes.
			Assert.False(open.Enabled);
			f.Write(a, "mine");
			editor.PropertiesDialog.GetPage("ExcludedFiles").UpdateUI(null);
			open.PerformClick();
			Assert.Contains(System.Windows.Forms.Application.OpenForms.Cast<Form>(), w => w.Text == "a.htm");

			Fixture.Find<Button>(editor, "mRemove").PerformClick();
			Assert.Empty(grid.Rows);
			// The row disappears on Remove, returns on undo, and disappears again on redo.
			editor.OperationManager.Undo();
			Assert.Single(grid.Rows);
			editor.OperationManager.Redo();
			await Import(editor);
			// With the exclusion gone, the reimport overwrites "mine" with the source topic.
			Assert.Contains("<body>", File.ReadAllText(a));
		}
	}
}
