/*
 * Tests the FrameMaker import editor with a FrameMaker folder FM that the TELTATRO_SETTINGS file
 * names to FramePlugin, and with MIF sources in Src. The sources are a.mif with tables and a text
 * flow, ch/ch1.mif with a font change and a cross-reference, and the book b.mif naming ch1.
 * Opening checks the install and the plugin, the pages scan styles and save maps, and an import
 * splits topics at Head_1 and maps styles to HTML.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CatapultImportUserInterfaceKit;
using TELTATRO.CatapultMdiEditorApi;
using Xunit;

namespace TELTATRO.CatapultImportFileEditorKit.Tests
{
	public class FrameImportTests : IDisposable
	{
		private const string ImportFile = "Project/Project/Imports/Frame.flimpfm";
		private readonly Fixture f = new Fixture();
		private readonly string book, doc, plugin, css;

		public FrameImportTests()
		{
			f.Write(ImportFile, "<CatapultImport />");
			// FramePlugin reads Version from the FrameMaker.ini in this folder; the file is copied
			// from stubs/FrameMaker, four folders above the test binaries.
			File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/FrameMaker/FrameMaker.ini"), f.Write("FM/FrameMaker.ini", ""), true);
			plugin = f.Write("FM/Plugins/CatapultPlugin.txt", "");
			// Sets FrameMaker/InstallFolder, the key FramePlugin reads, to FM; Dispose clears the
			// variable so later tests don't inherit it.
			Environment.SetEnvironmentVariable("TELTATRO_SETTINGS", f.Write("settings.ini", "FrameMaker/InstallFolder=" + f.Root + "/FM"));
			doc = f.Write("Src/a.mif", "<MIFFile 2015> # a\n<Tbls <Tbl <TblID 1> <TblBody <Row <Cell>>>> <Tbl <TblID 2> <TblH <Row <Cell <CellContent <Para <PgfTag `Body'> <ParaLine <String `N'>>>>>>> "
				+ "<TblBody <Row <Cell <CellContent <Para <PgfTag `Head_1'> <ParaLine <String `x'>>>>> <Cell>>>>>\n<TextFlow <Para <PgfTag `Body'> <ParaLine <String `Lead'> <Char Tab> <Char EmDash> <ATbl 2>>> <Para <PgfTag `Head_1'> <ParaLine <String `One'>>>>");
			f.Write("Src/ch/ch1.mif", "<TextFlow <Para <PgfTag `Head_1'> <ParaLine <String `Two'>>> <Para <PgfTag `Body'> <ParaLine <String `See '> "
				+ "<Font <FTag `Emphasis'>> <String `this'> <Font <FTag `'>> <XRef <XRefName `Page'> > <String `p. 1'> <XRefEnd > <String ` \\q\\>'>>>>");
			// The component is written with <c\> separators and an .fm name, yet it must lead to
			// Src/ch/ch1.mif for Two.htm to appear.
			book = f.Write("Src/b.mif", "<Book 7.00>\n<BookComponent <FileName `<c\\>ch<c\\>ch1.fm'>>");
			css = f.ProjectFolder + "Content/Resources/Stylesheets/Styles.css";
		}

		public void Dispose()
		{
			Environment.SetEnvironmentVariable("TELTATRO_SETTINGS", null);
			f.Dispose();
		}

		private CatapultImportFrameFileEditor Open() { return f.Open<CatapultImportFrameFileEditor>(ImportFile); }

		private string Read(string path) { return Regex.Replace(f.Read(path), @">\s+<", "><"); }

		private string Topic(string name) { return Read("Project/Content/" + name + ".htm"); }

		[Fact]
		public void OpeningChecksFrameMakerAndItsPlugin()
		{
			Open();
			Assert.Empty(f.Messages);
			File.Delete(plugin);
			f.Answers.Enqueue(DialogResult.No);
			Open();
			Assert.False(File.Exists(plugin));
			f.Answers.Enqueue(DialogResult.Yes);
			Open();
			Assert.True(File.Exists(plugin));
			// The two messages are the install prompts that were answered No and Yes.
			Assert.Equal(2, f.Messages.Count);

			Directory.Delete(Path.GetDirectoryName(plugin), true);
			// A file named Plugins blocks creating the folder, so the install fails with a
			// message.
			f.Write("FM/Plugins", "x");
			f.Answers.Enqueue(DialogResult.Yes);
			Open();
			Assert.StartsWith("Failed to install the FrameMaker plugin", f.Messages.Last());
			Directory.Delete(f.Root + "/FM", true);
			// With FM gone, opening reports that FrameMaker is required.
			Open();
			Assert.Equal("Adobe FrameMaker is required to import a FrameMaker document.", f.Messages.Last());
		}

		[Fact]
		public void PagesShowTheScannedStylesAndSaveTheSettings()
		{
			var d = Open().PropertiesDialog;
			((ImportSelectSourceFilesDialogPage)d.GetPage("SourceFiles")).AddSources(new[] { doc, book });
			d.SelectPage("TopicBreakers");
			var breakers = Fixture.Find<CheckedListBox>(d, "sync_attribute_TopicStyles");
			Assert.Equal(new object[] { "Body", "Head_1" }, breakers.Items.Cast<object>());
			breakers.SetItemChecked(1, true);
			d.SelectPage("XRefStyleMap");
			var grid = Fixture.Find<DataGridView>(d.GetPage("XRefStyleMap"), "mGrid");
			// Column 1 of row 0 is the target for the one cross-reference format, Page.
			grid[1, 0].Value = "a.xref";
			((Editor)d.Caller).Save();
			Assert.Contains("<TopicStyles><Style>Head_1</Style>", Read(ImportFile));
			Assert.Contains("<XRefStylesMap><Map Style=\"Page\" To=\"a.xref\" /></XRefStylesMap>", Read(ImportFile));
			Assert.Equal("a.xref", Open().PropertiesDialog.PropertyBag["xref-map_Page"]);
		}

		[Fact]
		public async Task ImportBreaksTopicsAndMapsTheFormats()
		{
			var editor = Open();
			var bag = editor.PropertiesDialog.PropertyBag;
			bag["attribute_SourceFiles"] = doc + "|" + book;
			bag["attribute_TopicStyles"] = "Head_1";
			// Bag keys join the map kind and the style with an underscore; PropertyPath.Parse
			// splits only at the first one, so Head_1 stays whole.
			bag["paragraph-map_Head_1"] = "h1";
			bag["character-map_Emphasis"] = ".em";
			bag["xref-map_Page"] = "a.xref";
			bag["attribute_Stylesheet"] = css;
			bag["import-styles"] = "<ImportStyles><Style Name='Body' /></ImportStyles>";
			await CommandRouter.TryInvoke(editor, editor, new ProjectReimportThisFileCommand(), null);
			Assert.Equal(new[] { "a.htm", "One.htm", "Two.htm" }, Fixture.Find<DataGridView>(editor, "mTable").Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value).OrderBy(s => s));
			// The Body paragraph keeps its tab and em dash and is followed by table 2, the one
			// ATbl anchors, while the unanchored table 1 is absent; the Head_1 cell becomes h1 and
			// the empty cell an empty td.
			Assert.Contains("href=\"Resources/Stylesheets/Styles.css\" rel=\"stylesheet\" type=\"text/css\" /></head><body><p>Lead\t—</p><table><tr><td><p>N</p></td></tr><tr><td><h1>x</h1></td><td /></tr></table></body>", Topic("a"));
			// The empty FTag ends the Emphasis span, the xref text becomes an a element, and \q
			// and \> come out as ' and &gt;.
			Assert.Contains("<body><h1>Two</h1><p>See <span class=\"em\">this</span><a class=\"xref\">p. 1</a> '&gt;</p></body>", Topic("Two"));
			// Body, listed in import-styles, is added to the stylesheet as an empty rule.
			Assert.Contains(".Body { }", File.ReadAllText(css));

			bag["attribute_PreserveSourceStyles"] = true;
			await CommandRouter.TryInvoke(editor, editor, new ProjectReimportThisFileCommand(), null);
			// With source styles preserved, the source names become classes and Head_1 becomes a
			// plain p instead of h1.
			Assert.Contains("<p class=\"Head_1\">Two</p><p class=\"Body\">See <span class=\"Emphasis\">this</span><a class=\"Page\">", Topic("Two"));
		}
	}
}
