// Stand-in for a Confluence server: serves the spaces and pages given to it over HTTP on 127.0.0.1, to one user.
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace TELTATRO.Stubs
{
	/// <summary>
	/// GET rest/api/space lists the spaces (XML), rest/api/space/{key}/content the pages of one, rest/api/content/{id}
	/// is a page as HTML; 401 without the user name and password by HTTP Basic authentication.
	/// </summary>
	public class ConfluenceServer : IDisposable
	{
		private readonly HttpListener mListener = new HttpListener();
		private readonly string mAuthorization;
		private readonly (string Space, string Id, string Title, string Body)[] mPages;

		public ConfluenceServer(string user, string password, params (string Space, string Id, string Title, string Body)[] pages)
		{
			mAuthorization = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password));
			mPages = pages;
			TcpListener free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			Address = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
			free.Stop();
			mListener.Prefixes.Add(Address);
			mListener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		/// <summary>Such as http://127.0.0.1:port/.</summary>
		public string Address { get; }

		private void Serve()
		{
			try
			{
				while (true)
				{
					HttpListenerContext context = mListener.GetContext();
					string answer = context.Request.Headers["Authorization"] == mAuthorization ? Answer(context.Request.Url.AbsolutePath.Split('/')) : null;
					context.Response.StatusCode = answer != null ? 200 : context.Request.Headers["Authorization"] == mAuthorization ? 404 : 401;
					byte[] bytes = Encoding.UTF8.GetBytes(answer ?? "");
					context.Response.ContentType = "text/html; charset=utf-8";
					context.Response.OutputStream.Write(bytes, 0, bytes.Length);
					context.Response.Close();
				}
			}
			catch (HttpListenerException) { } // closed
		}

		/// <summary>The answer to a path ("", "rest", "api", ...); null for none.</summary>
		private string Answer(string[] path)
		{
			string what = string.Join("/", path.Skip(3).Select((p, i) => i == 1 ? "*" : p));
			if (what == "space")
				return new XElement("spaces", mPages.Select(p => p.Space).Distinct().Select(k => new XElement("space", new XAttribute("key", k)))).ToString();
			if (what == "space/*/content")
				return new XElement("pages", mPages.Where(p => p.Space == path[4]).Select(p => new XElement("page", new XAttribute("id", p.Id), new XAttribute("title", p.Title)))).ToString();
			return mPages.Where(p => what == "content/*" && p.Id == path[4])
				.Select(p => "<html><head><title>" + WebUtility.HtmlEncode(p.Title) + "</title></head><body>" + p.Body + "</body></html>").FirstOrDefault();
		}

		public void Dispose()
		{
			mListener.Close();
		}
	}
}
