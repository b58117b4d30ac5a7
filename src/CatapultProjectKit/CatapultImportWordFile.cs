using System.Collections.Generic;
using System.Linq;
using System.Xml;
using TELTATRO.CoreKit;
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

		public StringList NewTopicStyles
		{
			get { return new StringList(GetTexts("TopicStyles", "Style")); }
			set { SetTexts("TopicStyles", "Style", value); }
		}

		/// <summary>Reads the maps of a new document.</summary>
		protected override void LoadEdited()
		{
			foreach (var map in mMaps)
			{
				map.Value.Clear();
				foreach (XmlElement e in Root.SelectNodes(map.Key + "/Map"))
					map.Value[e.GetAttribute("Style")] = new KeyValuePair<string, string>(e.GetAttribute("To"), e.GetAttribute("Type"));
			}
		}

		protected override void WriteBack()
		{
			base.WriteBack();
			foreach (var map in mMaps)
			{
				XmlElement list = GetList(map.Key, true);
				list.RemoveAll();
				foreach (var pair in map.Value)
				{
					XmlElement e = (XmlElement)list.AppendChild(Document.CreateElement("Map"));
					e.SetAttribute("Style", pair.Key);
					e.SetAttribute("To", pair.Value.Key);
					e.SetAttribute("Type", pair.Value.Value);
				}
			}
		}
	}
}
