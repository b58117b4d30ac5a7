using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml.Linq;
using TELTATRO.AppKit;
using TELTATRO.CatapultHtmlImportUserInterfaceKit;
using TELTATRO.CatapultImportUserInterfaceKit;
using TELTATRO.CatapultImportWpfKit;
using TELTATRO.CatapultProjectKit;
using TELTATRO.CoreKit;

namespace TELTATRO.CatapultConfluenceImportUserInterfaceKit
{
	/// <summary>
	/// Confluence import pages: General (server, user name, password), WorkspaceSelection and AdvancedOptions.
	/// The editor shows every page, whatever the skip flags say.
	/// </summary>
	public class ConfluenceImportWizardViewModel : WizardViewModel
	{
		public ConfluenceImportWizardViewModel(CatapultImportConfluenceFile importFile, PropertyBag bag, bool skipWorkspaceSelectionPage, bool skipGettingMoreContentPage, bool skipAdvancedOptionsPage)
		{
			Pages.Add(new GeneralImportSettingsPageViewModel(this, importFile, bag, null)
			{
				Fields = { { "ServerAddress", "Server" }, { "Username", "User name" }, { "Password", "Password" } }
			});
			Pages.Add(new ConfluenceSelectContentPageViewModel(this, importFile, bag));
			Pages.Add(new AdvancedImportSettingsPageViewModel(this, importFile, bag,
				new Dictionary<string, string> { { "ImportLinkedHtmlFiles", "Import also the pages that they link to" } }));
		}
	}

	/// <summary>The server's spaces and the pages of the one shown; the pages chosen, by id, are the import file's Files.</summary>
	public class ConfluenceSelectContentPageViewModel : ImportSettingsPageViewModel
	{
		private string mSpace;

		public ConfluenceSelectContentPageViewModel(WizardViewModel wizard, CatapultImportConfluenceFile importFile, PropertyBag bag)
			: base(wizard, importFile, bag, "WorkspaceSelection", "Workspace Selection") { }

		public List<string> Spaces { get; private set; } = new List<string>();

		/// <summary>The title of each page of Space, by id.</summary>
		public Dictionary<string, string> Contents { get; private set; } = new Dictionary<string, string>();

		/// <summary>Lists the server's spaces.</summary>
		public void Connect()
		{
			// Spaces are keyed by their space key, which is also the value kept.
			Spaces = Read("space", "key", "key").Keys.ToList();
			OnPropertyChanged("Spaces");
		}

		public string Space
		{
			get => mSpace;
			set
			{
				mSpace = value;
				// Reads the server at once, on the caller's thread, each time the space is set.
				Contents = Read("content?spaceKey=" + value + "&type=page", "id", "title");
				OnPropertyChanged("Contents");
			}
		}

		/// <summary>
		/// The ids of the chosen pages are the file names of the URLs in the bag's
		/// attribute_SourceFiles.
		/// </summary>
		private IEnumerable<string> Chosen => GetUrls("attribute_SourceFiles").Select(u => u.GetFileNameAndExtension());

		/// <summary>Whether the page with this id is imported.</summary>
		public bool this[string id]
		{
			get => Chosen.Contains(id);
			set
			{
				// The id is removed and added again only when true, so it is never listed twice;
				// choosing 1 in "1|2" gives "2|1".
				Bag["attribute_SourceFiles"] = string.Join("|", Chosen.Where(c => c != id).Concat(value ? new[] { id } : new string[0]));
				// Item[] is the name WPF bindings use for the indexer, so every this[id] binding
				// is read again.
				OnPropertyChanged("Item[]");
			}
		}

		/// <summary>Every batch of the results, from start 0 until a batch has no next link.</summary>
		private Dictionary<string, string> Read(string path, string key, string value)
		{
			try
			{
				var read = new Dictionary<string, string>();
				XElement batch;
				using (var client = new ConfluenceClient((CatapultImportConfluenceFile)ImportFile))
					do
						foreach (XElement e in (batch = client.Read(path + (path.Contains("?") ? "&" : "?") + "start=" + read.Count)).Element("results").Elements())
							read[(string)e.Element(key)] = (string)e.Element(value);
					while (batch.Element("_links")?.Element("next") != null);
				return read;
			}
			catch (WebException e)
			{
				ConfluenceClient.Report(e);
				return new Dictionary<string, string>();
			}
		}
	}

