using System.Collections.Generic;
using System.Linq;

namespace TELTATRO.CoreKit
{
	/// <summary>The parts of a property's name, such as ("attribute", "SourceFiles").</summary>
	public class PropertyPath
	{
		private readonly string[] mParts;

		public PropertyPath(params string[] parts) { mParts = parts; }

		/// <summary>Splits a key at its first delimiter: the rest, a style name say, may hold the delimiter too.</summary>
		public static PropertyPath Parse(string key, string delimiter)
		{
			int i = key.IndexOf(delimiter);
			return i < 0 ? new PropertyPath(key) : new PropertyPath(key.Substring(0, i), key.Substring(i + delimiter.Length));
		}

		public string TryGetAt(int index) { return index < mParts.Length ? mParts[index] : null; }
		public string ToString(string delimiter) { return string.Join(delimiter, mParts); }
	}

	/// <summary>Named values, each key a PropertyPath joined with the delimiter.</summary>
	public class PropertyBag
	{
		protected readonly Dictionary<string, object> mValues = new Dictionary<string, object>();

		public PropertyBag(string delimiter) { Delimiter = delimiter; }

		public string Delimiter { get; private set; }
		public virtual IEnumerable<string> Keys { get { return mValues.Keys.ToList(); } }

		public virtual object this[string key]
		{
			get { object value; return mValues.TryGetValue(key, out value) ? value : null; }
			set { mValues[key] = value; }
		}

		public string GetString(string key, string defValue = null) { return Value.GetStringValue(this[key], defValue); }

		public Url GetUrl(string key, Url defValue)
		{
			string s = GetString(key);
			return string.IsNullOrEmpty(s) ? defValue : new Url(s);
		}
	}
}
