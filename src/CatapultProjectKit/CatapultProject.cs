using System.IO;
using TELTATRO.CoreKit;

namespace TELTATRO.CatapultProjectKit
{
	/// <summary>A Catapult project: a folder with one .flprj file, its topics and stylesheets under Content/.</summary>
	public class CatapultProject
	{
		public const string Extension = "flprj";

		public CatapultProject(Url projectFile)
		{
			BaseUrl = projectFile.ToFolder();
		}

		public Url BaseUrl { get; private set; }
		public Url ContentFolder { get { return BaseUrl.AddFolder("Content"); } }

		/// <summary>The project's scratch folder, made when it is first asked for.</summary>
		public Url TempFolder
		{
			get
			{
				Url url = BaseUrl.AddFolder("Temporary");
				Directory.CreateDirectory(url.ToFileSystemPath());
				return url;
			}
		}

		public UrlList CollectStylesheets()
		{
			if (!ContentFolder.DoesDirectoryExist())
				return new UrlList();
			return FileSystem.Shared.CollectFiles(ContentFolder, Url.ExtensionListToPatternList(CatapultCssFile.ExtensionList),
				FileTreeOperation.TreeFilesAndFolders, HiddenAttributeOperation.DontReportHidden);
		}
	}

	public static class CatapultCssFile
	{
		public static readonly StringList ExtensionList = new StringList { "css" };
	}
}
