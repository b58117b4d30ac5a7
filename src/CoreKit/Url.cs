/*
 * Holds file and folder locations as text with forward slashes, where a trailing '/' marks a
 * folder. Native separators come back only when the file system is touched or a path is shown. Url
 * builds paths through ToFolder and AddFile, resolves and relativises them against folders, and
 * compares them as exact text. UrlList adds duplicate-free adding and lookup by extension over
 * Urls, and UrlTimeStamp pairs a Url with a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace TELTATRO.CoreKit
{
	public enum UrlParseOptions { Default }

	/// <summary>A location that a document or an editor can be opened from.</summary>
	public interface IUrl
	{
		string ToUIString();
		string ToFileSystemPath();
		string GetFileNameAndExtension();
		DateTime GetLastWriteTime();
		IUrl ToFolder();
	}

	/// <summary>A file or folder path, absolute or relative; a folder path ends with '/'.</summary>
	public class Url : IUrl
	{
		private readonly string mPath;

		public Url(string path) : this(path, UrlParseOptions.Default, UriKind.RelativeOrAbsolute) { }

		public Url(string path, UrlParseOptions options, UriKind kind)
		{
			path = path ?? "";
			// "file:" URIs become local paths before slashes are normalised, so the equality and
			// prefix tests work on plain paths.
			if (path.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
				path = new Uri(path).LocalPath;
			mPath = path.Replace('\\', '/');
		}

		public bool IsFolderPath { get { return mPath.EndsWith("/"); } }
		public bool IsAbsolute { get { return Path.IsPathRooted(mPath); } }
		public bool IsEmpty { get { return mPath.Length == 0; } }
		public string Scheme { get { int i = mPath.IndexOf(':'); return IsAbsolute ? "file" : i > 1 ? mPath.Substring(0, i) : ""; } }
		public string NormalizedPlainPath { get { return mPath; } }

		/// <summary>
		/// Reuses AddFile and then forces exactly one trailing '/', so both "x" and "x/" give a
		/// folder Url.
		/// </summary>
		public Url AddFolder(string name) { return new Url(AddFile(name).mPath.TrimEnd('/') + "/"); }

		public Url AddFile(string name)
		{
			// Leading slashes are stripped from the name because Path.Combine would otherwise drop
			// the folder in favour of a rooted name.
			string path = Path.Combine(ToFolder().mPath, name.Replace('\\', '/').TrimStart('/'));
			if (Path.IsPathRooted(path))
				path = Path.GetFullPath(path).TrimEnd('/') + (name.EndsWith("/") ? "/" : "");
			return new Url(path);
		}

		public Url ToFolder()
		{
			if (IsFolderPath) return this;
			int i = mPath.LastIndexOf('/');
			// A path without any '/' has no folder part and yields an empty Url, while "a/b.txt"
			// yields "a/".
			return new Url(i < 0 ? "" : mPath.Substring(0, i + 1));
		}

		IUrl IUrl.ToFolder() { return ToFolder(); }

		public string GetFileNameAndExtension() { return Path.GetFileName(mPath.TrimEnd('/')); }
		public string GetFileName() { return Path.GetFileNameWithoutExtension(mPath.TrimEnd('/')); }
		public string GetExtension() { return Path.GetExtension(mPath).TrimStart('.').ToLowerInvariant(); }
		public string ToFileSystemPath() { return mPath.Replace('/', Path.DirectorySeparatorChar); }
		public string ToUIString() { return ToFileSystemPath(); }
		public DateTime GetLastWriteTime() { return File.GetLastWriteTime(ToFileSystemPath()); }
		public bool DoesFileExist() { return File.Exists(ToFileSystemPath()); }
		public bool DoesDirectoryExist() { return Directory.Exists(ToFileSystemPath()); }
		/// <summary>
		/// The test is ordinal text only, so case differences or unresolved ".." segments make it
		/// fail.
		/// </summary>
		public bool IsPrefixOf(Url url) { return url != null && IsFolderPath && url.mPath.StartsWith(mPath, StringComparison.Ordinal); }

		/// <summary>This path written relative to a folder, with ".." where it lies outside it.</summary>
		public string MakeRelativeTo(Url folder)
		{
			if (!IsAbsolute || folder == null || !folder.IsAbsolute) return mPath;
			// '%' is escaped first so Uri does not read it as an existing escape, and
			// UnescapeDataString restores it. ToFolder makes the base end in '/' so that its last
			// segment counts as a folder.
			Uri rel = new Uri(folder.ToFolder().mPath.Replace("%", "%25")).MakeRelativeUri(new Uri(mPath.Replace("%", "%25")));
			return Uri.UnescapeDataString(rel.OriginalString);
		}

		/// <summary>A path relative to a folder made absolute; an absolute one is returned as it is.</summary>
		public static Url Resolve(Url folder, string path)
		{
			Url url = new Url(path);
			// An empty path stays empty instead of turning into the folder itself.
			return url.IsAbsolute || folder == null || url.IsEmpty ? url : folder.AddFile(path);
		}

		public static Url GenerateTemporaryDirectory(IUrl parent, string prefix)
		{
			// The new folder is named as the prefix, an underscore and the first eight hex digits
			// of a new Guid.
			Url url = new Url(parent.ToFileSystemPath()).AddFolder(prefix + "_" + Guid.NewGuid().ToString("N").Substring(0, 8));
			Directory.CreateDirectory(url.ToFileSystemPath());
			return url;
		}

		public static StringList ExtensionListToPatternList(StringList extensions)
		{
			return new StringList(extensions.Select(e => "*." + e));
		}

		public override string ToString() { return mPath; }
		/// <summary>
		/// Equality is exact, case-sensitive text, so Contains and AddUnique in UrlList treat "A/b"
		/// and "a/b" as different.
		/// </summary>
		public override bool Equals(object obj) { return obj is Url && ((Url)obj).mPath == mPath; }
		public override int GetHashCode() { return mPath.GetHashCode(); }
	}

	public class UrlList : List<Url>
	{
		public UrlList() { }
		public UrlList(IEnumerable<Url> urls) : base(urls) { }
		public UrlList(string url) { Add(new Url(url)); }
		public UrlList(string list, char delimiter) : this(new StringList(list, delimiter)) { }
		public UrlList(StringList list) : base(list.Select(s => new Url(s))) { }

		public bool AddUnique(Url url)
		{
			if (Contains(url)) return false;
			Add(url);
			return true;
		}

		public Url FindFileWithExtensionIn(StringList extensions)
		{
			// GetExtension gives the extension lowercased and without its dot, and that text is
			// what is looked up in the list.
			return this.FirstOrDefault(u => extensions.Contains(u.GetExtension()));
		}

		public string ToString(string delimiter) { return string.Join(delimiter, this); }
	}

	public class UrlTimeStamp
	{
		public UrlTimeStamp(Url url, DateTime timeStamp) { Url = url; TimeStamp = timeStamp; }
		public Url Url { get; }
		public DateTime TimeStamp { get; }
	}
}
