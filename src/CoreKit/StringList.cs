using System;
using System.Collections.Generic;
using System.Linq;

namespace TELTATRO.CoreKit
{
	public class StringList : List<string>
	{
		public StringList() { }
		public StringList(IEnumerable<string> items) : base(items) { }
		public StringList(string list, char delimiter) : this(list, delimiter, false) { }

		/// <summary>Splits a delimited list; empty items are kept only when asked for.</summary>
		public StringList(string list, char delimiter, bool keepEmpty)
			: base((list ?? "").Split(delimiter).Where(s => keepEmpty || s.Length > 0)) { }

		public string Save(string delimiter) { return string.Join(delimiter, this); }
	}

	/// <summary>A list of values, such as style names, kept as a delimited string.</summary>
	public class ValueStringList : StringList
	{
		public ValueStringList(string list, char delimiter) : base(list, delimiter) { }
	}

	public static class Value
	{
		public static string GetStringValue(object value, string defValue = null)
		{
			return value == null ? defValue : value as string ?? value.ToString();
		}

		public static bool GetBoolValue(object value, bool defValue)
		{
			bool result;
			return value is bool ? (bool)value : bool.TryParse(GetStringValue(value), out result) ? result : defValue;
		}
	}

	/// <summary>Localized strings; without a translation the string given is used.</summary>
	public class StringManager
	{
		protected StringManager() { }
		public static string Get(Type type, int id, string s) { return s; }
		public static string Get(StringList langs, Type type, int id, string s) { return s; }
		public static string GetSL(Type type, int id, string s) { return s; }
	}

	public static class FileExtensions
	{
		public static readonly StringList HtmlFile = new StringList { "htm", "html" };

		public static StringList Union(StringList list, params string[] more)
		{
			return new StringList(list.Union(more));
		}
	}
}
