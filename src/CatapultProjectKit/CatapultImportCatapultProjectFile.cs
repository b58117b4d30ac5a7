using TELTATRO.CoreKit;

namespace TELTATRO.CatapultProjectKit
{
	/// <summary>A Catapult project import file (.flimpfl): another project's .flprj (Files) whose Content/ files are imported.</summary>
	public class CatapultImportCatapultProjectFile : CatapultImportFile
	{
		public const string Extension = "flimpfl";

		public CatapultImportCatapultProjectFile(CatapultProject project) : base(project) { }

		/// <summary>Files that an import made and the user has since deleted: later imports leave them out.</summary>
		public UrlList ExcludedFiles
		{
			get { return GetUrlList("ExcludedFiles"); }
			set { SetUrlList("ExcludedFiles", value); }
		}

		/// <summary>Which topics to import by their condition tags, such as "include[Default.Web] exclude[Default.Print]".</summary>
		public string ConditionTagExpression { get { return LookupAttributeString("ConditionTagExpression", ""); } }
	}
}
