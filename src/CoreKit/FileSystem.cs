/*
 * Lists the files under a folder through the single shared FileSystem instance.
 */
using System.IO;
using System.Linq;

namespace TELTATRO.CoreKit
{
	public enum FileTreeOperation { TreeFilesAndFolders }
	public enum HiddenAttributeOperation { DontReportHidden }

	public class FileSystem
	{
		public static readonly FileSystem Shared = new FileSystem();

		/// <summary>The files in a folder and its subfolders that match one of the patterns.</summary>
		public UrlList CollectFiles(Url folder, StringList patterns, FileTreeOperation tree, HiddenAttributeOperation hidden)
		{
			// Searches each pattern through all subfolders. Distinct keeps a file that matches two
			// patterns only once, hidden files and names starting with a dot are dropped, and the
			// results are sorted by full path.
			var files = patterns.SelectMany(p => Directory.GetFiles(folder.ToFileSystemPath(), p, SearchOption.AllDirectories))
				.Where(f => (File.GetAttributes(f) & FileAttributes.Hidden) == 0 && !Path.GetFileName(f).StartsWith("."))
				.Distinct().OrderBy(f => f);
			return new UrlList(files.Select(f => new Url(f)));
		}
	}
}
