using System.Collections.Generic;
using System.Linq;
using System.Xml;
using TELTATRO.CoreKit;

namespace TELTATRO.CatapultProjectKit
{
	/// <summary>A FrameMaker import file (.flimpfm); the style maps are kept as children &lt;Map Style="" To=""/&gt;.</summary>
	public class CatapultImportFrameFile : CatapultImportFile
	{
		public const string Extension = "flimpfm";
		private readonly Dictionary<string, Dictionary<string, string>> mMaps = new[] { "ParagraphStylesMap", "CharacterStyleMap", "XRefStylesMap" }
			.ToDictionary(n => n, n => new Dictionary<string, string>());

		public CatapultImportFrameFile(CatapultProject project) : base(project) { }

		public Dictionary<string, string> ParagraphStylesMap { get { return mMaps["ParagraphStylesMap"]; } }
		public Dictionary<string, string> CharacterStyleMap { get { return mMaps["CharacterStyleMap"]; } }
		public Dictionary<string, string> XRefStylesMap { get { return mMaps["XRefStylesMap"]; } }
		public ImportStyles ImportStyles { get; private set; }
		public bool PreserveSourceStyles { get { return LookupAttributeBool("PreserveSourceStyles", false); } }

		public StringList NewTopicStyles
		{
			get { return new StringList(GetTexts("TopicStyles", "Style")); }
			set { SetTexts("TopicStyles", "Style", value); }
		}

		/// <summary>Reads the maps and ImportStyles of a new document.</summary>
		protected override void LoadEdited()
		{
			foreach (var map in mMaps)
			{
				map.Value.Clear();
				foreach (XmlElement e in Root.SelectNodes(map.Key + "/Map"))
					map.Value[e.GetAttribute("Style")] = e.GetAttribute("To");
			}
			ImportStyles = new ImportStyles(GetList("ImportStyles", false)?.OuterXml);
		}

		protected override void WriteBack()
		{
			base.WriteBack();
			foreach (var map in mMaps)
			{
				XmlElement list = GetList(map.Key, true);
				list.RemoveAll();
				foreach (var pair in map.Value.Where(p => !string.IsNullOrEmpty(p.Value)))
				{
					XmlElement e = (XmlElement)list.AppendChild(Document.CreateElement("Map"));
					e.SetAttribute("Style", pair.Key);
					e.SetAttribute("To", pair.Value);
				}
			}
			Root.RemoveChild(GetList("ImportStyles", true));
			Root.AppendChild(Document.ImportNode(ImportStyles.XmlDocument.DocumentElement, true));
		}
	}
}
