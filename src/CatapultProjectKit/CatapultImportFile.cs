using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;

namespace TELTATRO.CatapultProjectKit
{
	/// <summary>
	/// An import file: its settings live in its XML document, single values as attributes of the root
	/// element, lists as child elements; paths are written relative to the import file.
	/// </summary>
	public abstract class CatapultImportFile
	{
		private XmlDocument mDocument, mLoaded;

		protected CatapultImportFile(CatapultProject project)
		{
			Project = project;
			GeneratedFiles = new List<UrlTimeStamp>();
		}

		public CatapultProject Project { get; private set; }
		public IUrl SourceUrl { get; set; }
		public OperationManager OperationManager { get; set; }

		public XmlDocument Document
		{
			get { return mDocument; }
			set { mDocument = value; Recache(); }
		}

		/// <summary>The extensions of the source files that this kind of import reads; null where any file may be a source.</summary>
		public virtual StringList ImportFilesExtension { get { return null; } }

		/// <summary>The files that the last import made, with the time each was written.</summary>
		public List<UrlTimeStamp> GeneratedFiles { get; private set; }

		public UrlList Files
		{
			get { return GetUrlList("Files"); }
			set { SetUrlList("Files", value); }
		}

		public Url Stylesheet
		{
			get { string s = LookupAttributeString("Stylesheet", ""); return s.Length == 0 ? null : Url.Resolve(BaseFolder, s); }
			set { SetAttributeString("Stylesheet", value == null || value.IsEmpty ? null : value.MakeRelativeTo(BaseFolder)); }
		}

		protected Url BaseFolder
		{
			get { return new Url(SourceUrl != null ? SourceUrl.ToFileSystemPath() : mDocument.BaseURI).ToFolder(); }
		}

		protected XmlElement Root
		{
			get
			{
				if (mDocument.DocumentElement == null)
					mDocument.AppendChild(mDocument.CreateElement("CatapultImport"));
				return mDocument.DocumentElement;
			}
		}

		public string LookupAttributeString(string name, string defValue)
		{
			return Root.HasAttribute(name) ? Root.GetAttribute(name) : defValue;
		}

		public void SetAttributeString(string name, string value)
		{
			if (value == null) Root.RemoveAttribute(name);
			else Root.SetAttribute(name, value);
		}

		protected bool LookupAttributeBool(string name, bool defValue)
		{
			return Value.GetBoolValue(LookupAttributeString(name, null), defValue);
		}

		/// <summary>The child element of the root with this name; made when asked to.</summary>
		protected XmlElement GetList(string name, bool create)
		{
			XmlElement list = Root[name];
			if (list == null && create)
				list = (XmlElement)Root.AppendChild(mDocument.CreateElement(name));
			return list;
		}

		/// <summary>The texts of the items of a list element.</summary>
		protected IEnumerable<string> GetTexts(string name, string item)
		{
			XmlElement list = GetList(name, false);
			return list == null ? Enumerable.Empty<string>() : list.SelectNodes(item).Cast<XmlNode>().Select(n => n.InnerText);
		}

		protected void SetTexts(string name, string item, IEnumerable<string> texts)
		{
			XmlElement list = GetList(name, true);
			list.RemoveAll();
			foreach (string text in texts)
				list.AppendChild(mDocument.CreateElement(item)).InnerText = text;
		}

		protected UrlList GetUrlList(string name)
		{
			return new UrlList(GetTexts(name, "Url").Select(s => Url.Resolve(BaseFolder, s)));
		}

		protected void SetUrlList(string name, IEnumerable<Url> urls)
		{
			SetTexts(name, "Url", urls.Select(u => u.MakeRelativeTo(BaseFolder)));
		}

		/// <summary>The topic breaking styles of the Frame and Word imports.</summary>
		public StringList NewTopicStyles
		{
			get { return new StringList(GetTexts("TopicStyles", "Style")); }
			set { SetTexts("TopicStyles", "Style", value); }
		}

		/// <summary>Reads a list element's children &lt;Map Style="" To=""/&gt; into a style map.</summary>
		protected void GetMaps<T>(string name, Dictionary<string, T> map, Func<XmlElement, T> to)
		{
			map.Clear();
			foreach (XmlElement e in Root.SelectNodes(name + "/Map"))
				map[e.GetAttribute("Style")] = to(e);
		}

