using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CatapultImportEditorExample;
using TELTATRO.CatapultImportFileEditorKit;
using TELTATRO.CoreKit;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TELTATRO.CatapultImportFileEditorKit.Tests
{
	/// <summary>A project folder of its own for each test, the editor opened in it as the example does, and the user's answers.</summary>
	public class Fixture : IDisposable
	{
		/// <summary>
		/// A new folder per test, so files from one test never reach another.
		/// </summary>
		public readonly string Root = Path.Combine(Path.GetTempPath(), "catapult-tests", Guid.NewGuid().ToString("N"));
		public readonly List<string> Messages = new List<string>();
		public readonly Queue<DialogResult> Answers = new Queue<DialogResult>();
		private readonly List<Form> mForms = new List<Form>();

		static Fixture()
		{
			// Mono's TabControl throws on a focus message once its pages are gone (a window that a test disposed); unhandled, Mono closes every window.
			System.Windows.Forms.Application.ThreadException += (s, e) => { };
		}

		public Fixture()
		{
			// No message loop runs in a test: awaits go on where they are, not through one.
			WindowsFormsSynchronizationContext.AutoInstall = false;
			Write("Project/Project.flprj", "<CatapultProject />");
			Write("Project/Content/Resources/Stylesheets/Styles.css", "p { }");
			// Application.Shared and UserAlert.Show are process-wide and are set again for each
			// test. This is why tests run one at a time.
			TELTATRO.AppKit.Application.Shared = new ExampleApplication();
			// Every prompt is recorded. With no answer queued, the prompt gets OK.
			UserAlert.Show = (text, buttons) => { Messages.Add(text); return Answers.Count > 0 ? Answers.Dequeue() : DialogResult.OK; };
		}

		/// <summary>
		/// Ends in "/" so callers append relative paths by concatenation.
		/// </summary>
		public string ProjectFolder { get { return Path.Combine(Root, "Project") + "/"; } }

		public string Write(string path, string text)
		{
			string full = Path.Combine(Root, path);
			Directory.CreateDirectory(Path.GetDirectoryName(full));
			File.WriteAllText(full, text);
			return full;
		}

		public string Read(string path) { return File.ReadAllText(Path.Combine(Root, path)); }

		/// <summary>Opens an import file in a shown window, through the example.</summary>
		public T Open<T>(string importFile) where T : CatapultImportFileEditor
		{
			Form form = ExampleApplication.OpenWindow(new Url(Path.Combine(Root, importFile)));
			mForms.Add(form);
			form.Show();
			// The window must hold exactly one editor of type T.
			return form.Controls.OfType<T>().Single();
		}

		public static T Find<T>(Control parent, string name) where T : Control
		{
			return (T)parent.Controls.Find(name, true).Single();
		}

		public void Dispose()
		{
			// OpenForms also catches windows the editors opened themselves. Distinct keeps a form
			// from being disposed twice, and ToList copies the set before disposing changes it.
			foreach (Form form in mForms.Concat(System.Windows.Forms.Application.OpenForms.Cast<Form>()).Distinct().ToList())
				form.Dispose();
			Directory.Delete(Root, true);
		}
	}
}
