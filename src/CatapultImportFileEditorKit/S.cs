/*
 * Forwards each string lookup to StringManager, passing typeof(S) as the owning type along with
 * the numeric id and default text.
 */
using TELTATRO.CoreKit;

namespace TELTATRO.CatapultImportFileEditorKit
{
	internal abstract class S : StringManager
	{
		public static string Get(int id, string s)
		{
			return StringManager.Get(typeof(S), id, s);
		}

		public static string Get(StringList langs, int id, string s)
		{
			return StringManager.Get(langs, typeof(S), id, s);
		}


		public static string GetSL(int id, string s)
		{
			return StringManager.GetSL(typeof(S), id, s);
		}
	}
}
