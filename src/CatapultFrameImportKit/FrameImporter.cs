using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml.Linq;
using TELTATRO.CatapultImportUserInterfaceKit;
using TELTATRO.CommonInterfacesKit;
using TELTATRO.CoreKit;

namespace TELTATRO.CatapultFrameImportKit
{
	/// <summary>Reads MIF files and the chapters of MIF books as trees of their statements: &lt;PgfTag `Body'&gt; is the element PgfTag, text Body.</summary>
	public class FrameImporter : IImporter, IStyleScanner
	{
		private static readonly Regex Tokens = new Regex(@"<(\w+)|(>)|`((?:[^'\\]|\\.)*)'|#.*|(\w+)");

		public UrlList SourceUrls { get; set; }
		public UrlList MifBooks { get; set; }

		/// <summary>What ImportAsync read: the MIF files, then the books' chapters; each root has the file's Name.</summary>
		public List<XElement> Documents { get; private set; }

		public Task ImportAsync()
		{
			Documents = SourceUrls.Select(Read).ToList();
			foreach (Url book in MifBooks)
				Documents.AddRange(Read(book).Descendants("BookComponent").Elements("FileName").Select(n => Url.Resolve(book.ToFolder(), ChapterPath((string)n)))
					.Where(u => u.DoesFileExist()).Select(Read));
			return Task.FromResult(0);
		}

		/// <summary>The paragraph tags, character tags (FTag) or cross-reference formats that the documents name.</summary>
		public StringList GetStyles(string kind)
		{
			ImportAsync();
			string tag = kind == "paragraph" ? "PgfTag" : kind == "character" ? "FTag" : "XRefName";
			return new StringList(Documents.SelectMany(d => d.Descendants(tag)).Select(e => (string)e).Where(s => s.Length > 0).Distinct());
		}

		/// <summary>The chapter's MIF file, relative to the book: &lt;c\&gt;dir&lt;c\&gt;ch1.fm is dir/ch1.mif.</summary>
		private static string ChapterPath(string name)
		{
			var parts = Regex.Matches(name, @"<(\w)>([^<]*)").Cast<Match>().Select(m => m.Groups[1].Value == "u" ? ".." : m.Groups[2].Value).Where(s => s.Length > 0);
			return Path.ChangeExtension(parts.Any() ? string.Join("/", parts) : name, "mif");
		}

		private static XElement Read(Url url)
		{
			XElement root = new XElement("MIF", new XAttribute("Name", url.GetFileName())), current = root;
			foreach (Match m in Tokens.Matches(File.ReadAllText(url.ToFileSystemPath())))
			{
				if (m.Groups[1].Success)
				{
					XElement statement = new XElement(m.Groups[1].Value);
					current.Add(statement);
					current = statement;
				}
				else if (m.Groups[2].Success)
					current = current.Parent ?? root;
				else if (m.Groups[3].Success)
					current.Add(Regex.Replace(m.Groups[3].Value, @"\\([>qQ\\t])", e => "" + ">'`\\\t"[">qQ\\t".IndexOf(e.Groups[1].Value)]));
				else if (m.Groups[4].Success)
					current.Add(m.Value);
			}
			return root;
		}
	}
}
