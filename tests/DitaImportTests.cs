/*
 * Opens D.flimpdita in the DITA import editor, checks that its settings survive a save and reopen,
 * and checks that an import turns topics and a map into HTML topics. The sources are a concept
 * a.dita, a task t/b.dita with an image beside it, and a reference c.dita that declares a DTD
 * which is never written. The map m.ditamap also names a missing topic and lists c.dita a second
 * time.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Linq;
using TELTATRO.AppKit;
using TELTATRO.CatapultImportUserInterfaceKit;
using TELTATRO.CatapultMdiEditorApi;
using Xunit;

namespace TELTATRO.CatapultImportFileEditorKit.Tests
{
	public class DitaImportTests : System.IDisposable
	{
		private const string ImportFile = "Project/Project/Imports/D.flimpdita";
		private readonly Fixture f = new Fixture();
		private readonly string a, map, css;

		public DitaImportTests()
		{
			a = f.Write("S/a.dita", "<concept><title>A</title><conbody><p>x</p><note>n<xref href='t/b.dita#s'>B</xref></note></conbody></concept>");
			f.Write("S/t/b.dita", "<task><title>B</title><taskbody><steps><step><cmd>Do <xref href='../a.dita'>A</xref><image href='p/i.png'/></cmd></step></steps></taskbody></task>");
			f.Write("S/t/p/i.png", "i");
			f.Write("S/c.dita", "<!DOCTYPE reference SYSTEM \"r.dtd\"><reference><title>C</title><prolog>p</prolog><refbody><simpletable><sthead><stentry>h</stentry></sthead></simpletable>"
				+ "<table><tgroup><tbody><row><entry>c</entry></row></tbody></tgroup></table><xref href='e.dita' scope='external'>e</xref></refbody></reference>");
			map = f.Write("S/m.ditamap", "<map><topicref href='a.dita'/><topicref href='t/b.dita'/><topicref href='c.dita#c'><topicref href='none.dita'/><topicref href='c.dita'/></topicref></map>");
			css = f.ProjectFolder + "Content/Resources/Stylesheets/Styles.css";
			f.Write(ImportFile, "<CatapultImport />");
		}

		public void Dispose() { f.Dispose(); }

		/// <summary>
		/// Reparsing and writing without formatting lets each assertion compare one line of markup.
		/// </summary>
		private string Html(string path) { return XElement.Parse(f.Read("Project/Content/" + path)).ToString(SaveOptions.DisableFormatting); }

		[Fact]
		public void SettingsGoThroughThePagesIntoTheSavedFile()
		{
			var editor = f.Open<CatapultImportDitaFileEditor>(ImportFile);
			Assert.Equal(new[] { "Source Files (DITA)", "Options", "Stylesheet", "Imported Files" },
				Fixture.Find<TabControl>(editor, "mTabs").TabPages.Cast<TabPage>().Select(t => t.Text));
			((ImportSelectSourceFilesDialogPage)editor.PropertiesDialog.GetPage("SourceFiles")).AddSources(new[] { a });
			Fixture.Find<CheckBox>(editor, "sync_attribute_PreserveSourceStyles").Checked = true;
			Fixture.Find<ComboBox>(editor, "sync_attribute_Stylesheet").SelectedItem = css;
			editor.PropertiesDialog.SelectPage("Stylesheet");
			var styles = Fixture.Find<CheckedListBox>(editor, "sync_import-styles");
			// The list holds the element names scanned from a.dita in document order, without
			// concept and conbody, so index 2 is note.
			Assert.Equal(new object[] { "title", "p", "note", "xref" }, styles.Items.Cast<object>());
			styles.SetItemChecked(2, true);
			editor.Save();

			var again = f.Open<CatapultImportDitaFileEditor>(ImportFile);
			Assert.True(Fixture.Find<CheckBox>(again, "sync_attribute_PreserveSourceStyles").Checked);
			Assert.Equal(css, Fixture.Find<ComboBox>(again, "sync_attribute_Stylesheet").Text);
			// Reopening must bring back the checkbox, the stylesheet and only the one checked
			// style.
			Assert.Equal(new object[] { "note" }, Fixture.Find<CheckedListBox>(again, "sync_import-styles").CheckedItems.Cast<object>());
		}

		[Fact]
		public async Task ImportMakesTopicsOfTopicsAndMappedTopics()
		{
			var editor = f.Open<CatapultImportDitaFileEditor>(ImportFile);
			var bag = editor.PropertiesDialog.PropertyBag;
			bag["attribute_SourceFiles"] = map;
			bag["attribute_Stylesheet"] = css;
			bag["attribute_PreserveSourceStyles"] = true;
			bag["import-styles"] = "<ImportStyles><Style Name='note'/></ImportStyles>";
			// Answers No to the single dialog that the reimport command shows.
			f.Answers.Enqueue(DialogResult.No);
			await CommandRouter.TryInvoke(editor, editor, new ProjectReimportThisFileCommand(), null);

			Assert.Contains("<title>A</title><link href=\"Resources/Stylesheets/Styles.css\"", Html("a.htm"));
			// Each element's name becomes its class, and the xref to t/b.dita#s becomes t/b.htm#s,
			// keeping the fragment.
			Assert.EndsWith("<body><h1 class=\"title\">A</h1><p class=\"p\">x</p><div class=\"note\">n<a class=\"xref\" href=\"t/b.htm#s\">B</a></div></body></html>", Html("a.htm"));
			// Steps become an ordered list and each step a list item, cmd leaving only its
			// contents; the image keeps its relative src.
			Assert.EndsWith("<body><h1 class=\"title\">B</h1><ol class=\"steps\"><li class=\"step\">Do <a class=\"xref\" href=\"../a.htm\">A</a><img class=\"image\" src=\"p/i.png\" /></li></ol></body></html>", Html("t/b.htm"));
			// The style checked in import-styles, here note, is appended to the stylesheet as an
			// empty rule.
			Assert.EndsWith("\n.note { }", System.IO.File.ReadAllText(css));
			Assert.Equal("i", f.Read("Project/Content/t/p/i.png"));
			// The prolog is dropped, both kinds of table become tables, and the external xref
			// keeps its .dita href.
			Assert.EndsWith("<body><h1 class=\"title\">C</h1><table class=\"simpletable\"><tr class=\"sthead\"><td class=\"stentry\">h</td></tr></table><table class=\"table\"><tbody class=\"tbody\">"
				+ "<tr class=\"row\"><td class=\"entry\">c</td></tr></tbody></table><a class=\"xref\" href=\"e.dita\">e</a></body></html>", Html("c.htm"));
			// Four rows fit the three topics plus the copied i.png.
			Assert.Equal(4, Fixture.Find<CustomDataGridView>(editor, "mTable").Rows.Count);
		}
	}
}