	/// <summary>Reads the REST API (rest/api/...) of the import file's server as its user, by HTTP Basic authentication; JSON as XML.</summary>
	public class ConfluenceClient : WebClient
	{
		private readonly string mApi;

		public ConfluenceClient(CatapultImportConfluenceFile file)
		{
			// A server address with or without a trailing slash gives a single slash before
			// rest/api/.
			mApi = file.ServerAddress.TrimEnd('/') + "/rest/api/";
			// HTTP Basic credentials are the Base64 of the UTF-8 "user:password", sent with every
			// request of this client.
			Headers[HttpRequestHeader.Authorization] = "Basic " + System.Convert.ToBase64String(Encoding.UTF8.GetBytes(file.Username + ":" + file.Password));
		}

		public XElement Read(string path)
		{
			// The JSON reader exposes each JSON member as an XML element, so results and _links
			// are read as elements; Max quotas stop large pages from being cut off.
			using (var json = JsonReaderWriterFactory.CreateJsonReader(DownloadData(mApi + path), System.Xml.XmlDictionaryReaderQuotas.Max))
				return XElement.Load(json);
		}

		/// <summary>Tells the user why the server could not be read, such as wrong credentials.</summary>
		public static void Report(WebException e) => new UserAlert().ReportException("Confluence: " + e.Message);
	}

	/// <summary>
	/// Fetches the chosen pages (with ImportLinkedHtmlFiles, also those they link to) as HTML files into TempFolder,
	/// then imports these through the HTML import; a page's link to another fetched page becomes a link to its topic, any other
	/// to the page on the server. A linked page that the server lacks is left out.
	/// </summary>
	public class ConfluenceImporterController : HtmlImporterController
	{
		/// <summary>
		/// Group 1 is the whole href value; group 2 is the digits of pageId.
		/// </summary>
		private static readonly Regex PageLink = new Regex("href=\"([^\"]*pageId=(\\d+)[^\"]*)\"");

		public ConfluenceImporterController() : base(null) { }

		public override async Task ImportAsync()
		{
			try
			{
				// Fetched off the UI thread; a WebException is reported and the HTML import does
				// not run.
				await Task.Run(() => Fetch());
			}
			catch (WebException e)
			{
				ConfluenceClient.Report(e);
				return;
			}
			await base.ImportAsync();
		}

		private void Fetch()
		{
			var file = (CatapultImportConfluenceFile)ImportDocument;
			var pages = new Dictionary<string, string>();
			var chosen = SourceFiles.Select(u => u.GetFileNameAndExtension()).ToList();
			// Read breadth first; pages also serves as the set of ids already read.
			var ids = new Queue<string>(chosen);
			using (var client = new ConfluenceClient(file))
				while (ids.Count > 0)
				{
					string id = ids.Dequeue();
					if (pages.ContainsKey(id))
						continue;
					XElement page;
					try
					{
						page = client.Read("content/" + id + "?expand=body.view");
					}
					catch (WebException e) when (!chosen.Contains(id) && (e.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.NotFound)
					{
						continue;
					}
					// The title is HTML-encoded; the body is inserted as the server gave it.
					pages[id] = "<html><head><title>" + WebUtility.HtmlEncode((string)page.Element("title")) + "</title></head><body>" + (string)page.Element("body").Element("view").Element("value") + "</body></html>";
					if (file.ImportLinkedHtmlFiles)
						foreach (Match link in PageLink.Matches(pages[id]))
							ids.Enqueue(link.Groups[2].Value);
				}
			Directory.CreateDirectory(TempFolder.ToFileSystemPath());
			// The fetched files replace the page ids, so the base import reads these files.
			SourceFiles = new UrlList(pages.Select(page =>
			{
				Url url = new Url(TempFolder.ToFileSystemPath()).AddFile(page.Key + ".htm");
				File.WriteAllText(url.ToFileSystemPath(), PageLink.Replace(page.Value,
					link => "href=\"" + (pages.ContainsKey(link.Groups[2].Value) ? link.Groups[2].Value + ".htm" : new System.Uri(new System.Uri(file.ServerAddress), link.Groups[1].Value).AbsoluteUri) + "\""));
				return url;
			}));
		}
	}
}
