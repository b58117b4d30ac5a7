/*
 * Runs the HTML import editor end to end on files written under a temporary root. Each test opens
 * the editor on an empty import file, adds a.html and the Folder directory as sources, and sets
 * dialog controls found by name. The tests check that settings survive saving and reopening, that
 * reimport makes topics and copies images, and that outside renames pass through the undo history.
 * Dialog results are put on f.Answers before each import that prompts.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using TELTATRO.AppKit;
using TELTATRO.CatapultImportUserInterfaceKit;
using TELTATRO.CatapultMdiEditorApi;
using TELTATRO.CatapultProjectKit;
using TELTATRO.CoreKit;
using Xunit;

namespace TELTATRO.CatapultImportFileEditorKit.Tests
{
	public class HtmlImportTests : System.IDisposable
	{
		/// <summary>
		/// The file sits three folders below the root, so saved paths into Sources begin with
		/// ../../../ and paths into the project's Content begin with ../../.
		/// </summary>
		private const string ImportFile = "Project/Project/Imports/Html.flimphtml";
		private readonly Fixture f = new Fixture();
		private readonly string a, folder, css;

		public HtmlImportTests()
		{
			// The title holds an escaped ampersand, and the image points into img/. The link's
			// &#46; is a character reference for a dot, so its target is Folder/c.htm#top.
			a = f.Write("Sources/a.html", "<html><head><title>A &amp; B</title></head><body><p>x<img src='img/p.png'><a href='Folder/c&#46;htm#top'>c</a><br></p></body></html>");
			f.Write("Sources/img/p.png", "png");
			// c.htm's image is also named p.png but has other content, so importing both must give
			// the second copy a new name.
			f.Write("Sources/Folder/c.htm", "<p>c<img src='p.png'>");
			f.Write("Sources/Folder/p.png", "other");
			// This path is added as a folder source, which is how c.htm gets imported without
			// being listed.
			folder = Path.Combine(f.Root, "Sources/Folder/");
			css = Path.Combine(f.ProjectFolder, "Content/Resources/Stylesheets/Styles.css");
			f.Write(ImportFile, "<CatapultImport />");
		}

		public void Dispose() { f.Dispose(); }

		private CatapultImportHtmlFileEditor Open() { return f.Open<CatapultImportHtmlFileEditor>(ImportFile); }

		/// <summary>
		/// Topics go to Content/Imported/, resources are copied, and the given stylesheet is
		/// linked.
		/// </summary>
		private static void SetOptions(Control editor, string stylesheet)
		{
			Fixture.Find<TextBox>(editor, "sync_attribute_TopicsFolder").Text = "Content/Imported/";
			Fixture.Find<CheckBox>(editor, "sync_attribute_ImportResources").Checked = true;
			Fixture.Find<ComboBox>(editor, "sync_attribute_Stylesheet").Text = stylesheet;
		}

		private static Task<bool> Import(Editor editor)
		{
			return CommandRouter.TryInvoke(editor, editor, new ProjectReimportThisFileCommand(), null);
		}

		[Fact]
		public void SettingsGoThroughThePagesIntoTheSavedFile()
		{
			var editor = Open();
			Assert.Equal(new[] { "Source Files (HTML)", "Options", "Imported Files" },
				Fixture.Find<TabControl>(editor, "mTabs").TabPages.Cast<TabPage>().Select(t => t.Text));
			Assert.Contains(css, Fixture.Find<ComboBox>(editor, "sync_attribute_Stylesheet").Items.Cast<string>());

			((ImportSelectSourceFilesDialogPage)editor.PropertiesDialog.GetPage("SourceFiles")).AddSources(new[] { a, folder });
			SetOptions(editor, css);
			Assert.Equal(new[] { new Url(a) }, editor.ImportFile.Files.Take(1));
			Assert.Equal(new[] { new Url(folder) }, ((CatapultImportHtmlFile)editor.ImportFile).Folders);
			editor.Save();

			XmlDocument saved = new XmlDocument();
			saved.Load(Path.Combine(f.Root, ImportFile));
			// From Project/Project/Imports, three levels up reach the root, giving
			// ../../../Sources/a.html.
			Assert.Equal("../../../Sources/a.html", saved.SelectSingleNode("//Files/Url").InnerText);
			Assert.Equal("../../Content/Resources/Stylesheets/Styles.css", saved.DocumentElement.GetAttribute("Stylesheet"));

			var again = Open();
			Assert.Equal(new object[] { a, folder }, Fixture.Find<ListBox>(again, "sync_attribute_SourceFiles").Items.Cast<object>());
			Assert.Equal("Content/Imported/", Fixture.Find<TextBox>(again, "sync_attribute_TopicsFolder").Text);
			Assert.True(Fixture.Find<CheckBox>(again, "sync_attribute_ImportResources").Checked);
			Assert.Equal(css, Fixture.Find<ComboBox>(again, "sync_attribute_Stylesheet").Text);
		}

		[Fact]
		public async Task ImportMakesTopicsListsThemAndDeletesWhatIsNoLongerMade()
		{
			var editor = Open();
			var command = editor.ToolStrip.Items["ProjectReimportThisFileCommand"];
			editor.UpdateCommands();
			Assert.Equal(new[] { "Import", "Import file(s)" }, new[] { command.Text, command.ToolTipText });

			await Import(editor);
			// With no sources, this is the only message.
			Assert.Equal(new[] { "There are no files to import." }, f.Messages);

			((ImportSelectSourceFilesDialogPage)editor.PropertiesDialog.GetPage("SourceFiles")).AddSources(new[] { a, folder });
			SetOptions(editor, css);
			// Cancel at the save prompt stops the import before the topics folder is created.
			f.Answers.Enqueue(DialogResult.Cancel);
			await Import(editor);
			Assert.StartsWith("Save changes to", f.Messages.Last());
			Assert.False(Directory.Exists(Path.Combine(f.ProjectFolder, "Content/Imported")));

			f.Answers.Enqueue(DialogResult.Yes);
			await Import(editor);
			// Yes saves first, then imports.
			Assert.False(editor.HasChangesToSave());
			string topic = Path.Combine(f.ProjectFolder, "Content/Imported/a.htm");
			var html = new XmlDocument();
			html.Load(topic);
			Assert.Equal("A & B", html.SelectSingleNode("/html/head/title").InnerText);
			// Links are rewritten relative to the topic in Content/Imported, so the stylesheet and
			// the copied image are reached through ../Resources.
			Assert.Equal("../Resources/Stylesheets/Styles.css", html.SelectSingleNode("//link/@href").Value);
			Assert.Equal("../Resources/p.png", html.SelectSingleNode("//img/@src").Value);
			// Both topics land in one folder, so Folder/c.htm#top becomes c.htm#top with its
			// fragment kept.
			Assert.Equal("c.htm#top", html.SelectSingleNode("//a/@href").Value);
			// img/p.png keeps the name p.png and Folder/p.png becomes p2.png, as their contents
			// png and other show.
			Assert.Equal("png other", f.Read("Project/Content/Resources/p.png") + " " + f.Read("Project/Content/Resources/p2.png"));
			Assert.True(File.Exists(Path.Combine(f.ProjectFolder, "Content/Imported/c.htm")));

			var table = Fixture.Find<CustomDataGridView>(editor, "mTable");
			Assert.Equal(new[] { "a.htm", "c.htm", "p.png", "p2.png" }, table.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[0].Value).OrderBy(s => s));
			editor.UpdateCommands();
			// Once generated files exist, the command reads Reimport.
			Assert.Equal(new[] { "Reimport", "Reimport file(s)" }, new[] { command.Text, command.ToolTipText });

			DataGridViewRow row = table.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells[0].Value == "a.htm");
			editor.PropertiesDialog.SelectPage("GeneratedFiles");
			table.ClearSelection();
			row.Selected = true;
			Fixture.Find<Button>(editor, "mEdit").PerformClick();
			// Edit opens a window titled a.htm that shows the raw markup, with the ampersand
			// escaped again.
			Assert.Contains(System.Windows.Forms.Application.OpenForms.Cast<Form>(), w => w.Text == "a.htm" && w.Controls[0].Text.Contains("<title>A &amp; B</title>"));

			// Only the folder stays as a source, and answering No at the save prompt still lets
			// the import run.
			editor.PropertiesDialog.PropertyBag["attribute_SourceFiles"] = folder;
			f.Answers.Enqueue(DialogResult.No);
			await Import(editor);
			Assert.False(File.Exists(topic));
			// a.htm is no longer made, so it is deleted. With no clash, c.htm's image now keeps
			// the name p.png.
			Assert.Equal(new[] { "c.htm", "p.png" }, editor.ImportFile.GeneratedFiles.Select(g => g.Url.GetFileNameAndExtension()));

			// Clicking the button does not await the import, so the test polls for up to nine
			// seconds for an error naming 0x01.
			editor.PropertiesDialog.PropertyBag["attribute_SourceFiles"] = f.Write("Sources/x.html", "\u0001");
			command.PerformClick();
			Assert.True(System.Threading.SpinWait.SpinUntil(() => f.Messages.Last().Contains("0x01"), 9000), f.Messages.Last());
		}

		[Fact]
		public void RenamedSourcesAndStylesheetAreRelinkedInFileHistoryAndDialog()
		{
			var editor = Open();
			var list = Fixture.Find<ListBox>(editor, "sync_attribute_SourceFiles");
			((ImportSelectSourceFilesDialogPage)editor.PropertiesDialog.GetPage("SourceFiles")).AddSources(new[] { a });
			Fixture.Find<ComboBox>(editor, "sync_attribute_Stylesheet").Text = css;
			string renamed = Path.Combine(f.Root, "Sources/renamed.html");
			string newCss = Path.Combine(f.ProjectFolder, "Content/Resources/Stylesheets/New.css");

			// RenamedEventArgs takes the folder, the new name and then the old name, so this
			// reports Styles.css renamed to New.css.
			editor.OnFileRenamedOutside(new RenamedEventArgs(WatcherChangeTypes.Renamed, Path.GetDirectoryName(css), "New.css", "Styles.css"));
			Assert.Equal(new Url(newCss), editor.ImportFile.Stylesheet);
			Assert.Equal(newCss, Fixture.Find<ComboBox>(editor, "sync_attribute_Stylesheet").Text);
			editor.OnMainThreadFileSetEvent(new FileSetEventArgs(FileSetAction.Rename, new UrlList(a), new UrlList(renamed)));
			Assert.Equal(new[] { new Url(renamed) }, editor.ImportFile.Files);
			Assert.Equal(renamed, list.Items[0]);

			// Two undos empty the source list, and two redos bring back the renamed source and
			// New.css.
			editor.OperationManager.Undo();
			editor.OperationManager.Undo();
			Assert.Empty(list.Items);
			editor.OperationManager.Redo();
			editor.OperationManager.Redo();
			Assert.Equal(renamed, list.Items[0]);
			Assert.Equal(new Url(newCss), editor.ImportFile.Stylesheet);
			// Renaming the parent folder Sources/ to Moved/ rewrites the source's folder prefix.
			editor.OnFileRenamedOutside(new RenamedEventArgs(WatcherChangeTypes.Renamed, f.Root, "Moved/", "Sources/"));
			Assert.Equal(Path.Combine(f.Root, "Moved/renamed.html"), list.Items[0]);
			editor.Reopen(editor.CurrentUrl);
			Assert.False(editor.HasChangesToSave());
		}
	}
}
