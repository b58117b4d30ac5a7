/*
 * An editor of one XML file: a UserControl with a tool bar of commands. The host calls Init once
 * and then Open, which loads the XmlDocument, starts a new OperationManager and calls OnOpened.
 * PropertiesEditor uses OnOpened to build a PropertiesDialog whose LazyPropertyBag is bound to
 * this editor; SetProperty and TryGetProperty read and write root attributes. An Application.Idle
 * handler refreshes each tool bar item through OnUpdateCommand, and clicks reach OnCommandAsync
 * through CommandRouter. UserAlert keeps the message set by Format or ReportException for its
 * later Show calls.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using TELTATRO.CoreKit;

namespace TELTATRO.AppKit
{
	/// <summary>An editor of one file, shown by the host application in a window or a pane.</summary>
	public abstract partial class Editor : UserControl
	{
		/// <summary>
		/// The tool strip is added to Controls only by Init.
		/// </summary>
		private readonly ToolStrip mToolStrip = new ToolStrip { Name = "mToolStrip", Dock = DockStyle.Top };

		protected Editor()
		{
			// Both exist before the first Open; Open replaces OperationManager.
			UA = new UserAlert();
			OperationManager = new OperationManager();
		}

		public abstract string RegistryRoot { get; }
		public virtual string TypeLabel { get { return GetType().Name; } }
		public XmlDocument Document { get; private set; }
		public IUrl CurrentUrl { get; private set; }
		public DateTime OpenTime { get; set; }
		public bool HideExtension { get; set; }
		public Image SmallTypeImage { get; set; }
		public string HelpSystemCSHID { get; set; }
		public UserAlert UA { get; private set; }
		public OperationManager OperationManager { get; private set; }
		public ToolStrip ToolStrip { get { return mToolStrip; } }

		/// <summary>The editor that holds this one, or this one.</summary>
		public Editor RootEditor { get { return CommandRouter.FindEditor(Parent) ?? this; } }

		public object GetCurrentProject()
		{
			return Application.Shared.CurrentProject;
		}

		protected Image LoadSmallImageForExtension(string extension)
		{
			return SystemIcons.WinLogo.ToBitmap();
		}

		/// <summary>Builds the tool bar; the host calls it once, before the first Open.</summary>
		public virtual void Init()
		{
			// Each call adds the items and the Idle handler again. Dispose removes the handler, so
			// the static Idle event stops updating the disposed editor.
			BuildStandardToolStripItems(mToolStrip);
			Controls.Add(mToolStrip);
			System.Windows.Forms.Application.Idle += OnIdle;
		}

		private void OnIdle(object sender, EventArgs e)
		{
			UpdateCommands();
		}

		protected override void Dispose(bool disposing)
		{
			System.Windows.Forms.Application.Idle -= OnIdle;
			base.Dispose(disposing);
		}

		protected virtual void BuildStandardToolStripItems(ToolStrip strip)
		{
			new FileSaveCommand().AddTo(this, strip);
		}

		/// <summary>Shows each tool bar command's state as OnUpdateCommand gives it.</summary>
		public void UpdateCommands()
		{
			// Only items whose Tag is a Command, as AddTo sets it; separators are skipped. A
			// command that OnUpdateCommand leaves alone keeps the defaults: enabled, with its type
			// name as caption.
			foreach (ToolStripItem item in mToolStrip.Items.Cast<ToolStripItem>().Where(i => i.Tag is Command))
			{
				CommandContext cc = new CommandContext((Command)item.Tag);
				OnUpdateCommand(cc);
				item.Text = cc.Caption;
				item.ToolTipText = cc.ToolTipText;
				item.Enabled = cc.Enabled;
			}
		}

		#region IO

		public void Open(IUrl url)
		{
			// The file is loaded into a local first, so if Load throws, Document and CurrentUrl
			// still hold the previous file.
			XmlDocument document = new XmlDocument();
			document.Load(url.ToFileSystemPath());
			Document = document;
			CurrentUrl = url;
			OpenTime = url.GetLastWriteTime();
			// A new manager, so the dirty state of the previous file does not carry over.
			OperationManager = new OperationManager();
			// Runs after Document and CurrentUrl are set, so overrides can read them.
			OnOpened();
		}

		public virtual bool Reopen(IUrl url)
		{
			Open(url);
			return true;
		}

		protected virtual void OnOpened() { }

		/// <summary>The host calls it when the editor's window is closed.</summary>
		public void Close()
		{
			OnClosed(EventArgs.Empty);
		}

		protected virtual void OnClosed(EventArgs e) { }

		public virtual MemoryStream SaveToMemory(IUrl url)
		{
			MemoryStream stream = new MemoryStream();
			Document.Save(stream);
			stream.Position = 0;
			return stream;
		}

		public void Save()
		{
			// Commits the value being typed before the document is written.
			EndEditing();
			File.WriteAllBytes(CurrentUrl.ToFileSystemPath(), SaveToMemory(CurrentUrl).ToArray());
			// Refreshed after the write, so it matches the saved file's time.
			OpenTime = CurrentUrl.GetLastWriteTime();
			OperationManager.MarkSaved();
		}

		public bool HasChangesToSave()
		{
			return OperationManager.IsDirty;
		}

		public virtual bool ValidateInput()
		{
			return true;
		}

		/// <summary>Commits the value that the user is typing.</summary>
		public virtual void EndEditing()
		{
			Validate();
		}

		public virtual void OnFileRenamedOutside(RenamedEventArgs e)
		{
			// Only an exact, case-sensitive match of the old path moves CurrentUrl.
			if (CurrentUrl != null && CurrentUrl.ToFileSystemPath() == e.OldFullPath)
				CurrentUrl = new Url(e.FullPath);
		}

		public virtual void OnMainThreadFileSetEvent(FileSetEventArgs e)
		{
			// Sources and Targets are parallel lists; for example, with sources [a, b], targets
			// [a2, b2] and current b, CurrentUrl becomes b2. The bound check guards a shorter
			// Targets list.
			int i = e.Sources.IndexOf(CurrentUrl as Url);
			if (e.Action == FileSetAction.Rename && i >= 0 && i < e.Targets.Count)
				CurrentUrl = e.Targets[i];
		}

		#endregion

		#region Commands

		public virtual bool OnUpdateCommand(CommandContext cc)
		{
			// Any other command leaves cc untouched and reports false.
			if (!(cc.Command is FileSaveCommand))
				return false;
			cc.Caption = cc.ToolTipText = "Save";
			cc.Enabled = HasChangesToSave();
			return true;
		}

		public virtual Task<bool> OnCommandAsync(CommandContext cc)
		{
			if (cc.Command is FileSaveCommand)
				Save();
			// True tells CommandRouter that the command was handled, so the host is not asked.
			return Task.FromResult(cc.Command is FileSaveCommand);
		}

		#endregion
	}

	/// <summary>An editor whose settings are the pages of a properties dialog, bound through a LazyPropertyBag.</summary>
	public abstract partial class PropertiesEditor : Editor
	{
		public PropertiesDialog PropertiesDialog { get; private set; }
		public string StartupPage { get; set; }

		protected virtual PropertiesDialog CreatePropertiesDialog()
		{
			return new PropertiesDialog();
		}

		protected abstract void LoadPropertyPages();

		/// <summary>Builds the dialog and its pages for the document just opened.</summary>
		protected override void OnOpened()
		{
			base.OnOpened();
			// Each Open builds a new dialog; the one for the previous document is disposed.
			if (PropertiesDialog != null)
				PropertiesDialog.Dispose();
			PropertiesDialog = CreatePropertiesDialog();
			// With Caller set to this editor, CommandRouter.FindEditor reaches the editor from any
			// control in the dialog or its pages.
			PropertiesDialog.Caller = this;
			PropertiesDialog.TopLevel = false;
			PropertiesDialog.FormBorderStyle = FormBorderStyle.None;
			PropertiesDialog.Dock = DockStyle.Fill;
			Controls.Add(PropertiesDialog);
			// Docked controls are laid out in reverse z-order, so bringing the Fill dialog to the
			// front lets it take the space left below the Top tool strip.
			PropertiesDialog.BringToFront();
			// The bag is set before the pages are loaded and wired, and ReloadFromPropertyBag
			// comes after InitDialog. The values are then filled in through SetControl, whose
			// InSetControl keeps them from being written back.
			PropertiesDialog.PropertyBag = new LazyPropertyBag(this, DialogPropertyPath.Delimiter);
			LoadPropertyPages();
			PropertiesDialog.InitDialog();
			PropertiesDialog.ReloadFromPropertyBag(PropertiesDialog.PropertyBag);
			PropertiesDialog.Visible = true;
			SelectPrimary();
		}

		public void SelectPrimary()
		{
			PropertiesDialog.SelectPage(StartupPage);
		}

		public override bool ValidateInput()
		{
			return PropertiesDialog.ValidateInput();
		}

		/// <summary>Sets a value in the document: ("attribute", name) is an attribute of the root element.</summary>
		public virtual void SetProperty(PropertyPath path, object value)
		{
			// For example, (attribute, Title) with "Intro" sets Title="Intro", while "" or null
			// removes Title. Other paths change nothing in the document but are still shown in
			// their controls.
			if (path.TryGetAt(0) == "attribute")
			{
				string s = Value.GetStringValue(value, "");
				if (s.Length == 0)
					Document.DocumentElement.RemoveAttribute(path.TryGetAt(1));
				else
					Document.DocumentElement.SetAttribute(path.TryGetAt(1), s);
			}
			PropertiesDialog.SetControl(path, value);
		}

		public virtual object TryGetProperty(PropertyPath path, object defValue)
		{
			XmlElement root = Document.DocumentElement;
			// An attribute that is present wins; otherwise GetDefaultValue, which subclasses may
			// override, gives the value.
			if (path.TryGetAt(0) == "attribute" && root.HasAttribute(path.TryGetAt(1)))
				return root.GetAttribute(path.TryGetAt(1));
			return GetDefaultValue(path, defValue);
		}

		public virtual object GetDefaultValue(PropertyPath path, object defValue)
		{
			return defValue;
		}
	}

	/// <summary>The messages and questions an editor puts to the user.</summary>
	public class UserAlert
	{
		/// <summary>Shows a message and returns the answer; a message box, unless a test has set another.</summary>
		public static Func<string, MessageBoxButtons, DialogResult> Show =
			(text, buttons) => MessageBox.Show(text, "Catapult", buttons);

		/// <summary>
		/// Kept between calls: Format or ReportException(string) set it, and the other methods show
		/// it.
		/// </summary>
		private string mMessage = "";

		public void Format(string format, params object[] args)
		{
			// With no arguments the text is used as it is, so braces in it are not parsed as
			// format items.
			mMessage = args.Length == 0 ? format : string.Format(format, args);
		}

		public void ReportException()
		{
			Show(mMessage, MessageBoxButtons.OK);
		}

		public void ReportException(string message)
		{
			mMessage = message;
			ReportException();
		}

		public DialogResult ConfirmYesNoCancel()
		{
			return Show(mMessage, MessageBoxButtons.YesNoCancel);
		}

		public bool ConfirmYesNo()
		{
			// Only Yes gives true; No, or closing the box, gives false.
			return Show(mMessage, MessageBoxButtons.YesNo) == DialogResult.Yes;
		}

		public void ConfirmOK()
		{
			Show(mMessage, MessageBoxButtons.OK);
		}
	}
}
