using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using TELTATRO.AppKit;
using TELTATRO.CatapultImportFileEditorKit;
using TELTATRO.CatapultProjectKit;
using TELTATRO.CoreKit;

namespace TELTATRO.CatapultImportEditorExample
{
	/// <summary>
	/// The host application's part: given an import file inside a project folder, it makes the project and the
	/// editor for the file's extension, opens the file and shows the editor in a window.
	/// </summary>
	public class ExampleApplication : TELTATRO.AppKit.Application
	{
		[STAThread]
		public static void Main(string[] args)
		{
			if (args.Length != 1)
			{
				Console.Error.WriteLine("usage: CatapultImportEditorExample <import file inside a project folder>");
				Environment.Exit(2);
			}
			Shared = new ExampleApplication();
			System.Windows.Forms.Application.Run(OpenWindow(new Url(Path.GetFullPath(args[0]))));
		}

		/// <summary>The editor for an import file's extension, on the project that holds the file; null for another file.</summary>
		public static CatapultImportFileEditor CreateEditor(Url url)
		{
			switch (url.GetExtension())
			{
				case CatapultImportHtmlFile.Extension: return new CatapultImportHtmlFileEditor(FindProject(url));
				case CatapultImportCatapultProjectFile.Extension: return new CatapultImportCatapultProjectFileEditor(FindProject(url));
				case CatapultImportDitaFile.Extension: return new CatapultImportDitaFileEditor(FindProject(url));
				case CatapultImportExcelFile.Extension: return new CatapultImportExcelFileEditor(FindProject(url));
				case CatapultImportFrameFile.Extension: return new CatapultImportFrameFileEditor(FindProject(url));
				case CatapultImportMarkdownFile.Extension: return new CatapultImportMarkdownFileEditor(FindProject(url));
				case CatapultImportConfluenceFile.Extension: return new Func<CatapultImportFileEditor>(() => new CatapultImportConfluenceFileEditor(FindProject(url)))(); // in a lambda: Mono, which has no WPF, cannot load this type
				case CatapultImportWordFile.Extension: return new CatapultImportWordFileEditor(FindProject(url));
				default: return null;
			}
		}

		/// <summary>The project whose folder, or a folder above it, holds the file.</summary>
		public static CatapultProject FindProject(Url file)
		{
			for (DirectoryInfo dir = new FileInfo(file.ToFileSystemPath()).Directory; dir != null; dir = dir.Parent)
			{
				string project = dir.GetFiles("*." + CatapultProject.Extension).Select(f => f.FullName).FirstOrDefault();
				if (project != null)
					return new CatapultProject(new Url(project));
			}
			throw new FileNotFoundException("No ." + CatapultProject.Extension + " file in a folder above " + file.ToUIString());
		}

		/// <summary>A window with the editor for an import file, or with the text of any other file.</summary>
		public static Form OpenWindow(Url url)
		{
			Form form = new Form { Text = url.GetFileNameAndExtension(), Width = 800, Height = 600 };
			CatapultImportFileEditor editor = CreateEditor(url);
			if (editor == null)
			{
				form.Controls.Add(new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill, Text = File.ReadAllText(url.ToFileSystemPath()) });
				return form;
			}
			Shared.CurrentProject = editor.Project;
			editor.Dock = DockStyle.Fill;
			form.Controls.Add(editor);
			editor.Init();
			editor.Open(url);
			if (editor.OpenPaneView() != null)
				ShowPaneView(form, editor);
			editor.OnOpenedAsync();
			form.Text = editor.TypeLabel + " - " + form.Text;
			// Files of the project renamed outside the application
			FileSystemWatcher watcher = new FileSystemWatcher(editor.Project.BaseUrl.ToFileSystemPath()) { IncludeSubdirectories = true, EnableRaisingEvents = true };
			watcher.Renamed += (s, e) => editor.BeginInvoke((Action)(() => editor.OnFileRenamedOutside(!Directory.Exists(e.FullPath) ? e
				: new RenamedEventArgs(e.ChangeType, watcher.Path, e.Name + Path.DirectorySeparatorChar, e.OldName + Path.DirectorySeparatorChar))));
			form.FormClosed += (s, e) => { watcher.Dispose(); editor.Close(); };
			return form;
		}

		/// <summary>The editor's WPF pane (tool bar, editor, footer) in the window; a method of its own, as Mono has no WPF.</summary>
		private static void ShowPaneView(Form form, CatapultImportFileEditor editor)
		{
			form.Controls.Add(new ElementHost { Dock = DockStyle.Fill, Child = (System.Windows.UIElement)editor.PaneView });
		}

		public override Task<bool> OnCommandAsync(CommandContext cc)
		{
			FileOpenThisFileCommand open = cc.Command as FileOpenThisFileCommand;
			if (open != null)
				OpenWindow(new Url(open.Url.ToFileSystemPath())).Show();
			return Task.FromResult(open != null);
		}
	}
}
