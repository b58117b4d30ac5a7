using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TELTATRO.CatapultImportWpfKit;
using TELTATRO.CatapultProjectKit;
using TELTATRO.CoreKit;

namespace TELTATRO.CatapultImportUserInterfaceKit
{
	/// <summary>Import settings through the editor's bag; paths relative to the import file.</summary>
	public abstract class ImportSettingsPageViewModel : PageViewModel<WizardViewModel>
	{
		protected ImportSettingsPageViewModel(WizardViewModel wizard, CatapultImportFile importFile, PropertyBag bag, string name, string title)
			: base(wizard, name, title)
		{
			ImportFile = importFile;
			Bag = bag;
		}

		public CatapultImportFile ImportFile { get; }
		public PropertyBag Bag { get; }
		/// <summary>
		/// The folder of SourceUrl, or of the document's BaseURI when SourceUrl is null. Stored
		/// paths are relative to it.
		/// </summary>
		private Url Folder => new Url(ImportFile.SourceUrl?.ToFileSystemPath() ?? ImportFile.Document.BaseURI).ToFolder();

		protected UrlList GetUrls(string key) => new UrlList(new StringList(Bag.GetString(key), '|').Select(s => Url.Resolve(Folder, s)));

		protected void SetUrls(string key, IEnumerable<Url> urls, string property)
		{
			// Stored relative to Folder, so GetUrls resolves them back against the same folder.
			Bag[key] = string.Join("|", urls.Select(u => u.MakeRelativeTo(Folder)));
			OnPropertyChanged(property);
		}
	}

	/// <summary>The source files (attribute SourceFiles); a change starts a scan.</summary>
	public class GeneralImportSettingsPageViewModel : ImportSettingsPageViewModel
	{
		public GeneralImportSettingsPageViewModel(WizardViewModel wizard, CatapultImportFile importFile, PropertyBag bag, string fileFilter)
			: base(wizard, importFile, bag, "General", "General")
		{
			FileFilter = fileFilter;
		}

		/// <summary>Such as "Markdown files|*.md".</summary>
		public string FileFilter { get; }
		public UrlList SourceFiles => GetUrls("attribute_SourceFiles");

		/// <summary>Text settings (attribute_&lt;key&gt;) that the page shows, labels by key; none unless added.</summary>
		public IDictionary<string, string> Fields { get; } = new Dictionary<string, string>();

		public string this[string key]
		{
			get => Bag.GetString("attribute_" + key, "");
			// "Item[]" is the property name that indexer bindings listen for.
			set { Bag["attribute_" + key] = value; OnPropertyChanged("Item[]"); }
		}

		/// <summary>
		/// Existing sources keep their order; Distinct drops added paths equal to a listed Url.
		/// </summary>
		public void AddSources(IEnumerable<string> paths) => SetSources(SourceFiles.Concat(paths.Select(p => new Url(p))).Distinct());
		public void RemoveSource(Url url) => SetSources(SourceFiles.Where(u => !u.Equals(url)));

		private void SetSources(IEnumerable<Url> urls)
		{
			SetUrls("attribute_SourceFiles", urls, "SourceFiles");
			// The scan is started but not awaited, and nothing scans when the wizard has no
			// importer.
			Wizard.Importer?.ScanSourceFilesAsync();
		}
	}

	/// <summary>The stylesheet that the topics link (attribute Stylesheet).</summary>
	public class StylesImportSettingsPageViewModel : ImportSettingsPageViewModel
	{
		public StylesImportSettingsPageViewModel(WizardViewModel wizard, CatapultImportFile importFile, PropertyBag bag)
			: base(wizard, importFile, bag, "Styles", "Styles") { }

		public UrlList Stylesheets => ImportFile.Project.CollectStylesheets();

		public string Stylesheet
		{
			// Only the first listed stylesheet; null when none is set.
			get => GetUrls("attribute_Stylesheet").FirstOrDefault()?.ToString();
			set => SetUrls("attribute_Stylesheet", new UrlList(value, '|'), "Stylesheet");
		}

		/// <summary>Whether a paragraph style of the importer's Styles starts a topic (attribute TopicStyles).</summary>
		public bool IsTopicBreaker(string style) => TopicStyles.Contains(style);

		/// <summary>
		/// Removing first keeps a single copy; turning a style on moves it to the end.
		/// </summary>
		public void SetTopicBreaker(string style, bool on)
		{
			StringList styles = TopicStyles;
			styles.Remove(style);
			if (on)
				styles.Add(style);
			Bag["attribute_TopicStyles"] = styles.Save("|");
		}

		private StringList TopicStyles => new StringList(Bag.GetString("attribute_TopicStyles"), '|');

		/// <summary>The element or class (h1, p.Note, .Term) that a style of a kind ("paragraph", "character") maps to.</summary>
		public string this[string kind, string style]
		{
			// Only a KeyValuePair value yields a mapping (its Key); anything else reads as "".
			get => Bag[kind + "-map_" + style] is KeyValuePair<string, string> to ? to.Key : "";
			set => Bag[kind + "-map_" + style] = value;
		}
	}

	/// <summary>On/off options (attribute_&lt;name&gt;), titles by name.</summary>
	public class AdvancedImportSettingsPageViewModel : ImportSettingsPageViewModel
	{
		public AdvancedImportSettingsPageViewModel(WizardViewModel wizard, CatapultImportFile importFile, PropertyBag bag, IDictionary<string, string> options)
			: base(wizard, importFile, bag, "AdvancedOptions", "Advanced Options")
		{
			Options = options;
		}

		public IDictionary<string, string> Options { get; }

		public bool this[string name]
		{
			// A missing or unreadable value reads as false.
			get => Value.GetBoolValue(Bag["attribute_" + name], false);
			set { Bag["attribute_" + name] = value; OnPropertyChanged("Item[]"); }
		}
	}

	/// <summary>Scans the General page's sources for files to import, for the import file.</summary>
	public abstract class ImporterViewModel : ViewModel
	{
		private bool mIsScanning;
		private int mScans;

		protected ImporterViewModel(GeneralImportSettingsPageViewModel general)
		{
			General = general;
		}

		public GeneralImportSettingsPageViewModel General { get; }

		/// <summary>Found by the last scan.</summary>
		public UrlList Files { get; private set; } = new UrlList();
		public bool IsScanning { get => mIsScanning; private set { mIsScanning = value; OnPropertyChanged("IsScanning"); } }

		/// <summary>The styles that the last scan found, by kind ("paragraph", "character"); none where a scan finds no styles.</summary>
		public Dictionary<string, StringList> Styles { get; protected set; } = new Dictionary<string, StringList>();

		/// <summary>A first scan.</summary>
		public Task InitAsync() => ScanSourceFilesAsync();

		/// <summary>Of overlapping scans, the last started wins.</summary>
		public async Task ScanSourceFilesAsync()
		{
			// Each scan takes the next number, and sources are read before the worker starts. If
			// scans 1 and 2 overlap, scan 1's result is dropped, and IsScanning stays true until
			// scan 2 ends, even if scan 2 throws.
			int scan = ++mScans;
			UrlList sources = General.SourceFiles;
			IsScanning = true;
			try
			{
				UrlList found = await Task.Run(() => Scan(sources));
				if (scan == mScans)
					Files = found;
			}
			finally
			{
				if (scan == mScans)
					IsScanning = false;
			}
		}

		/// <summary>Runs off the UI thread.</summary>
		protected abstract UrlList Scan(UrlList sources);

		/// <summary>Files found into the import file's Files, which the import reads.</summary>
		public virtual void UpdateImportDocument() => General.ImportFile.Files = Files;
	}
}
