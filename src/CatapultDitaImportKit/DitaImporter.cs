using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using TELTATRO.CatapultImportUserInterfaceKit;
using TELTATRO.CommonInterfacesKit;
using TELTATRO.CoreKit;
using Path = System.IO.Path;

namespace TELTATRO.CatapultDitaImportKit
{
	/// <summary>A DITA topic read as XHTML: its path (that of the source, or relative to the map, ending .htm), title and body.</summary>
	public class DitaTopic
	{
		public string Path { get; set; }
		public string Title { get; set; }
		public XElement Body { get; set; }
	}

	/// <summary>
	/// Reads the DITA topics (topic, concept, task, reference) among the sources, and those that the .ditamap
	/// files among them refer to, into XHTML; the styles it reports are the DITA elements that it met.
	/// </summary>
	public class DitaImporter : IImporter, IStyleScanner
	{
		/// <summary>The XHTML element (.class) of each DITA element; "" leaves it out, one not listed gives only its content.</summary>
		private static readonly Dictionary<string, string> Map = new Dictionary<string, string>
		{
			{ "title", "h2" }, { "shortdesc", "p" }, { "p", "p" }, { "ul", "ul" }, { "ol", "ol" }, { "li", "li" }, { "steps", "ol" }, { "step", "li" },
			{ "section", "div" }, { "note", "div.note" }, { "codeblock", "pre" }, { "b", "b" }, { "i", "i" }, { "codeph", "code" }, { "prolog", "" },
			{ "xref", "a" }, { "image", "img" }, { "simpletable", "table" }, { "sthead", "tr" }, { "strow", "tr" }, { "stentry", "td" },
			{ "table", "table" }, { "thead", "thead" }, { "tbody", "tbody" }, { "row", "tr" }, { "entry", "td" }
		};

		private readonly StringList mStyles = new StringList();
		private readonly HashSet<Url> mRead = new HashSet<Url>();
		private Url mFile;
		private string mPath;

		public UrlList SourceUrls { get; set; }

		/// <summary>Each element made gets the class of its DITA element's name.</summary>
		public bool PreserveSourceStyles { get; set; }

		public List<DitaTopic> Topics { get; } = new List<DitaTopic>();

		/// <summary>The image files that the topics show, each by its path beside its topic (as a topic's Path).</summary>
		public Dictionary<string, Url> Images { get; } = new Dictionary<string, Url>();

		public Task ImportAsync()
		{
			Topics.Clear();
			mStyles.Clear();
			mRead.Clear();
			Images.Clear();
			foreach (Url source in SourceUrls)
				Read(source, source.GetFileNameAndExtension());
			return Task.CompletedTask;
		}

		/// <summary>The names of the DITA elements that the sources use, whatever the kind.</summary>
		public StringList GetStyles(string kind)
		{
			ImportAsync().Wait();
			return mStyles;
		}

		/// <summary>Reads a topic, or the topics that a map refers to; each file once.</summary>
		private void Read(Url file, string path)
		{
			if (!file.DoesFileExist() || !mRead.Add(file))
				return;
			XElement root;
			using (XmlReader reader = XmlReader.Create(file.ToFileSystemPath(), new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore }))
				root = XDocument.Load(reader, LoadOptions.PreserveWhitespace).Root;
			if (file.GetExtension() == "ditamap")
			{
				foreach (string href in root.Descendants().Attributes("href").Select(a => a.Value.Split('#')[0]).Where(h => h.Length > 0))
					Read(file.ToFolder().AddFile(href), Path.Combine(Path.GetDirectoryName(path), href));
				return;
			}
			mFile = file;
			mPath = path;
			Topics.Add(new DitaTopic
			{
				Path = Path.ChangeExtension(path, "htm"), Title = root.Element("title")?.Value.Trim() ?? file.GetFileName(),
				Body = new XElement("body", Convert(root))
			});
		}

		private IEnumerable<XNode> Convert(XElement e)
		{
			string name = e.Name.LocalName, to;
			IEnumerable<XNode> content = e.Nodes().SelectMany(n => n is XElement ? Convert((XElement)n)
				: n is XText ? new XNode[] { new XText(((XText)n).Value) } : Enumerable.Empty<XNode>());
			if (!Map.TryGetValue(name, out to))
				return content;
			if (to.Length == 0)
				return Enumerable.Empty<XNode>();
			if (!mStyles.Contains(name))
				mStyles.Add(name);
			string[] parts = (e.Parent == e.Document.Root && name == "title" ? "h1" : to).Split('.');
			XElement x = new XElement(parts[0], content);
			x.SetAttributeValue("class", PreserveSourceStyles ? ImporterControllerBase.StyleClass(name) : parts.ElementAtOrDefault(1));
			string href = (string)e.Attribute("href");
			if (href != null && name == "image")
			{
				x.SetAttributeValue("src", href);
				Url image = Url.Resolve(mFile.ToFolder(), href);
				if (image.DoesFileExist())
					Images[Path.Combine(Path.GetDirectoryName(mPath), href)] = image;
			}
			else if (href != null)
				x.SetAttributeValue("href", (string)e.Attribute("scope") == "external" ? href : Regex.Replace(href, @"\.dita(?=#|$)", ".htm"));
			return new[] { x };
		}
	}
}