		/// <summary>Writes a list element afresh, a child &lt;Map Style="" To="" Type=""/&gt; for each map's values in that order.</summary>
		protected void SetMaps(string name, IEnumerable<string[]> maps)
		{
			XmlElement list = GetList(name, true);
			list.RemoveAll();
			foreach (string[] values in maps)
			{
				XmlElement e = (XmlElement)list.AppendChild(mDocument.CreateElement("Map"));
				for (int i = 0; i < values.Length; i++)
					e.SetAttribute(new[] { "Style", "To", "Type" }[i], values[i]);
			}
		}

		public virtual object GetDefaultValue(PropertyPath path, object defValue)
		{
			return defValue;
		}

		/// <summary>Reads again the values that are kept outside the document while it is edited.</summary>
		public virtual void Recache()
		{
			GeneratedFiles.Clear();
			XmlElement list = mDocument == null ? null : GetList("GeneratedFiles", false);
			if (list != null)
				foreach (XmlElement e in list.SelectNodes("Url"))
					GeneratedFiles.Add(new UrlTimeStamp(Url.Resolve(BaseFolder, e.InnerText), new DateTime(long.Parse(e.GetAttribute("Time")))));
			if (mDocument != mLoaded)
			{
				mLoaded = mDocument;
				LoadEdited();
			}
		}

		/// <summary>Reads the values edited outside the document, such as style maps: once a document, so that their edits last until WriteBack.</summary>
		protected virtual void LoadEdited() { }

		public void Update(XmlDocument document)
		{
			Document = document;
		}

		/// <summary>Writes the values kept outside the document back into it.</summary>
		protected virtual void WriteBack()
		{
			SetUrlList("GeneratedFiles", GeneratedFiles.Select(g => g.Url));
			var times = GetList("GeneratedFiles", true).SelectNodes("Url");
			for (int i = 0; i < times.Count; i++)
				((XmlElement)times[i]).SetAttribute("Time", GeneratedFiles[i].TimeStamp.Ticks.ToString());
		}

		public MemoryStream SaveToMemory()
		{
			WriteBack();
			MemoryStream stream = new MemoryStream();
			mDocument.Save(stream);
			stream.Position = 0;
			return stream;
		}

		public void Save()
		{
			File.WriteAllBytes(SourceUrl.ToFileSystemPath(), SaveToMemory().ToArray());
		}

		#region Links

		/// <summary>Points the paths in this file that name a renamed file or folder at its new name.</summary>
		public int RenameLinks(UrlList from, UrlList to)
		{
			int count = 0;
			foreach (XmlAttribute attribute in Root.Attributes)
			{
				string value = RenameLink(Url.Resolve(BaseFolder, attribute.Value), from, to, ref count);
				if (value != null)
					attribute.Value = new Url(value).MakeRelativeTo(BaseFolder);
			}
			foreach (XmlElement element in Root.SelectNodes("*/Url"))
			{
				string value = RenameLink(Url.Resolve(BaseFolder, element.InnerText), from, to, ref count);
				if (value != null)
					element.InnerText = new Url(value).MakeRelativeTo(BaseFolder);
			}
			if (count > 0)
				Recache();
			return count;
		}

		/// <summary>Renames the paths held by a bag's values, each a path or a '|' list of paths.</summary>
		public int RenameLinksInBag(PropertyBag bag, UrlList from, UrlList to)
		{
			int count = 0;
			foreach (string key in bag.Keys)
			{
				int before = count;
				var items = new StringList(Value.GetStringValue(bag[key], ""), '|', true)
					.Select(s => RenameLink(new Url(s), from, to, ref count) ?? s).ToList();
				if (count > before)
					bag[key] = string.Join("|", items);
			}
			return count;
		}

		private static string RenameLink(Url url, UrlList from, UrlList to, ref int count)
		{
			for (int i = 0; i < from.Count && i < to.Count; i++)
			{
				if (url.Equals(from[i]))
				{
					count++;
					return to[i].ToString();
				}
				if (from[i].IsPrefixOf(url))
				{
					count++;
					return to[i].ToFolder() + url.ToString().Substring(from[i].ToString().Length);
				}
			}
			return null;
		}

		#endregion
	}
}
