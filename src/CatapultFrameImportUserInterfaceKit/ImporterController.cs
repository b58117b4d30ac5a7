/*
 * Turns FrameMaker MIF sources into topics. ScanSourceFiles splits the existing sources into books
 * and MIF files by their first line. Convert then parses both through FrameImporter and starts a
 * topic per document, passing each text-flow paragraph to AddParagraph with a flag for whether its
 * PgfTag is in NewTopicStyles. Paragraph builds the p element with character spans and
 * cross-references, and gathers anchored tables that follow their paragraph.
 */
using System;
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
	public class ImporterController : StyledImporterController
	{
		/// <summary>
		/// Paragraph indexes its literal character string by a name's position here, so the two
		/// lists must keep the same order.
		/// </summary>
		private static readonly string[] CharNames = "Tab HardSpace SoftHyphen DiscHyphen HardHyphen NumberSpace ThinSpace EnSpace EmSpace EnDash EmDash Cent Pound Yen Dagger DoubleDagger Bullet".Split();
		private CatapultImportFrameFile mFile;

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
				BeginTopic((string)doc.Attribute("Name"));
				foreach (XElement para in doc.Elements("TextFlow").Elements("Para"))
				{
					// Tables anchored in this paragraph; they are added after it and never start a
					// topic.
					List<XElement> tables = new List<XElement>();
					AddParagraph(Paragraph(para, tables), mFile.NewTopicStyles.Contains((string)para.Element("PgfTag") ?? ""));
					tables.ForEach(t => AddParagraph(t, false));
				}
				EndTopic();
			}
			AddStylesToStylesheet(mFile.ImportStyles.Names);
		}

		/// <summary>A paragraph; the tables anchored in it (ATbl) go to tables.</summary>
		private XElement Paragraph(XElement para, List<XElement> tables)
		{
			// current receives text; outer is p or the current character span, and
			// cross-references attach to it.
			XElement p = Format(mFile.ParagraphStylesMap, (string)para.Element("PgfTag") ?? "", "p"), outer = p, current = p;
			foreach (XElement e in para.Elements("ParaLine").Elements())
			{
				string ftag = (string)e.Element("FTag"), name = e.Name.LocalName;
				if (name == "String")
					current.Add((string)e);
				else if (name == "Font" && ftag != null)
				{
					// An empty FTag returns to p, while a non-empty one opens a new span directly
					// on p, so spans never nest.
					outer = current = ftag.Length == 0 ? p : Format(mFile.CharacterStyleMap, ftag, "span");
					if (current != p)
						p.Add(current);
				}
				else if (name == "XRef")
					outer.Add(current = Format(mFile.XRefStylesMap, (string)e.Element("XRefName"), "a"));
				else if (name == "XRefEnd")
					current = outer;
				else if (name == "Char" && (string)e == "HardReturn")
					current.Add(new XElement("br"));
				else if (name == "Char" && CharNames.Contains((string)e))
					current.Add("\t\u00a0\u00ad\u00ad\u2011\u2007\u2009\u2002\u2003–—¢£¥†‡•"[Array.IndexOf(CharNames, (string)e)]);
				else if (name == "ATbl")
					tables.Add(new XElement("table", para.Ancestors().Last().Elements("Tbls").Elements("Tbl").Where(t => (string)t.Element("TblID") == (string)e).Elements().Elements("Row")
						.Select(r => new XElement("tr", r.Elements("Cell").Select(c => new XElement("td", c.Elements("CellContent").Elements("Para").Select(cp => Paragraph(cp, tables))))))));
			}
			return p;
		}

		private XElement Format(Dictionary<string, string> map, string style, string element)
		{
			string to;
			// A style not in the map leaves to null before the other Format overload is called.
			map.TryGetValue(style, out to);
			return Format(style, to, mFile.PreserveSourceStyles, element);
		}
	}
}
