using System.IO;
using TELTATRO.CoreKit;

namespace TELTATRO.FramePluginKit
{
	/// <summary>The FrameMaker installation that the setting FrameMaker/InstallFolder names, and Catapult's plugin in its Plugins folder.</summary>
	public class FramePlugin
	{
		private readonly string mFolder = Registry.Shared.GetString("FrameMaker/InstallFolder", "");

		private string PluginPath { get { return Path.Combine(mFolder, "Plugins", "CatapultPlugin.txt"); } }

		/// <summary>The Version of the installation's FrameMaker.ini; null where there is none.</summary>
		public string LookupHighestFrameMakerVersion()
		{
			return mFolder.Length == 0 ? null : new Registry(Path.Combine(mFolder, "FrameMaker.ini")).GetString("Version", null);
		}

		public bool CheckFrameMakerPluginInstalled()
		{
			return File.Exists(PluginPath);
		}

		/// <summary>Copies the plugin that ships with Catapult into the Plugins folder; throws where it can't.</summary>
		public void InstallFrameMakerPlugin()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(PluginPath));
			using (Stream plugin = typeof(FramePlugin).Assembly.GetManifestResourceStream("CatapultPlugin.txt"))
			using (Stream file = File.Create(PluginPath))
				plugin.CopyTo(file);
		}
	}
}
