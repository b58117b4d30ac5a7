using TELTATRO.CoreKit;

namespace TELTATRO.CatapultProjectKit
{
	/// <summary>An Excel import file (.flimpexcel): workbooks whose sheets are imported as topics, one a sheet.</summary>
	public class CatapultImportExcelFile : CatapultImportFile
	{
		public const string Extension = "flimpexcel";

		public CatapultImportExcelFile(CatapultProject project) : base(project) { }

		public override StringList ImportFilesExtension { get { return new StringList { "xlsx" }; } }

		/// <summary>Whether each cell keeps its named cell style as its class.</summary>
		public bool PreserveSourceStyles { get { return LookupAttributeBool("PreserveSourceStyles", false); } }

		/// <summary>The sheets left out of the import, each "workbook/sheet".</summary>
		public StringList ExcludedSheets { get { return new StringList(LookupAttributeString("ExcludedSheets", ""), '|'); } }
	}
}
