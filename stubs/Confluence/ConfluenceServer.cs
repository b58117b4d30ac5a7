// Stand-in for a Confluence server: serves the spaces and pages given to it over HTTP on 127.0.0.1, to one user.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace TELTATRO.Stubs
{
	/// <summary>
	/// Confluence's REST API as JSON: GET rest/api/space lists the spaces, rest/api/content?spaceKey=KEY the pages of one, each
	/// in batches (start=N); rest/api/content/{id} is a page with its body.view; 401 without the user name and password by HTTP Basic authentication.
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
					string answer = context.Request.Headers["Authorization"] == mAuthorization ? Answer(context.Request) : null;
					context.Response.StatusCode = answer != null ? 200 : context.Request.Headers["Authorization"] == mAuthorization ? 404 : 401;
					byte[] bytes = Encoding.UTF8.GetBytes(answer ?? "");
					context.Response.ContentType = "application/json; charset=utf-8";
					context.Response.OutputStream.Write(bytes, 0, bytes.Length);
					context.Response.Close();
				}
			}
			catch (HttpListenerException) { } // closed
		}

		/// <summary>The answer to a request (rest/api/...); null for none.</summary>
		private string Answer(HttpListenerRequest request)
		{
			string what = request.Url.AbsolutePath.Substring("/rest/api/".Length);
			if (what == "space")
				return Results(request, mPages.Select(p => p.Space).Distinct().Select(k => "\"key\":" + Quote(k) + ",\"name\":" + Quote(k)));
			if (what == "content")
				return Results(request, mPages.Where(p => p.Space == request.QueryString["spaceKey"]).Select(p => "\"id\":" + Quote(p.Id) + ",\"title\":" + Quote(p.Title)));
			// Gives body.view whether or not the request asks for it. Confluence leaves the body
			// out unless expand=body.view is given.
			return mPages.Where(p => what == "content/" + p.Id)
				.Select(p => "{\"id\":" + Quote(p.Id) + ",\"title\":" + Quote(p.Title) + ",\"body\":{\"view\":{\"value\":" + Quote(p.Body) + "}}}").FirstOrDefault();
		}

		/// <summary>At most Limit results a batch, from the request's start; a next link while more follow.</summary>
		public int Limit { get; set; } = 25;

		private string Results(HttpListenerRequest request, IEnumerable<string> items)
		{
			// Any limit in the query is ignored here, and the Limit property sets the batch size.
			// Confluence honours a limit parameter.
			int start = int.Parse(request.QueryString["start"] ?? "0");
			string query = Regex.Replace(request.Url.Query.TrimStart('?'), "(^|&)start=\\d+", "");
			string next = items.Count() > start + Limit ? ",\"_links\":{\"next\":" + Quote(request.Url.AbsolutePath + "?" + query + (query.Length > 0 ? "&" : "") + "start=" + (start + Limit)) + "}" : "";
			return "{\"results\":[" + string.Join(",", items.Skip(start).Take(Limit).Select(i => "{" + i + "}")) + "]" + next + "}";
		}

		private static string Quote(string text) => "\"" + Regex.Replace(text, "[\"\\\\\\x00-\\x1f]", c => "\\u" + ((int)c.Value[0]).ToString("x4")) + "\"";

		public void Dispose()
		{
			mListener.Close();
		}

		/// <summary>Serves, until Enter, to user args[0] with password args[1], the folder args[2]: in a folder a space, in a file {id}.htm a page.</summary>
		public static void Main(string[] args)
		{
			using (var server = new ConfluenceServer(args[0], args[1], Directory.GetDirectories(args[2]).SelectMany(space => Directory.GetFiles(space, "*.htm").Select(page =>
			{
				string html = File.ReadAllText(page);
				return (Path.GetFileName(space), Path.GetFileNameWithoutExtension(page), WebUtility.HtmlDecode(Regex.Match(html, "<title>(.*?)</title>").Groups[1].Value),
					Regex.Match(html, "<body[^>]*>(.*)</body>", RegexOptions.Singleline).Groups[1].Value);
			})).ToArray()))
			{
				Console.WriteLine("Server address: " + server.Address + " (Enter stops)");
				Console.ReadLine();
			}
		}
	}
}
