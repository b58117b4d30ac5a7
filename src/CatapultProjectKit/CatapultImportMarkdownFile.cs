using TELTATRO.CoreKit;

namespace TELTATRO.CatapultProjectKit
{
	/// <summary>Markdown import file: .md files chosen (attribute SourceFiles), found at the last scan (Files).</summary>
	public class CatapultImportMarkdownFile : CatapultImportFile
	{
		public const string Extension = "flimpmd";

		public CatapultImportMarkdownFile(CatapultProject project) : base(project) { }

		public override StringList ImportFilesExtension { get { return new StringList { "md" }; } }

		/// <summary>Markdig's extensions (tables, ...), else CommonMark.</summary>
		public bool UseAdvancedExtensions { get { return LookupAttributeBool("UseAdvancedExtensions", false); } }
	}
}
