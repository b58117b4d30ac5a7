using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using TELTATRO.CatapultImportUserInterfaceKit;
using TELTATRO.CommonInterfacesKit;
using TELTATRO.CoreKit;

namespace TELTATRO.CatapultMsWordImportKit
{
	/// <summary>Reads WordML files (the styles part, then the body) as &lt;Document Name=""&gt;&lt;P Style=""&gt;&lt;R Style=""&gt;text, styles by name.</summary>
	public class MsWordImporter : IImporter, IStyleScanner
	{
		public static readonly XNamespace W = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";

		public UrlList SourceUrls { get; set; }

		/// <summary>What ImportAsync read, each root with the file's Name.</summary>
		public List<XElement> Documents { get; private set; }

		public Task ImportAsync()
		{
			// Reads synchronously, so a load failure throws from ImportAsync itself rather than
			// from the returned task.
			Documents = SourceUrls.Select(Read).ToList();
			return Task.FromResult(0);
		}

		/// <summary>The paragraph or character styles that the documents use.</summary>
		public StringList GetStyles(string kind)
		{
			// Every call reads all sources again.
			ImportAsync().Wait();
			// Any kind other than "paragraph" reads run (character) styles.
			return new StringList(Documents.Descendants(kind == "paragraph" ? "P" : "R").Select(e => (string)e.Attribute("Style")).Where(s => s != null).Distinct());
		}

		private static XElement Read(Url url)
		{
			XElement doc = XElement.Load(url.ToFileSystemPath());
			// Every w:style needs a present, unique styleId, or ToDictionary throws.
			var styles = doc.Descendants(W + "style").ToDictionary(s => (string)s.Attribute(W + "styleId"));
			// Paragraphs without pStyle get the default paragraph style, or "Normal" when none is
			// marked default.
			string normal = styles.Keys.FirstOrDefault(id => (string)styles[id].Attribute(W + "default") == "1" && (string)styles[id].Attribute(W + "type") == "paragraph") ?? "Normal";
			XElement style;
			// Shows the style's w:name when the id is known, else the id. A null id adds no
			// attribute, so unstyled runs carry no Style.
			XAttribute Style(string id) => id == null ? null : new XAttribute("Style", styles.TryGetValue(id, out style) ? Val(style, "name") ?? id : id);
			return new XElement("Document", new XAttribute("Name", url.GetFileName()), doc.Descendants(W + "p").Select(p => new XElement("P", Style(Val(p, "pPr", "pStyle") ?? normal),
				p.Descendants(W + "r").Select(r => new XElement("R", Style(Val(r, "rPr", "rStyle")), string.Concat(r.Elements(W + "t").Select(t => t.Value)))))));
		}

		/// <summary>The w:val of the element at a path of w: names.</summary>
		private static string Val(XElement e, params string[] path)
		{
			// A missing step on the path yields null instead of throwing.
			foreach (string name in path)
				e = e?.Element(W + name);
			return (string)e?.Attribute(W + "val");
		}
	}
}
