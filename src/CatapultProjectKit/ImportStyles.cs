/*
 * Wraps an XmlDocument of style names. The constructor and Load parse the given XML, Names reads
 * each Style's Name attribute, and ToXml builds such XML from a list of names.
 */
using System.Linq;
using System.Xml;
using TELTATRO.CoreKit;

namespace TELTATRO.CatapultProjectKit
{
	/// <summary>The styles of the sources that an import adds to the stylesheet, kept as XML: &lt;ImportStyles&gt;&lt;Style Name=""/&gt;.</summary>
	public class ImportStyles
	{
		public ImportStyles(string xml)
		{
			Load(xml);
		}

		public XmlDocument XmlDocument { get; private set; }

		public StringList Names
		{
			get { return new StringList(XmlDocument.SelectNodes("/ImportStyles/Style/@Name").Cast<XmlNode>().Select(n => n.Value)); }
		}

		public void Load(string xml)
		{
			XmlDocument = new XmlDocument();
			// A null or empty string yields an empty ImportStyles root, so a file without that
			// element still loads.
			XmlDocument.LoadXml(string.IsNullOrEmpty(xml) ? "<ImportStyles />" : xml);
		}

		public static string ToXml(StringList names)
		{
			XmlDocument doc = new XmlDocument();
			XmlElement root = (XmlElement)doc.AppendChild(doc.CreateElement("ImportStyles"));
			foreach (string name in names)
				((XmlElement)root.AppendChild(doc.CreateElement("Style"))).SetAttribute("Name", name);
			return doc.OuterXml;
		}
	}
}
