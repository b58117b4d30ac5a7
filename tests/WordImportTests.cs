/*
 * Tests the Word import editor on a small .docx built in the constructor. A subclass puts in a
 * wizard view model over the editor's property bag. Open points TELTATRO_SETTINGS at a fresh
 * settings file before creating each editor, and Dispose clears the variable. The tests cover the
 * startup check, saving style maps, reimport with topic breaks and style mapping, and the older
 * properties dialog.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CatapultImportUserInterfaceKit;
using TELTATRO.CatapultMdiEditorApi;
using TELTATRO.CatapultMsWordImportUserInterfaceKit;
using TELTATRO.CatapultProjectKit;
using TELTATRO.CoreKit;
using Xunit;

namespace TELTATRO.CatapultImportFileEditorKit.Tests
{
	public class WordImportTests : IDisposable
	{
		/// <summary>
		/// Bound as both the default namespace and the w prefix, so unprefixed and w: names resolve
		/// alike.
		/// </summary>
		private const string W = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
		private readonly Fixture f = new Fixture();
		private readonly string a;

		private class Editor : CatapultImportWordFileEditor
		{
			public Editor(CatapultProject p) : base(p) { }
			public WordImportWizardViewModel Vm;
			public PropertyBag Bag => PropertiesDialog.PropertyBag;

			protected override void LoadPropertyPages()
			{
				Vm = new WordImportWizardViewModel((CatapultImportWordFile)ImportFile, Bag, true, false, false);
				typeof(CatapultImportWordFileEditor).GetField("_viewModel", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(this, Vm);
			}
		}

		public WordImportTests()
		{
			f.Write("Project/Project/Imports/W.flimp", "<CatapultImport />");
			// The file is written empty to get its path, then overwritten by the zip. styles.xml
			// names H1 Head, and document.xml has an H1 paragraph "One" and a paragraph "See "
			// followed by a Strong run "this".
			using (var zip = new ZipArchive(File.Create(a = f.Write("Src/a.docx", "")), ZipArchiveMode.Create))
				foreach (string part in new[] { "document", "styles" })
					using (var s = new StreamWriter(zip.CreateEntry("word/" + part + ".xml").Open()))
						s.Write("<x xmlns='" + W + "' xmlns:w='" + W + "'>" + (part == "styles" ? "<style w:styleId='H1'><name w:val='Head'/></style>"
							: "<body><p><pPr><pStyle w:val='H1'/></pPr><r><t>One</t></r></p><p><r><t>See </t></r><r><rPr><rStyle w:val='Strong'/></rPr><t>this</t></r></p></body>") + "</x>");
		}

		public void Dispose()
		{
			Environment.SetEnvironmentVariable("TELTATRO_SETTINGS", null);
			f.Dispose();
		}

		private Editor Open(string settings = "")
		{
			Environment.SetEnvironmentVariable("TELTATRO_SETTINGS", f.Write("settings.ini", settings));
			var e = new Editor(new CatapultProject(new Url(f.ProjectFolder + "Project.flprj")));
			e.Open(new Url(f.ProjectFolder + "Project/Imports/W.flimp"));
			return e;
		}

		/// <summary>
		/// Strips newlines and double spaces so the patterns can match the topic as one line.
		/// </summary>
		private string One => f.Read("Project/Content/One.htm").Replace("\n", "").Replace("  ", "");

		[Fact]
		public async Task OpeningChecksForWord()
		{
			await Open().OnOpenedAsync();
			Assert.StartsWith("Microsoft Word is not", f.Messages.Single());
			await Open("Office/DontUseWord=true").OnOpenedAsync();
			// With DontUseWord set, no further message appears.
			Assert.Single(f.Messages);
		}

		[Fact]
		public void SettingsAreSavedAndReadBack()
		{
			var e = Open();
			e.Bag["attribute_SourceFiles"] = a;
			e.Bag["paragraph-map_Head"] = "h1";
			e.Bag["attribute_PreserveSourceStyles"] = true;
			e.Bag["character-map_Strong"] = "b";
			e.Save();
			var bag = Open().Bag;
			// After reopening, the strings come back as pairs: h1 with Map and b with Preserve.
			Assert.Equal(a + "[h1, Map][b, Preserve]", bag["attribute_SourceFiles"] + "" + bag["paragraph-map_Head"] + bag["character-map_Strong"]);
		}

		[Fact]
		public async Task ReimportBreaksTopicsAndMapsStyles()
		{
			var e = Open();
			e.Bag["attribute_SourceFiles"] = a;
			await e.Vm.Importer.ScanSourceFilesAsync();
			Assert.Equal("Head Normal Strong", string.Join(" ", e.Vm.Importer.Styles.SelectMany(k => k.Value)));
			var styles = (StylesImportSettingsPageViewModel)e.Vm.Pages[1];
			// Head breaks topics, so the single topic is named after its text, One.
			styles.SetTopicBreaker("Head", true);
			styles["paragraph", "Head"] = "h1";
			styles["character", "Strong"] = ".em";
			Assert.Equal("True h1", styles.IsTopicBreaker("Head") + " " + styles["paragraph", "Head"]);
			e.Bag["attribute_Stylesheet"] = "../../Content/Resources/Stylesheets/Styles.css";
			await CommandRouter.TryInvoke(e, e, new ProjectReimportThisFileCommand(), null);
			Assert.Equal("One", e.ImportFile.GeneratedFiles.Single().Url.GetFileName());
			Assert.Matches("Styles.css.*<body><h1>One</h1><p>See <span class=\"em\">this</span></p>", One);

			e.Bag["attribute_PreserveSourceStyles"] = true;
			await CommandRouter.TryInvoke(e, e, new ProjectReimportThisFileCommand(), null);
			// Preserving source styles uses the source style names as classes.
			Assert.Contains("<p class=\"Head\">One</p><p class=\"Normal\">See <span class=\"Strong\">this", One);
		}

		[Fact]
		public void OlderDialogWorksTheSettings()
		{
			var e = Open();
			var d = new ImportFilePropertiesDialog { Caller = e, PropertyBag = e.Bag };
			d.InitDialog();
			d.Show();
			e.Bag["attribute_SourceFiles"] = a;
			e.Bag["paragraph-map_Head"] = "h2";
			d.SelectPage("ParagraphStyleMap");
			var grid = Fixture.Find<DataGridView>(d.GetPage("ParagraphStyleMap"), "mGrid");
			// Column 1 of row 0 shows the bag value, and editing it writes back the pair form.
			Assert.Equal("h2", grid[1, 0].FormattedValue);
			grid[1, 0].Value = "h3";
			Assert.Equal("[h3, Map]", e.Bag["paragraph-map_Head"].ToString());
			// A preview-mode dialog with no caller must still initialize without throwing.
			new ImportFilePropertiesDialog { PreviewMode = true }.InitDialog();
		}
	}
}
