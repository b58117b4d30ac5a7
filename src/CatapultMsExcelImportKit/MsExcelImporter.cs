using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using TELTATRO.CommonInterfacesKit;
using TELTATRO.CoreKit;

namespace TELTATRO.CatapultMsExcelImportKit
{
	/// <summary>
	/// Reads the XML files made of workbooks: &lt;Workbook Name&gt; holding &lt;Sheet Name&gt;, each with
	/// &lt;Row&gt; elements of &lt;Cell Style&gt; elements whose text is the cell's value.
	/// </summary>
	public class MsExcelImporter : IImporter
	{
		public UrlList SourceUrls { get; set; }

		/// <summary>The sheets that ImportAsync read, in the order of SourceUrls.</summary>
		public List<XElement> Sheets { get; } = new List<XElement>();

		public Task ImportAsync()
		{
			Sheets.Clear();
			Sheets.AddRange(SourceUrls.SelectMany(u => XElement.Load(u.ToFileSystemPath()).Elements("Sheet")));
			return Task.FromResult(0);
		}

		/// <summary>A sheet's name with its workbook's: "workbook/sheet".</summary>
		public static string NameOf(XElement sheet)
		{
			return sheet.Parent.Attribute("Name").Value + "/" + sheet.Attribute("Name").Value;
		}
	}
}
