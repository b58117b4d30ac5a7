using TELTATRO.CoreKit;

namespace TELTATRO.CatapultProjectKit
{
	/// <summary>An HTML import file (.flimphtml): HTML files and folders to import as topics.</summary>
	public class CatapultImportHtmlFile : CatapultImportFile
	{
		public const string Extension = "flimphtml";

		public CatapultImportHtmlFile(CatapultProject project) : base(project) { }

		/// <summary>The extensions of the HTML files that the imports read as topics.</summary>
		public static readonly StringList HtmlExtensions = FileExtensions.Union(FileExtensions.HtmlFile, "xhtml");

		public override StringList ImportFilesExtension { get { return HtmlExtensions; } }

		public UrlList Folders
		{
			get { return GetUrlList("Folders"); }
			set { SetUrlList("Folders", value); }
		}

		public bool ImportResources { get { return LookupAttributeBool("ImportResources", false); } }

		/// <summary>Where the resources go, relative to the project.</summary>
		public Url ResourceFolder
		{
			get { string s = LookupAttributeString("ResourcesFolder", ""); return s.Length == 0 ? null : new Url(s); }
		}
	}
}
