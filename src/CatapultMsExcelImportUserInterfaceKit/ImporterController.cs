using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml.Linq;
using TELTATRO.CatapultImportUserInterfaceKit;
using TELTATRO.CatapultMsExcelImportKit;
using TELTATRO.CatapultProjectKit;
using TELTATRO.CoreKit;

namespace TELTATRO.CatapultMsExcelImportUserInterfaceKit
{
	/// <summary>The dialog that an Excel import works for.</summary>
	public interface IExcelImportDialog : IImportDialog
	{
		IUrl TempUrl { get; set; }
	}

	/// <summary>
	/// Imports Excel workbooks (.xlsx): ScanSourceFiles reads each into an XML file of its sheets and cells
	/// (see MsExcelImporter); Convert writes each sheet not excluded as a topic holding its cells as a table.
	/// </summary>
	public class ImporterController : ImporterControllerBase
	{
		private static readonly XNamespace M = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
		private static readonly XNamespace R = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";

		public ImporterController(IWin32Window owner) : base(owner) { }

		/// <summary>Reads each workbook listed into an XML file in TempFolder; false where one could not be read.</summary>
		public bool ScanSourceFiles()
		{
			Url folder = StartScan();
			bool read = true;
			foreach (Url source in SourceFiles)
			{
				try
				{
					Url xml = folder.AddFile(source.GetFileName() + ".xml");
					using (ZipArchive zip = new ZipArchive(File.OpenRead(source.ToFileSystemPath())))
						ReadWorkbook(zip, source.GetFileName()).Save(xml.ToFileSystemPath());
					XmlFiles.Add(xml);
				}
				catch (Exception)
				{
					read = false;
				}
			}
			return read;
		}

		private static string Text(XElement e)
		{
			return string.Concat(e.Descendants(M + "t").Select(t => t.Value));
		}

		private static XElement ReadWorkbook(ZipArchive zip, string name)
		{
			XElement book = Part(zip, "xl/workbook.xml");
			var targets = Part(zip, "xl/_rels/workbook.xml.rels").Elements().ToDictionary(r => (string)r.Attribute("Id"), r => (string)r.Attribute("Target"));
			List<string> strings = Part(zip, "xl/sharedStrings.xml")?.Elements(M + "si").Select(Text).ToList();
			// each cell format's named style
			XElement styles = Part(zip, "xl/styles.xml") ?? new XElement("none");
			string[] names = styles.Descendants(M + "cellXfs").Elements().Select(xf => styles.Descendants(M + "cellStyle")
				.Where(s => (string)s.Attribute("xfId") == ((string)xf.Attribute("xfId") ?? "0")).Select(s => (string)s.Attribute("name")).FirstOrDefault()).ToArray();
			// each cell format's being a date: built-in 14-22, or custom of d, m or y
			var custom = styles.Descendants(M + "numFmt").ToDictionary(n => (int)n.Attribute("numFmtId"), n => Regex.IsMatch(Regex.Replace((string)n.Attribute("formatCode"), "\\[.*?]|\".*?\"", ""), "[dmyDMY]"));
			bool[] dates = styles.Descendants(M + "cellXfs").Elements().Select(xf => (int?)xf.Attribute("numFmtId") ?? 0).Select(id => id >= 14 && id <= 22 || custom.TryGetValue(id, out bool date) && date).ToArray();
			return new XElement("Workbook", new XAttribute("Name", name), book.Descendants(M + "sheet").Select(sheet =>
			{
				string target = targets[(string)sheet.Attribute(R + "id")];
				XElement data = Part(zip, target.StartsWith("/") ? target.Substring(1) : "xl/" + target);
				return new XElement("Sheet", new XAttribute("Name", (string)sheet.Attribute("name")),
					data.Descendants(M + "row").Select(row => new XElement("Row", Cells(row, strings, names, dates))));
			}));
		}

		/// <summary>A row's cells, an empty one for each column skipped: shared and inline strings, TRUE/FALSE, dates, else the value as written.</summary>
		private static IEnumerable<XElement> Cells(XElement row, List<string> strings, string[] styles, bool[] dates)
		{
			int column = 0;
			foreach (XElement c in row.Elements(M + "c"))
			{
				int at = ((string)c.Attribute("r") ?? "").TakeWhile(char.IsLetter).Aggregate(0, (n, l) => n * 26 + l - 'A' + 1);
				for (column++; column < at; column++)
					yield return new XElement("Cell");
				string type = (string)c.Attribute("t"), value = (string)c.Element(M + "v");
				int style = (int?)c.Attribute("s") ?? 0;
				yield return new XElement("Cell", style < styles.Length && styles[style] != null ? new XAttribute("Style", styles[style]) : null,
					type == "s" ? strings[int.Parse(value)] : type == "inlineStr" ? Text(c.Element(M + "is")) : type == "b" ? (value == "1" ? "TRUE" : "FALSE")
					: style < dates.Length && dates[style] && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double serial) ? Date(serial) : value);
			}
		}

		/// <summary>A date serial as its date and time, or either alone.</summary>
		private static string Date(double serial)
		{
			return DateTime.FromOADate(serial).ToString(serial < 1 ? "HH:mm:ss" : serial % 1 == 0 ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
		}

		protected override void Convert()
		{
			ScanSourceFiles();
			CatapultImportExcelFile file = (CatapultImportExcelFile)ImportDocument;
			MsExcelImporter excel = new MsExcelImporter { SourceUrls = XmlFiles };
			excel.ImportAsync().Wait();
			foreach (XElement sheet in excel.Sheets.Where(s => !file.ExcludedSheets.Contains(MsExcelImporter.NameOf(s))))
			{
				string title = sheet.Attribute("Name").Value;
				XElement table = new XElement("table", sheet.Elements("Row").Select(r => new XElement("tr", r.Elements("Cell").Select(c => new XElement("td",
					file.PreserveSourceStyles ? c.Attributes("Style").Select(a => new XAttribute("class", StyleClass(a.Value))) : null, c.Value)))));
				Url target = Project.ContentFolder.AddFolder(sheet.Parent.Attribute("Name").Value).AddFile(title + ".htm");
				WriteTopic(target, title, new XElement("body", new XElement("h1", title), table));
			}
		}
	}
}
