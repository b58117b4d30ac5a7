using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using TELTATRO.CatapultFrameImportKit;
using TELTATRO.CatapultImportUserInterfaceKit;
using TELTATRO.CatapultProjectKit;
using TELTATRO.CoreKit;

namespace TELTATRO.CatapultFrameImportUserInterfaceKit
{
	public interface IFrameImportDialog : IImportDialog
	{
		IUrl TempUrl { get; set; }
	}

	/// <summary>Imports MIF files and books as topics in Content/, a new one at each paragraph in a NewTopicStyles style, named after it.</summary>
	public class ImporterController : ImporterControllerBase
	{
		private CatapultImportFrameFile mFile;
		private readonly HashSet<string> mNames = new HashSet<string>();

		public ImporterController(IWin32Window owner) : base(owner) { }

		public UrlList MifFiles { get; private set; }
		public UrlList MifBookFiles { get; private set; }

		/// <summary>Sorts the sources that exist into MIF files and MIF books; false where there is none.</summary>
		public bool ScanSourceFiles()
		{
			MifFiles = new UrlList();
			MifBookFiles = new UrlList();
			foreach (Url url in SourceFiles.Where(u => u.DoesFileExist()))
				(File.ReadLines(url.ToFileSystemPath()).FirstOrDefault()?.StartsWith("<Book") == true ? MifBookFiles : MifFiles).Add(url);
			return MifFiles.Count + MifBookFiles.Count > 0;
		}

		protected override void Convert()
		{
			mFile = (CatapultImportFrameFile)ImportDocument;
			ScanSourceFiles();
			FrameImporter importer = new FrameImporter { SourceUrls = MifFiles, MifBooks = MifBookFiles };
			importer.ImportAsync();
			foreach (XElement doc in importer.Documents)
			{
				string title = (string)doc.Attribute("Name");
				XElement body = new XElement("body");
				foreach (XElement para in doc.Elements("TextFlow").Elements("Para"))
				{
					string tag = (string)para.Element("PgfTag") ?? "";
					XElement p = Format(mFile.ParagraphStylesMap, tag, "p"), outer = p, current = p;
					foreach (XElement e in para.Elements("ParaLine").Elements())
					{
						string ftag = (string)e.Element("FTag"), name = e.Name.LocalName;
						if (name == "String")
							current.Add((string)e);
						else if (name == "Font" && ftag != null)
						{
							outer = current = ftag.Length == 0 ? p : Format(mFile.CharacterStyleMap, ftag, "span");
							if (current != p)
								p.Add(current);
						}
						else if (name == "XRef")
							outer.Add(current = Format(mFile.XRefStylesMap, (string)e.Element("XRefName"), "a"));
						else if (name == "XRefEnd")
							current = outer;
					}
					if (mFile.NewTopicStyles.Contains(tag))
					{
						Write(title, body);
						body = new XElement("body");
						title = p.Value;
					}
					body.Add(p);
				}
				Write(title, body);
			}
			AddStylesToStylesheet(mFile.ImportStyles.Names);
		}

		private void Write(string title, XElement body)
		{
			if (!body.HasElements)
				return;
			string name = title.Trim().Length == 0 ? "Topic" : StyleClass(title.Trim()), unique = name;
			for (int i = 2; !mNames.Add(unique); i++)
				unique = name + i;
			WriteTopic(Project.ContentFolder.AddFile(unique + ".htm"), title, body);
		}

		/// <summary>The element for a source style: as mapped (h1, p.Note or .Note), else the one given, with PreserveSourceStyles classed by the style.</summary>
		private XElement Format(Dictionary<string, string> map, string style, string element)
		{
			string to;
			if (mFile.PreserveSourceStyles)
				to = "." + StyleClass(style);
			else if (!map.TryGetValue(style, out to) || string.IsNullOrEmpty(to))
				to = element;
			int dot = to.IndexOf('.');
			XElement e = new XElement(dot == 0 ? element : dot < 0 ? to : to.Substring(0, dot));
			if (dot >= 0)
				e.SetAttributeValue("class", to.Substring(dot + 1));
			return e;
		}
	}
}
