/*
 * Turns HTML files into XHTML topics in two passes. Convert first maps every source file, and each
 * HTML file under a listed folder, to its topic path; ImportTopic then loads each file, rewrites
 * its relative src and href links against that map and writes the body through ToXml. The map must
 * be complete before any topic is read, so links between sources resolve whichever is read first.
 * mCopied is kept across topics, so a resource linked from several pages is copied once.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using HtmlAgilityPack;
using TELTATRO.AppKit;
using TELTATRO.CatapultImportUserInterfaceKit;
using TELTATRO.CatapultProjectKit;
using TELTATRO.CoreKit;

namespace TELTATRO.CatapultHtmlImportUserInterfaceKit
{
	/// <summary>The dialog that an HTML import works for.</summary>
	public interface IHtmlImportDialog
	{
		IUrl TempUrl { get; set; }
	}

	/// <summary>
	/// Imports HTML files, and those in the folders listed, as XHTML topics in TopicsFolder; with the
	/// import file's ImportResources on, the files that they link to are copied into ResourcesFolder.
	/// </summary>
	public class HtmlImporterController : ImporterControllerBase
	{
		public HtmlImporterController(IWin32Window owner) : base(owner) { }

		/// <summary>Where the topics go: a folder of the project, or a path relative to it.</summary>
		public Url TopicsFolder { get; set; }
		public Url ResourcesFolder { get; set; }
		public Editor RootEditor { get; set; }
		public bool SkipPasteCheck { get; set; }

		/// <summary>The resources copied, each by its copy: a second file of the same name gets a number.</summary>
		private readonly Dictionary<Url, Url> mCopied = new Dictionary<Url, Url>();

		private bool ImportResources
		{
			get { return (ImportDocument as CatapultImportHtmlFile)?.ImportResources == true; }
		}

		private Url InProject(Url url, string defValue)
		{
			string path = url == null || url.IsEmpty ? defValue : url.ToString();
			// An absolute path gets one trailing slash so it names a folder; a relative one, such
			// as the default Content/, is taken under the project's base.
			return new Url(path).IsAbsolute ? new Url(path.TrimEnd('/') + "/") : Project.BaseUrl.AddFolder(path);
		}

		protected override void Convert()
		{
			Url topics = InProject(TopicsFolder, "Content/");
			Url resources = InProject(ResourcesFolder, "Content/Resources/");
			var made = new Dictionary<Url, Url>();
			foreach (Url source in SourceFiles)
			{
				var files = !source.IsFolderPath ? new UrlList { source } : !source.DoesDirectoryExist() ? new UrlList()
					: FileSystem.Shared.CollectFiles(source, Url.ExtensionListToPatternList(CatapultImportHtmlFile.HtmlExtensions), FileTreeOperation.TreeFilesAndFolders, HiddenAttributeOperation.DontReportHidden);
				foreach (Url file in files.Where(f => f.DoesFileExist()))
				{
					// A folder's files keep their subfolders: docs/a/b.html under the source docs/
					// becomes a/b.htm in the topics folder.
					string relative = source.IsFolderPath ? file.MakeRelativeTo(source) : file.GetFileNameAndExtension();
					made[file] = topics.AddFile(Path.ChangeExtension(relative, "htm"));
				}
			}
			foreach (var topic in made)
				ImportTopic(topic.Key, topic.Value, resources, made);
		}

		private void ImportTopic(Url source, Url target, Url resources, Dictionary<Url, Url> made)
		{
			HtmlAgilityPack.HtmlDocument html = new HtmlAgilityPack.HtmlDocument();
			html.Load(source.ToFileSystemPath());
			HtmlNode body = html.DocumentNode.SelectSingleNode("//body") ?? html.DocumentNode;
			HtmlNode title = html.DocumentNode.SelectSingleNode("//title");
			foreach (HtmlAttribute link in body.Descendants().SelectMany(n => n.Attributes).Where(a => a.Name == "src" || a.Name == "href").ToList())
			{
				string value = HtmlEntity.DeEntitize(link.Value), path = value.Split('#', '?')[0];
				// Links with a colon (a scheme or a drive), rooted ones and bare fragments or
				// queries are left as they are.
				if (path.Length == 0 || path.Contains(":") || path.StartsWith("/"))
					continue;
				Url linked = source.ToFolder().AddFile(path);
				// Whatever follows the path, a #fragment or ?query, is put back after the new
				// path.
				if (made.ContainsKey(linked))
					link.Value = made[linked].MakeRelativeTo(target.ToFolder()) + value.Substring(path.Length);
				else if (CatapultImportHtmlFile.HtmlExtensions.Contains(linked.GetExtension()))
					link.Value = Path.ChangeExtension(path, "htm") + value.Substring(path.Length);
				else if (ImportResources && linked.DoesFileExist())
				{
					Url copy = resources.AddFile(linked.GetFileNameAndExtension());
					// A name that another file already took gets a number from 2: a second
					// logo.png becomes logo2.png, a third logo3.png, while the same file reuses
					// its copy.
					for (int n = 2; mCopied.ContainsKey(copy) && !mCopied[copy].Equals(linked); n++)
						copy = resources.AddFile(linked.GetFileName() + n + Path.GetExtension(path));
					mCopied[copy] = linked;
					File.Copy(linked.ToFileSystemPath(), TempPathOf(copy), true);
					link.Value = copy.MakeRelativeTo(target.ToFolder());
				}
			}
			// The title falls back to the source's file name when the page has no title element.
			WriteTopic(target, title != null ? HtmlEntity.DeEntitize(title.InnerText).Trim() : source.GetFileName(), (XElement)ToXml(body, "body"));
		}

		/// <summary>The XHTML of an HTML node: names in lower case, entities resolved, comments and scripts left out.</summary>
		private static XNode ToXml(HtmlNode node, string name)
		{
			if (node.NodeType == HtmlNodeType.Text)
				return new XText(HtmlEntity.DeEntitize(node.InnerText));
			XElement element = new XElement(name);
			// Of repeated attributes only the first is kept, and names that are not valid XML
			// names are dropped.
			foreach (HtmlAttribute a in node.Attributes.Where(a => a.Name != "xmlns" && XmlNameOk(a.Name)).GroupBy(a => a.Name).Select(g => g.First()))
				element.SetAttributeValue(a.Name, HtmlEntity.DeEntitize(a.Value));
			foreach (HtmlNode child in node.ChildNodes.Where(n => n.NodeType == HtmlNodeType.Text || n.NodeType == HtmlNodeType.Element && n.Name != "script" && XmlNameOk(n.Name)))
				element.Add(ToXml(child, child.Name.ToLowerInvariant()));
			return element;
		}

		private static bool XmlNameOk(string name)
		{
			// EncodeLocalName returns a valid name unchanged, so any change, as for a colon, a
			// space or a leading digit, marks the name as unusable.
			return name.Length > 0 && System.Xml.XmlConvert.EncodeLocalName(name) == name;
		}
	}
}
