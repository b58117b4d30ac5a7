using System.Threading.Tasks;
using System.Windows.Forms;
using TELTATRO.CoreKit;

namespace TELTATRO.AppKit
{
	/// <summary>A command of the tool bar or of a page; the editor handles it, or hands it up to the host.</summary>
	public abstract class Command
	{
		public static void AddSeparatorTo(ToolStrip strip)
		{
			strip.Items.Add(new ToolStripSeparator());
		}

		public void AddTo(Editor editor, ToolStrip strip)
		{
			ToolStripButton button = new ToolStripButton(GetType().Name) { Name = GetType().Name, Tag = this };
			button.Click += async (s, e) =>
			{
				try { await CommandRouter.TryInvoke(editor, editor, this, null); }
				catch (System.Exception x) { editor.UA.ReportException(x.Message); }
			};
			strip.Items.Add(button);
		}
	}

	public class FileSaveCommand : Command { }

	public class FileOpenThisFileCommand : Command
	{
		public FileOpenThisFileCommand(IUrl url) { Url = url; }
		public IUrl Url { get; private set; }
	}

	public class CommandContext
	{
		public CommandContext(Command command)
		{
			Command = command;
			Enabled = true;
			Caption = command.GetType().Name;
		}

		public Command Command { get; private set; }
		public bool Enabled { get; set; }
		public string Caption { get; set; }
		public string MenuCaption { get; set; }
		public string ToolTipText { get; set; }
	}

	public static class CommandRouter
	{
		/// <summary>The editor that a control belongs to, through the dialogs' callers and the controls' parents.</summary>
		public static Editor FindEditor(Control c)
		{
			while (c != null && !(c is Editor))
				c = (c as Dialog)?.Caller ?? c.Parent;
			return c as Editor;
		}

		/// <summary>Lets the editor handle the command, else the host application.</summary>
		public static async Task<bool> TryInvoke(Editor editor, Control sender, Command command, object parameter)
		{
			CommandContext cc = new CommandContext(command);
			if (editor != null && await editor.OnCommandAsync(cc))
				return true;
			return await Application.Shared.OnCommandAsync(cc);
		}
	}

	/// <summary>The host application, as the editors see it; the host sets Shared to its own.</summary>
	public partial class Application
	{
		public static Application Shared { get; set; } = new Application();

		public object CurrentProject { get; set; }

		/// <summary>Holds back the host's redrawing while files are changed in bulk.</summary>
		public virtual void SuspendUpdate() { }
		public virtual void ResumeUpdate() { }

		/// <summary>Handles a command that no editor did, such as FileOpenThisFileCommand.</summary>
		public virtual Task<bool> OnCommandAsync(CommandContext cc)
		{
			return Task.FromResult(false);
		}
	}

	public static class DpiScaleHelper
	{
		public static int GetScaledIntX(int x)
		{
			using (var g = System.Drawing.Graphics.FromHwnd(System.IntPtr.Zero))
				return (int)(x * g.DpiX / 96f);
		}
	}
}
