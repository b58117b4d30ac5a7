/*
 * Tests the Markdown import editor through its wizard view model instead of dialog controls. A
 * Host subclass puts in a view model built on the editor's own property bag, so the tests can
 * check page settings, the saved import file and reimport output directly. The import file starts
 * with a.md as its source and Styles.css as its stylesheet. Gated turns scanning into blocking
 * waits to test overlapping scans.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using TELTATRO.AppKit;
using TELTATRO.CatapultImportUserInterfaceKit;
using TELTATRO.CatapultMarkdownImportUserInterfaceKit;
using TELTATRO.CatapultMdiEditorApi;
using TELTATRO.CatapultProjectKit;
using TELTATRO.CoreKit;
using Xunit;

namespace TELTATRO.CatapultImportFileEditorKit.Tests
{
	public class MarkdownImportTests : System.IDisposable
	{
		private const string Md = "Project/Project/Imports/Md.flimpmd";
		private readonly Fixture f = new Fixture();
		private readonly Host host;
		private readonly CatapultImportMarkdownFile file;
		private readonly MarkdownImportWizardViewModel vm;
		private readonly string a, c, css;

		private class Host : CatapultImportMarkdownFileEditor
		{
			public Host(CatapultProject p) : base(p) { }
			public MarkdownImportWizardViewModel Vm;

			/// <summary>
			/// Instead of building pages, this stores the view model in the base class's private
			/// _viewModel field, so the editor and the test share one instance.
			/// </summary>
			protected override void LoadPropertyPages()
			{
				Vm = new MarkdownImportWizardViewModel((CatapultImportMarkdownFile)ImportFile, PropertiesDialog.PropertyBag, true, false, false);
				typeof(CatapultImportMarkdownFileEditor).GetField("_viewModel", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(this, Vm);
			}
		}

		/// <summary>Scans that end when the test lets them, the first started first.</summary>
		private class Gated : ImporterViewModel
		{
			public Gated(GeneralImportSettingsPageViewModel general) : base(general) { }
			public readonly SemaphoreSlim[] Gates = { new SemaphoreSlim(0), new SemaphoreSlim(0) };
			public int Scans;
			/// <summary>
			/// The incremented count minus one picks the gate: the first call waits on Gates[0] and
			/// the second on Gates[1].
			/// </summary>
			protected override UrlList Scan(UrlList sources) { Gates[Interlocked.Increment(ref Scans) - 1].Wait(); return sources; }
		}

		public MarkdownImportTests()
		{
			// The pipe rows become a table only when advanced extensions are on.
			a = f.Write("Sources/a.md", "# A & B\n[c](F/c.md#x)\n\n| h |\n|---|\n| 1 |\n");
			c = f.Write("Sources/F/c.md", "c <br>");
			// This is plain concatenation, so ProjectFolder must end with a separator.
			css = f.ProjectFolder + "Content/Resources/Stylesheets/Styles.css";
			f.Write(Md, "<CatapultImport SourceFiles='../../../Sources/a.md' Stylesheet='../../Content/Resources/Stylesheets/Styles.css' />");
			host = new Host(new CatapultProject(new Url(f.ProjectFolder + "P.flprj")));
			host.Open(new Url(Path.Combine(f.Root, Md)));
			file = (CatapultImportMarkdownFile)host.ImportFile;
			vm = host.Vm;
		}

		public void Dispose() { host.Dispose(); f.Dispose(); }

		private T Page<T>() { return vm.Pages.OfType<T>().Single(); }

		/// <summary>
		/// Scans first so that Files matches the current sources, then loads the topic for
		/// assertions.
		/// </summary>
		private async Task<XmlDocument> Import()
		{
			await vm.Importer.ScanSourceFilesAsync();
			await CommandRouter.TryInvoke(host, host, new ProjectReimportThisFileCommand(), null);
			var html = new XmlDocument();
			html.Load(f.ProjectFolder + "Content/a.htm");
			return html;
		}

		[Fact]
		public async Task SettingsGoThroughTheBagIntoTheSavedFile()
		{
			var general = Page<GeneralImportSettingsPageViewModel>();
			var styles = Page<StylesImportSettingsPageViewModel>();
			Assert.Equal(new[] { new Url(a) }, general.SourceFiles);
			Assert.Equal(css, styles.Stylesheet);
			Assert.Contains(new Url(css), styles.Stylesheets);
			await vm.Importer.InitAsync();
			Assert.True(vm.CanFinish);

			general.AddSources(new[] { c });
			general.RemoveSource(new Url(a));
			styles.Stylesheet = null;
			Page<AdvancedImportSettingsPageViewModel>()["UseAdvancedExtensions"] = true;
			Assert.True(host.HasChangesToSave());
			await vm.Importer.ScanSourceFilesAsync();
			host.Save();
			// Clearing the stylesheet drops its attribute. The remaining c.md source is saved
			// relative to the file, along with the scanned Files list.
			Assert.Equal("<CatapultImport SourceFiles=\"../../../Sources/F/c.md\" UseAdvancedExtensions=\"True\">" +
				"<Files><Url>../../../Sources/F/c.md</Url></Files><GeneratedFiles /></CatapultImport>", XElement.Load(Path.Combine(f.Root, Md)).ToString(SaveOptions.DisableFormatting));

			general.RemoveSource(new Url(c));
			await vm.Importer.ScanSourceFilesAsync();
			// With no sources left, the wizard cannot finish.
			Assert.False(vm.CanFinish);
		}

		[Fact]
		public async Task ReimportScansThenMakesATopicOfEachFileLinkingTheStylesheet()
		{
			var scanning = new List<bool>();
			vm.Importer.PropertyChanged += (s, e) => scanning.Add(vm.Importer.IsScanning);
			// a.md plus "x" names a missing file, so the scan leaves Files with only a.md and
			// c.md.
			Page<GeneralImportSettingsPageViewModel>().AddSources(new[] { c, a + "x" });
			Assert.Null((await Import()).SelectSingleNode("//table"));
			Page<AdvancedImportSettingsPageViewModel>()["UseAdvancedExtensions"] = true;
			XmlDocument html = await Import();

			// Each property change records IsScanning, and both values appear.
			Assert.Equal(new[] { true, false }, scanning.Distinct());
			Assert.Equal(new[] { "a.md", "c.md" }, file.Files.Select(u => u.GetFileNameAndExtension()));
			Assert.Equal("A & B", html.SelectSingleNode("/html/head/title").InnerText);
			Assert.Equal("Resources/Stylesheets/Styles.css", html.SelectSingleNode("//link/@href").Value);
			Assert.NotNull(html.SelectSingleNode("//table"));
			// Both topics end up in Content, so F/c.md#x becomes c.htm#x.
			Assert.Equal("c.htm#x", html.SelectSingleNode("//a/@href").Value);
			Assert.Equal(new[] { "a.htm", "c.htm" }, file.GeneratedFiles.Select(g => g.Url.GetFileNameAndExtension()));

			var gated = new Gated(Page<GeneralImportSettingsPageViewModel>());
			Task older = gated.ScanSourceFilesAsync();
			// Waits until the older scan holds Gates[0], so the newer scan is sure to get
			// Gates[1].
			SpinWait.SpinUntil(() => gated.Scans == 1);
			Task newer = gated.ScanSourceFilesAsync();
			gated.Gates[1].Release();
			await newer;
			// The older scan finishes last, and it still must leave IsScanning false.
			gated.Gates[0].Release();
			await older;
			Assert.False(gated.IsScanning);
		}
	}
}
