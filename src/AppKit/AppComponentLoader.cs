using System.IO;
using System.Windows.Forms;
using TELTATRO.CoreKit;

namespace TELTATRO.AppKit
{
	/// <summary>Microsoft Word, through which Word documents are read.</summary>
	public interface IMsWordWrapper
	{
		/// <summary>True where Word can save WordML: Word 2003 (version 11) or later.</summary>
		bool IsMinimumWordMLVersionInstalled(IWin32Window owner);
		void Quit(bool saveChanges);
	}

	/// <summary>Loads the application's optional components.</summary>
	public static class AppComponentLoader
	{
		public static IMsWordWrapper TryLoadMsWordWrapper(bool dontUseWord)
		{
			return dontUseWord ? new NoWordWrapper() : new MsWordWrapper();
		}

		/// <summary>Needs no Word: the .docx files are read without it.</summary>
		private class NoWordWrapper : IMsWordWrapper
		{
			public virtual bool IsMinimumWordMLVersionInstalled(IWin32Window owner) => true;
			public void Quit(bool saveChanges) { }
		}

		/// <summary>Word in the folder that the setting Office/WordInstallFolder names, its Version in Word.ini.</summary>
		private class MsWordWrapper : NoWordWrapper
		{
			public override bool IsMinimumWordMLVersionInstalled(IWin32Window owner)
			{
				string folder = Registry.Shared.GetString("Office/WordInstallFolder", ""), version = new Registry(Path.Combine(folder, "Word.ini")).GetString("Version", "0");
				int major;
				return folder.Length > 0 && int.TryParse(version.Split('.')[0], out major) && major >= 11;
			}
		}
	}
}
