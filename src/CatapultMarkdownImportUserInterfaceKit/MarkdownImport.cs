/*
 * Sets up a Markdown import wizard with general, styles and advanced pages, and converts the
 * listed .md files into XHTML topics. The importer view model scans by keeping the listed files
 * that exist. The controller renders each existing file with Markdig and reparses the result as
 * XML. It then points links between listed files at their topics and writes each topic to the
 * project's Content folder.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Markdig;
using TELTATRO.CatapultImportUserInterfaceKit;
using TELTATRO.CatapultImportWpfKit;
using TELTATRO.CatapultProjectKit;
using TELTATRO.CoreKit;

namespace TELTATRO.CatapultMarkdownImportUserInterfaceKit
{
	/// <summary>Markdown import pages and importer; the flags (for the host's other wizards) are ignored.</summary>
	public class MarkdownImportWizardViewModel : WizardViewModel
	{
		public MarkdownImportWizardViewModel(CatapultImportMarkdownFile importFile, PropertyBag bag, bool registerSettingsManager, bool bindSettingsStorage, bool markAsDirectProjectImport)
		{
			var general = new GeneralImportSettingsPageViewModel(this, importFile, bag, "Markdown files|*.md");
			Pages.Add(general);
			Pages.Add(new StylesImportSettingsPageViewModel(this, importFile, bag));
			Pages.Add(new AdvancedImportSettingsPageViewModel(this, importFile, bag,
				new Dictionary<string, string> { { "UseAdvancedExtensions", "Markdown extensions: tables, footnotes, task lists, ..." } }));
			Importer = new MarkdownImporterViewModel(general);
		}
	}

	/// <summary>Finds the listed .md files that exist.</summary>
	public class MarkdownImporterViewModel : ImporterViewModel
	{
		public MarkdownImporterViewModel(GeneralImportSettingsPageViewModel general) : base(general) { }

		protected override UrlList Scan(UrlList sources) => new UrlList(sources.Where(f => f.DoesFileExist()));
	}

	/// <summary>Converts each .md file by Markdig to an XHTML topic in Content/.</summary>
	public class MarkdownImporterController : ImporterControllerBase
	{
		public MarkdownImporterController() : base(null) { }

		protected override void Convert()
		{
			var builder = new MarkdownPipelineBuilder();
			// The advanced extensions join the pipeline only when the import file's
			// UseAdvancedExtensions is set; otherwise the plain builder is built.
			MarkdownPipeline pipeline = (((CatapultImportMarkdownFile)ImportDocument).UseAdvancedExtensions ? builder.UseAdvancedExtensions() : builder).Build();
			foreach (Url file in SourceFiles.Where(f => f.DoesFileExist()))
			{
				// HtmlAgilityPack with OptionOutputAsXml makes Markdig's HTML well-formed, closing
				// tags such as <br> or <img>, so XElement.Parse accepts it. The wrapping <body>
				// gives it a single root.
				var html = new HtmlAgilityPack.HtmlDocument { OptionOutputAsXml = true };
				html.LoadHtml("<body>" + Markdown.ToHtml(File.ReadAllText(file.ToFileSystemPath()), pipeline) + "</body>");
				StringWriter xml = new StringWriter();
				html.Save(xml);
				XElement body = XElement.Parse(xml.ToString(), LoadOptions.PreserveWhitespace);
				// Hrefs containing ':' are left alone, which keeps absolute links such as http: or
				// mailto: as written.
				foreach (XAttribute href in body.Descendants("a").Attributes("href").Where(h => !h.Value.Contains(":")))
				{
					// For "guide.md#setup" the path is "guide.md". A matching listed file's href
					// becomes its GetFileName plus ".htm#setup", because the fragment after the
					// path is kept.
					string path = href.Value.Split('#')[0];
					Url linked = file.ToFolder().AddFile(path);
					// Links to files outside SourceFiles stay as they are, since those files get
					// no topic.
					if (SourceFiles.Contains(linked))
						href.Value = linked.GetFileName() + ".htm" + href.Value.Substring(path.Length);
				}
				// The title is the text of the first h1 directly under body, else the file name.
				WriteTopic(Project.ContentFolder.AddFile(file.GetFileName() + ".htm"), body.Element("h1")?.Value ?? file.GetFileName(), body);
			}
		}
	}
}
