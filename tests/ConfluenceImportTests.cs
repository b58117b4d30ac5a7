/*
 * Drives the Confluence import editor and its wizard against a local ConfluenceServer that holds
 * spaces DOC and HR for user ann with password pw. Each test writes W.flimpconf, opens it in a
 * Host editor and reaches the wizard's pages by name. Settings then flow either into the saved XML
 * or, through ConfluenceImporterController, into topics. Pages 1 to 3 link in a chain, and the
 * last one links to a page id the server doesn't have.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using TELTATRO.CatapultConfluenceImportUserInterfaceKit;
using TELTATRO.CatapultImportUserInterfaceKit;
using TELTATRO.CatapultProjectKit;
using TELTATRO.CoreKit;
using TELTATRO.Stubs;
using Xunit;

namespace TELTATRO.CatapultImportFileEditorKit.Tests
{
	public class ConfluenceImportTests : System.IDisposable
	{
		private const string Conf = "Project/Project/Imports/W.flimpconf";
		private readonly Fixture f = new Fixture();
		private readonly ConfluenceServer server = new ConfluenceServer("ann", "pw",
			("DOC", "1", "A", "<a href=\"view?pageId=2\">2</a>"),
			("DOC", "2", "B", "<a href=\"view?pageId=3\">3</a>"),
			("DOC", "3", "C", "<a href=\"/x?pageId=9\">9</a>"),
			("HR", "4", "D", "4"));
		private readonly Host editor;
		private readonly ConfluenceImportWizardViewModel vm;

		/// <summary>The Confluence editor's joins; Mono can't load it.</summary>
		private class Host : CatapultImportHtmlFileEditor
		{
			public Host(CatapultProject project) : base(project) { }
			protected override void LoadPropertyPages() { }
			protected override CatapultImportHtmlFile CreateImportFile() => new CatapultImportConfluenceFile(Project) { Document = Document, SourceUrl = CurrentUrl };
		}

		public ConfluenceImportTests()
		{
			f.Write(Conf, "<CatapultImport />");
			editor = new Host(new CatapultProject(new Url(f.ProjectFolder + "Project.flprj")));
			editor.Open(new Url(Path.Combine(f.Root, Conf)));
			vm = new ConfluenceImportWizardViewModel(File, editor.PropertiesDialog.PropertyBag, true, false, false);
		}

		public void Dispose() { editor.Dispose(); server.Dispose(); f.Dispose(); }

		private CatapultImportConfluenceFile File => (CatapultImportConfluenceFile)editor.ImportFile;
		/// <summary>
		/// The cast goes through object so any page type can be asked for, and Single throws if no
		/// page, or more than one, has the name.
		/// </summary>
		private T Page<T>(string name) => (T)(object)vm.Pages.Single(p => p.Name == name);
		private GeneralImportSettingsPageViewModel General => Page<GeneralImportSettingsPageViewModel>("General");
		private ConfluenceSelectContentPageViewModel Selection => Page<ConfluenceSelectContentPageViewModel>("WorkspaceSelection");

		/// <summary>
		/// Leaving linked out turns the option back off, which the second import in
		/// ImportMakesTopicsOfChosenAndLinkedPages relies on.
		/// </summary>
		private void SignIn(string password, bool linked = false)
		{
			General["ServerAddress"] = server.Address;
			General["Username"] = "ann";
			File.Password = password;
			Page<AdvancedImportSettingsPageViewModel>("AdvancedOptions")["ImportLinkedHtmlFiles"] = linked;
		}

		private async Task<string[]> Import()
		{
			await new ConfluenceImporterController { ImportDocument = File, SourceFiles = File.Files, Project = editor.Project, TempFolder = editor.Project.TempFolder }.ImportAsync();
			// Sorting keeps the assertions independent of the order GeneratedFiles lists the pages
			// in.
			return File.GeneratedFiles.Select(g => g.Url.GetFileNameAndExtension()).OrderBy(s => s).ToArray();
		}

		[Fact]
		public void SettingsGoThroughTheBagIntoTheSavedFile()
		{
			SignIn("pw", true);
			Assert.True(File.HasCredential);
			// With one result per batch, the two spaces and three pages only come back complete if
			// each next link is followed.
			server.Limit = 1;
			Selection.Connect();
			Assert.Equal(new[] { "DOC", "HR" }, Selection.Spaces);
			Selection.Space = "DOC";
			Assert.Equal(new[] { "A", "B", "C" }, Selection.Contents.Values);
			// Checking 1 and 3 and then unchecking 1 leaves only page 3, so the saved Files list
			// holds the single Url 3.
			Selection["1"] = Selection["3"] = true;
			Selection["1"] = false;
			editor.Save();
			var saved = XElement.Load(Path.Combine(f.Root, Conf));
			Assert.Equal("pw", File.Password);
			Assert.DoesNotContain("pw", saved.Attribute("Password").Value);
			// The stored password differs from the plain text, so its attribute is dropped before
			// the rest is compared exactly.
			saved.Attribute("Password").Remove();
			Assert.Equal("<CatapultImport ServerAddress=\"" + server.Address + "\" Username=\"ann\" ImportLinkedHtmlFiles=\"True\">" +
				"<Files><Url>3</Url></Files><Folders /><GeneratedFiles /></CatapultImport>", saved.ToString(SaveOptions.DisableFormatting));
		}

		[Fact]
		public async Task ImportMakesTopicsOfChosenAndLinkedPages()
		{
			SignIn("pw", true);
			Selection["1"] = true;
			// Page 1 links to 2 and page 2 to 3, so with linked files on all three become topics;
			// page 3's link to pageId 9 is instead made absolute against the server's address.
			Assert.Equal(new[] { "1.htm", "2.htm", "3.htm" }, await Import());
			Assert.Contains("<title>A</title>", f.Read("Project/Content/1.htm"));
			Assert.Contains("<a href=\"2.htm\">", f.Read("Project/Content/1.htm"));
			Assert.Contains("href=\"" + server.Address + "x?pageId=9\"", f.Read("Project/Content/3.htm"));
			SignIn("pw");
			Assert.Equal(new[] { "1.htm" }, await Import());
		}

		[Fact]
		public async Task WrongCredentialsAreReportedAndNothingIsImported()
		{
			SignIn("wrong");
			Selection.Connect();
			Assert.Empty(Selection.Spaces);
			Selection["1"] = true;
			Assert.Empty(await Import());
			// With the wrong password every request gets a 401, and exactly two messages must
			// mention it.
			Assert.Equal(2, f.Messages.Count(m => m.Contains("401")));
		}
	}
}
