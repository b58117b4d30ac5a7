using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Linq;
using TELTATRO.CatapultProjectKit;
using TELTATRO.CommonInterfacesKit;
using TELTATRO.CoreKit;

namespace TELTATRO.CatapultImportUserInterfaceKit
{
	/// <summary>
	/// What every importer shares: Convert writes the topics into TempTargetFolder; ImportAsync copies them
	/// into RealTargetFolder, deletes what the last import made and this one did not, records the files made
	/// in OutputFiles and saves the import file.
	/// </summary>
	public abstract class ImporterControllerBase : IImporter
	{
		protected ImporterControllerBase(IWin32Window owner)
		{
		}

		public bool DeleteOld { get; set; }
		public List<UrlTimeStamp> OutputFiles { get; set; }
		public CatapultImportFile ImportDocument { get; set; }
		public Url PrimaryCss { get; set; }
		public UrlList SourceFiles { get; set; }
		public CatapultProject Project { get; set; }
		public Url RealTargetFolder { get; set; }
		public IUrl TempFolder { get; set; }
		public Url TempTargetFolder { get; set; }

		/// <summary>The XML files that a scan made in TempFolder, one a source read.</summary>
		public UrlList XmlFiles { get; private set; }

		/// <summary>Starts a scan of the sources (Word, Excel): no XML files yet; TempFolder, made.</summary>
		protected Url StartScan()
		{
			XmlFiles = new UrlList();
			Directory.CreateDirectory(TempFolder.ToFileSystemPath());
			return new Url(TempFolder.ToFileSystemPath());
		}

		/// <summary>A part of a zip (.docx, .xlsx) as XML; null where it has none.</summary>
		protected static XElement Part(ZipArchive zip, string name)
		{
			using (Stream s = zip.GetEntry(name)?.Open())
				return s == null ? null : XElement.Load(s);
		}

		/// <summary>Writes the topics and other files of the import under TempTargetFolder.</summary>
		protected abstract void Convert();

		public virtual async Task ImportAsync()
		{
			OutputFiles = OutputFiles ?? ImportDocument.GeneratedFiles;
			RealTargetFolder = RealTargetFolder ?? Project.BaseUrl;
			TempTargetFolder = TempTargetFolder ?? Url.GenerateTemporaryDirectory(Project.TempFolder, "Project");
			await Task.Run(() => Convert());

			string temp = TempTargetFolder.ToFileSystemPath();
			var made = new List<UrlTimeStamp>();
			foreach (string file in Directory.GetFiles(temp, "*", SearchOption.AllDirectories))
			{
				Url target = RealTargetFolder.AddFile(file.Substring(temp.Length));
				Directory.CreateDirectory(target.ToFolder().ToFileSystemPath());
				File.Copy(file, target.ToFileSystemPath(), true);
				made.Add(new UrlTimeStamp(target, target.GetLastWriteTime()));
			}
			Directory.Delete(temp, true);

			if (DeleteOld)
				foreach (UrlTimeStamp old in OutputFiles.Where(o => !made.Any(m => m.Url.Equals(o.Url)) && o.Url.DoesFileExist()))
					File.Delete(old.Url.ToFileSystemPath());
			OutputFiles.Clear();
			OutputFiles.AddRange(made);
			ImportDocument.Save();
		}

		/// <summary>Where a file that the import puts at a place in the project is written first, its folder made.</summary>
		protected string TempPathOf(Url target)
		{
			Url url = TempTargetFolder.AddFile(target.MakeRelativeTo(RealTargetFolder));
			Directory.CreateDirectory(url.ToFolder().ToFileSystemPath());
			return url.ToFileSystemPath();
		}

		/// <summary>Adds to PrimaryCss a rule for each style class that it does not have yet.</summary>
		protected void AddStylesToStylesheet(StringList names)
		{
			if (PrimaryCss == null || !PrimaryCss.DoesFileExist())
				return;
			string css = File.ReadAllText(PrimaryCss.ToFileSystemPath());
			foreach (string name in names.Select(n => "." + StyleClass(n)).Where(n => !css.Contains(n + " ")))
				css += "\n" + name + " { }";
			File.WriteAllText(PrimaryCss.ToFileSystemPath(), css);
		}

		/// <summary>The class name under which a source style is kept in a topic.</summary>
		public static string StyleClass(string style)
		{
			return string.Concat(style.Select(c => char.IsLetterOrDigit(c) || c == '-' ? c : '_'));
		}

		/// <summary>Writes an XHTML topic, bound for a place in the project, that links PrimaryCss.</summary>
		protected void WriteTopic(Url target, string title, XElement body)
		{
			XElement head = new XElement("head", new XElement("title", title));
			if (PrimaryCss != null)
				head.Add(new XElement("link", new XAttribute("href", PrimaryCss.MakeRelativeTo(target.ToFolder())),
					new XAttribute("rel", "stylesheet"), new XAttribute("type", "text/css")));
			new XDocument(new XElement("html", head, body)).Save(TempPathOf(target));
		}
	}
}
