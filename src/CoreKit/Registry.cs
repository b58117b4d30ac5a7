/*
 * Reads settings from a key=value file anew on each lookup, so changes to the file show at the
 * next call.
 */
using System;
using System.IO;
using System.Linq;

namespace TELTATRO.CoreKit
{
	/// <summary>Settings, lines of key=value in a file; Shared's is the file that TELTATRO_SETTINGS names, else ~/.teltatro/settings.ini.</summary>
	public class Registry
	{
		public static readonly Registry Shared = new Registry(null);
		private readonly string mFile;

		public Registry(string file)
		{
			mFile = file;
		}

		public string GetString(string key, string defValue)
		{
			// A null file, as with Shared, is resolved at each call, so a changed environment
			// variable applies at once.
			string file = mFile ?? Environment.GetEnvironmentVariable("TELTATRO_SETTINGS")
				?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".teltatro", "settings.ini");
			string line = File.Exists(file) ? File.ReadLines(file).FirstOrDefault(l => l.StartsWith(key + "=")) : null;
			// The first line starting with "key=" wins. For key "A", the line "A= x " gives "x",
			// and a missing file or key gives defValue.
			return line == null ? defValue : line.Substring(key.Length + 1).Trim();
		}

		public bool GetBool(string key, bool defValue)
		{
			// A missing key, or any text that bool.TryParse rejects, gives defValue.
			return Value.GetBoolValue(GetString(key, null), defValue);
		}
	}
}
