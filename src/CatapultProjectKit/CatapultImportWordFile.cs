using System.Collections.Generic;
using System.Linq;
using StyleMap = System.Collections.Generic.Dictionary<string, System.Collections.Generic.KeyValuePair<string, string>>;

namespace TELTATRO.CatapultProjectKit
{
	/// <summary>A style map entry, made with PreserveSourceStyles off or on.</summary>
	public enum StyleMappingType { Map, Preserve }

	/// <summary>A Word import file (.flimp); each style map is kept as children &lt;Map Style="" To="" Type="Map|Preserve"/&gt;.</summary>
	public class CatapultImportWordFile : CatapultImportFile
	{
		public const string Extension = "flimp";
		private readonly Dictionary<string, StyleMap> mMaps = new[] { "ParagraphStylesMap", "CharacterStylesMap" }.ToDictionary(n => n, n => new StyleMap());

		public CatapultImportWordFile(CatapultProject project) : base(project) { }

		/// <summary>Source style: (mapped style, StyleMappingType).</summary>
		public StyleMap ParagraphStylesMap => mMaps["ParagraphStylesMap"];
		public StyleMap CharacterStylesMap => mMaps["CharacterStylesMap"];
		public bool PreserveSourceStyles => LookupAttributeBool("PreserveSourceStyles", false);

		/// <summary>Reads the maps of a new document.</summary>
		protected override void LoadEdited()
		{
			foreach (var map in mMaps)
				GetMaps(map.Key, map.Value, e => new KeyValuePair<string, string>(e.GetAttribute("To"), e.GetAttribute("Type")));
		}

		protected override void WriteBack()
		{
			base.WriteBack();
			foreach (var map in mMaps)
				SetMaps(map.Key, map.Value.Select(p => new[] { p.Key, p.Value.Key, p.Value.Value }));
		}
	}
}
