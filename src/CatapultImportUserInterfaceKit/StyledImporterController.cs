using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Linq;

namespace TELTATRO.CatapultImportUserInterfaceKit
{
	/// <summary>Imports paragraphs in named styles: a new topic at each one in a topic style; styles mapped or kept.</summary>
	public abstract class StyledImporterController : ImporterControllerBase
	{
		private readonly HashSet<string> mNames = new HashSet<string>();
		private string mTitle;
		private XElement mBody;

		protected StyledImporterController(IWin32Window owner) : base(owner) { }

		/// <summary>Starts the topics of a source, named after it.</summary>
		protected void BeginTopic(string title)
		{
			mTitle = title;
			mBody = new XElement("body");
		}

		/// <summary>Adds a paragraph; one in a topic style begins a topic named after it.</summary>
		protected void AddParagraph(XElement p, bool topicStyle)
		{
			if (topicStyle)
			{
				EndTopic();
				BeginTopic(p.Value);
			}
			mBody.Add(p);
		}

		/// <summary>Writes the topic, if it has paragraphs, as Content/&lt;title&gt;.htm, numbered where the name is taken.</summary>
		protected void EndTopic()
		{
			if (!mBody.HasElements)
				return;
			string name = mTitle.Trim().Length == 0 ? "Topic" : StyleClass(mTitle.Trim()), unique = name;
			for (int i = 2; !mNames.Add(unique); i++)
				unique = name + i;
			WriteTopic(Project.ContentFolder.AddFile(unique + ".htm"), mTitle, mBody);
		}

		/// <summary>The element for a source style: kept as class, else as mapped (h1, p.Note, .Note), else the one given.</summary>
		protected static XElement Format(string style, string mapped, bool preserve, string element)
		{
			string to = preserve ? "." + StyleClass(style) : string.IsNullOrEmpty(mapped) ? element : mapped;
			int dot = to.IndexOf('.');
			XElement e = new XElement(dot == 0 ? element : dot < 0 ? to : to.Substring(0, dot));
			if (dot >= 0)
				e.SetAttributeValue("class", to.Substring(dot + 1));
			return e;
		}
	}
}
