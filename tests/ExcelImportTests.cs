/*
 * Checks the Excel import editor on B.flimpexcel against a workbook built by hand as a zip of
 * SpreadsheetML parts. Settings are set through the editor's pages and property bag, then saved,
 * reopened and imported. Each sheet becomes Content/Book/{sheet}.htm, and the Filters page lists
 * sheets as Book/{sheet}.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using TELTATRO.AppKit;
using TELTATRO.CatapultMdiEditorApi;
using Xunit;

namespace TELTATRO.CatapultImportFileEditorKit.Tests
{
	public class ExcelImportTests : System.IDisposable
	{
		private const string ImportFile = "Project/B.flimpexcel", M = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
		private readonly Fixture f = new Fixture();
		private readonly string book, css;

		/// <summary>Book.xlsx, sheets One and Two: A1 a shared string in style "Good Cell", C1 inline, B2 a number, then a boolean and dates.</summary>
		public ExcelImportTests()
		{
			f.Write(ImportFile, "<CatapultImport />");
			css = f.ProjectFolder + "Content/Resources/Stylesheets/Styles.css";
			// f.Write gives the full path, and File.Create then replaces the empty content with
			// the zip.
			book = f.Write("Sources/Book.xlsx", "");
			using (var zip = new ZipArchive(File.Create(book), ZipArchiveMode.Create))
			{
				void Add(string part, string xml) { using (var w = new StreamWriter(zip.CreateEntry("xl/" + part).Open())) w.Write(xml); }
				Add("workbook.xml", $"<workbook xmlns='{M}' xmlns:r='http://schemas.openxmlformats.org/officeDocument/2006/relationships'><sheet name='One' r:id='a'/><sheet name='Two' r:id='b'/></workbook>");
				// Both sheets point at s.xml, once relative to xl and once from the package root,
				// so sheet Two has the same cells as One.
				Add("_rels/workbook.xml.rels", "<Relationships><Relationship Id='a' Target='s.xml'/><Relationship Id='b' Target='/xl/s.xml'/></Relationships>");
				Add("sharedStrings.xml", $"<sst xmlns='{M}'><si><t>x</t></si><si><t>A &amp; B</t></si></sst>");
				Add("styles.xml", $"<styleSheet xmlns='{M}'><numFmts><numFmt numFmtId='164' formatCode='[Red]0'/><numFmt numFmtId='165' formatCode='d/m/yy h:mm'/></numFmts><cellXfs><xf/><xf xfId='1'/><xf numFmtId='14'/><xf numFmtId='164'/><xf numFmtId='165'/></cellXfs><cellStyle name='Good Cell' xfId='1'/></styleSheet>");
				// A1 is shared string 1, "A & B", in xf 1, whose xfId 1 is the cellStyle Good
				// Cell. Row 2 starts at B2, and its cells without r follow on in order, using xfs
				// 2 to 4 for built-in format 14 and custom formats 164 and 165.
				Add("s.xml", $"<worksheet xmlns='{M}'><row><c r='A1' t='s' s='1'><v>1</v></c><c r='C1' t='inlineStr'><is><t>in</t></is></c></row><row><c r='B2'><v>2.5</v></c><c t='b'><v>1</v></c><c s='2'><v>45292</v></c><c s='3'><v>7</v></c><c s='4'><v>45292.5</v></c></row></worksheet>");
			}
		}

		public void Dispose() => f.Dispose();

		private CatapultImportExcelFileEditor Open() => f.Open<CatapultImportExcelFileEditor>(ImportFile);

		private static T Find<T>(PropertiesEditor e, string key) where T : Control
		{
			// Every lookup selects Filters first, whichever control is asked for.
			e.PropertiesDialog.SelectPage("Filters");
			return Fixture.Find<T>(e, "sync_attribute_" + key);
		}

		private static Task Import(Editor e) => CommandRouter.TryInvoke(e, e, new ProjectReimportThisFileCommand(), null);

		[Fact]
		public async Task SettingsGoThroughThePagesIntoTheFileAndTheImport()
		{
			var e = Open();
			Assert.Equal(new[] { "Source Files (MS Excel)", "Options", "Styles", "Filters", "Imported Files" },
				Fixture.Find<TabControl>(e, "mTabs").TabPages.Cast<TabPage>().Select(t => t.Text));
			e.PropertiesDialog.PropertyBag["attribute_SourceFiles"] = book;
			Find<CheckBox>(e, "PreserveSourceStyles").Checked = true;
			Find<ComboBox>(e, "Stylesheet").Text = css;
			e.Save();
			// The absolute source path is saved relative to the import file's folder.
			Assert.Contains("<Url>../Sources/Book.xlsx</Url>", f.Read(ImportFile));

			var again = Open();
			Assert.True(Find<CheckBox>(again, "PreserveSourceStyles").Checked);
			Assert.Equal(css, Find<ComboBox>(again, "Stylesheet").Text);
			await Import(again);
			// With PreserveSourceStyles on, the cell style's name becomes the class, with its
			// space turned into an underscore.
			Assert.Contains("<td class=\"Good_Cell\">A &amp; B</td>", f.Read("Project/Content/Book/One.htm"));
		}

		[Fact]
		public async Task FiltersListTheSheetsScannedAndOnlyTheCheckedAreImported()
		{
			f.Write(ImportFile, $"<CatapultImport ExcludedSheets='Book/One'><Files><Url>{book}</Url></Files></CatapultImport>");
			var e = Open();
			var list = Find<CheckedListBox>(e, "ExcludedSheets");
			// The items are both sheets and only Two is checked, so a checked sheet is one that is
			// not in ExcludedSheets.
			Assert.Equal(new[] { "Book/One", "Book/Two", "Book/Two" }, list.Items.Cast<string>().Concat(list.CheckedItems.Cast<string>()));
			list.SetItemChecked(0, true);
			list.SetItemChecked(1, false);
			e.Save();
			await Import(e);
			Assert.Equal(new[] { "One.htm" }, Directory.GetFiles(f.ProjectFolder + "Content/Book").Select(Path.GetFileName));
			e.PropertiesDialog.SelectPage("Options");
			// Going to Options here and back to Filters inside Find lets the list be read again
			// after the sources are cleared.
			e.PropertiesDialog.PropertyBag["attribute_SourceFiles"] = "";
			Assert.Empty(Find<CheckedListBox>(e, "ExcludedSheets").Items);
		}

		[Fact]
		public async Task ImportMakesATopicOfEachSheetAndLeavesOutNonWorkbooks()
		{
			// Bad.xlsx holds only a dash and is not a zip, yet Book's sheets are still imported.
			f.Write(ImportFile, $"<CatapultImport Stylesheet='{css}'><Files><Url>{book}</Url><Url>{f.Write("Bad.xlsx", "-")}</Url></Files></CatapultImport>");
			var e = Open();
			await Import(e);
			var html = new XmlDocument();
			html.Load(f.ProjectFolder + "Content/Book/One.htm");
			Assert.Equal("../Resources/Stylesheets/Styles.css", html.SelectSingleNode("//link/@href").Value);
			// The skipped B1 and A2 give empty cells. The boolean shows as TRUE, serial 45292
			// under format 14 as a date, 7 under [Red]0 as plain 7, and 45292.5 under format 165
			// as that same date at noon.
			Assert.Equal(new[] { "A & B", "", "in", "", "2.5", "TRUE", "2024-01-01", "7", "2024-01-01 12:00:00" }, html.SelectNodes("//td").Cast<XmlNode>().Select(n => n.InnerText));
			Assert.Null(html.SelectSingleNode("//@class"));
			// Two rows, one for each sheet's topic.
			Assert.Equal(2, Fixture.Find<DataGridView>(e, "mTable").Rows.Count);
		}
	}
}
