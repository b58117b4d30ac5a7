/*
 * Keeps the three FrameMaker style maps and ImportStyles outside the XML document while it is
 * edited. LoadEdited fills them when a new document is set, and WriteBack, run by SaveToMemory
 * before saving, puts them back as list elements.
 */
using System.Collections.Generic;
using System.Linq;

namespace TELTATRO.CatapultProjectKit
{
	/// <summary>A FrameMaker import file (.flimpfm); the style maps are kept as children &lt;Map Style="" To=""/&gt;.</summary>
	public class CatapultImportFrameFile : CatapultImportFile
	{
		public const string Extension = "flimpfm";
		/// <summary>
		/// Holds one dictionary for each map, keyed by its list element's name, so LoadEdited and
		/// WriteBack treat all three alike.
		/// </summary>
		private readonly Dictionary<string, Dictionary<string, string>> mMaps = new[] { "ParagraphStylesMap", "CharacterStyleMap", "XRefStylesMap" }
			.ToDictionary(n => n, n => new Dictionary<string, string>());

		public CatapultImportFrameFile(CatapultProject project) : base(project) { }

		public Dictionary<string, string> ParagraphStylesMap { get { return mMaps["ParagraphStylesMap"]; } }
		public Dictionary<string, string> CharacterStyleMap { get { return mMaps["CharacterStyleMap"]; } }
		public Dictionary<string, string> XRefStylesMap { get { return mMaps["XRefStylesMap"]; } }
		public ImportStyles ImportStyles { get; private set; }
		public bool PreserveSourceStyles { get { return LookupAttributeBool("PreserveSourceStyles", false); } }

		/// <summary>Reads the maps and ImportStyles of a new document.</summary>
		protected override void LoadEdited()
		{
			foreach (var map in mMaps)
				GetMaps(map.Key, map.Value, e => e.GetAttribute("To"));
			ImportStyles = new ImportStyles(GetList("ImportStyles", false)?.OuterXml);
		}

		protected override void WriteBack()
		{
			base.WriteBack();
			foreach (var map in mMaps)
				SetMaps(map.Key, map.Value.Where(p => !string.IsNullOrEmpty(p.Value)).Select(p => new[] { p.Key, p.Value }));
			// The old ImportStyles element is made if absent and then removed, and the edited copy
			// is appended. It therefore always ends up as the root's last child.
			Root.RemoveChild(GetList("ImportStyles", true));
			Root.AppendChild(Document.ImportNode(ImportStyles.XmlDocument.DocumentElement, true));
		}
	}
}
