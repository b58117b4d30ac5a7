/*
 * Dialogs and tabbed properties dialogs whose controls named with the sync prefix are bound by
 * name to keys of the root PropertiesDialog's property bag. InitDialog wires the events: button
 * clicks and selection changes drive UpdateUI, and a user's change to a sync control goes through
 * RunOperation into the bag. SetControl raises InSetControl while it writes a value into a
 * control, so the change events that this causes are not written back as new operations.
 * PropertiesDialog hosts each page as a tab and sets the page's ParentDialog, so the page takes
 * its Caller, PreviewMode and bag from the root. The expected order is AddPage, then InitDialog,
 * then ReloadFromPropertyBag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using TELTATRO.CoreKit;

namespace TELTATRO.AppKit
{
	/// <summary>
	/// SetControl(PropertyPath) names a control as SyncPrefix plus the path written with Delimiter,
	/// and GetSyncKey removes the prefix again, so the bag key is the text after the prefix.
	/// </summary>
	public static class DialogPropertyPath
	{
		public const string Delimiter = "_";
		public const string SyncPrefix = "sync_";
	}

	/// <summary>
	/// A dialog or a page of a PropertiesDialog. A control named sync_&lt;key&gt; shows and edits the value
	/// of &lt;key&gt; in the root dialog's property bag.
	/// </summary>
	public partial class Dialog : Form
	{
		private Control mCaller;
		/// <summary>
		/// ItemCheck fires before the CheckedListBox stores the new state, so its args are kept
		/// here while OnSyncControlChanged runs; GetControl1 then reads the new state of that one
		/// item, and the field is reset to null afterwards.
		/// </summary>
		private ItemCheckEventArgs mPendingCheck;
		/// <summary>
		/// Values attached to each control by name, such as valueList, which SetControl reads; a
		/// missing control or name reads as null.
		/// </summary>
		private readonly Dictionary<Control, Dictionary<string, object>> mControlProperties = new Dictionary<Control, Dictionary<string, object>>();

		public Dialog()
		{
			KeyPreview = true;
		}

		/// <summary>The control that opened this dialog; a page has its root dialog's caller.</summary>
		public Control Caller
		{
			// A page with no caller of its own asks its parent, so CommandRouter.FindEditor
			// reaches the root dialog's caller from any page.
			get { return mCaller ?? (ParentDialog != null ? ParentDialog.Caller : null); }
			set { mCaller = value; }
		}

		public PropertiesDialog ParentDialog { get; set; }
		/// <summary>
		/// For a page this is its ParentDialog, and for a PropertiesDialog it is the dialog itself;
		/// for a plain Dialog that is not a page it is null, so RunOperation needs a page or a
		/// PropertiesDialog.
		/// </summary>
		public PropertiesDialog RootDialog { get { return ParentDialog ?? this as PropertiesDialog; } }
		private bool mPreviewMode;

		/// <summary>Shown for a look only, with no editor behind it; a page is in its root dialog's preview mode.</summary>
		public bool PreviewMode
		{
			get { return mPreviewMode || ParentDialog != null && ParentDialog.PreviewMode; }
			set { mPreviewMode = value; }
		}
		public string RegistryKey { get; set; }

		/// <summary>Above zero while controls are set from values, when their changes are not the user's.</summary>
		public int InSetControl { get; set; }

		public virtual IEnumerable<Control> SyncControls
		{
			// Nested Dialogs (pages) are not searched, so each page reports its own sync controls
			// and PropertiesDialog joins them together.
			get { return AllControls(this).Where(c => c.Name.StartsWith(DialogPropertyPath.SyncPrefix)); }
		}

		/// <summary>
		/// Depth first, each control before its children; a nested Dialog is itself returned, but
		/// its children are not.
		/// </summary>
		private static IEnumerable<Control> AllControls(Control parent)
		{
			foreach (Control c in parent.Controls)
			{
				yield return c;
				if (!(c is Dialog))
					foreach (Control child in AllControls(c))
						yield return child;
			}
		}

		#region Events

		public virtual void InitLocalizedStrings() { }
		protected virtual void OnDialogInit(EventArgs e) { }
		protected virtual void OnAcceptInput(EventArgs e) { }
		protected virtual bool OnControlClicked(Control c) { return false; }
		protected virtual void OnUpdateUI(Control c) { }
		protected virtual void OnValidateInput(CancelEventArgs e) { }
		protected virtual void OnDialogVisible(EventArgs e) { }
		protected virtual void OnDialogActivated(EventArgs e) { }

		/// <summary>Sets the strings and controls up, then follows the clicks and the user's changes.</summary>
		public virtual void InitDialog()
		{
			InitLocalizedStrings();
			OnDialogInit(EventArgs.Empty);
			// Each call adds the handlers again, so the dialog is initialized once; the controls
			// of pages are wired by each page's own InitDialog.
			foreach (Control c in AllControls(this))
			{
				Control control = c;
				// CheckBox and RadioButton derive from ButtonBase but are left out, so toggling
				// them does not count as a click.
				if (control is ButtonBase && !(control is CheckBox) && !(control is RadioButton))
					control.Click += (s, e) => { OnControlClicked(control); UpdateUI(control); };
				else if (control is DataGridView)
					((DataGridView)control).SelectionChanged += (s, e) => UpdateUI(control);
				else if (control is ListBox)
					((ListBox)control).SelectedIndexChanged += (s, e) => UpdateUI(control);
				// Only sync controls get a handler that writes to the bag; all others only trigger
				// UpdateUI.
				if (!control.Name.StartsWith(DialogPropertyPath.SyncPrefix))
					continue;
				if (control is CheckBox)
					((CheckBox)control).CheckedChanged += (s, e) => OnSyncControlChanged(control);
				else if (control is CheckedListBox)
					((CheckedListBox)control).ItemCheck += (s, e) => { mPendingCheck = e; OnSyncControlChanged(control); mPendingCheck = null; };
				else if (control is TextBoxBase || control is ComboBox)
					control.TextChanged += (s, e) => OnSyncControlChanged(control);
			}
			// VisibleChanged also fires on hiding, so OnDialogVisible runs only when the dialog
			// becomes visible.
			VisibleChanged += (s, e) => { if (Visible) OnDialogVisible(EventArgs.Empty); };
			Activated += (s, e) => OnDialogActivated(EventArgs.Empty);
			// Passing null asks OnUpdateUI to set the state of all controls once, rather than for
			// one changed control.
			UpdateUI(null);
		}

		private void OnSyncControlChanged(Control c)
		{
			// Zero means that the user made the change; while SetControl shows a value the count
			// is above zero, so nothing is written back, but the UI is still updated.
			if (InSetControl == 0)
				RunOperation(c);
			UpdateUI(c);
		}

		public void UpdateUI(Control c)
		{
			OnUpdateUI(c);
		}

		public bool ValidateInput()
		{
			CancelEventArgs e = new CancelEventArgs();
			OnValidateInput(e);
			// Valid unless some handler set Cancel.
			return !e.Cancel;
		}

		#endregion

		#region Controls and values

		public void SetControlProperty(Control c, string name, object value)
		{
			// The control's dictionary is made on first use; setting the same name again
			// overwrites the old value.
			if (!mControlProperties.ContainsKey(c))
				mControlProperties[c] = new Dictionary<string, object>();
			mControlProperties[c][name] = value;
		}

		public object GetControlProperty(Control c, string name)
		{
			Dictionary<string, object> props;
			object value;
			return mControlProperties.TryGetValue(c, out props) && props.TryGetValue(name, out value) ? value : null;
		}

		public static string GetSyncKey(Control c)
		{
			// For example sync_attribute_Title gives attribute_Title; the name must start with the
			// prefix.
			return c.Name.Substring(DialogPropertyPath.SyncPrefix.Length);
		}

		/// <summary>Hands the control's value to the property bag, which makes it one operation.</summary>
		public void RunOperation(Control c)
		{
			// Every page writes into the root's bag, so all pages share one set of values.
			RootDialog.PropertyBag[GetSyncKey(c)] = GetControl1(c);
		}

		/// <summary>Shows a value in a control; a control with the property valueList is emptied first.</summary>
		public void SetControl(Control c, object value)
		{
			try
			{
				// The increment sits inside try and the decrement in finally, so the count stays
				// balanced if SetControl1 throws, and nested calls add up.
				InSetControl++;
				// Only a DataGridView whose valueList property is true is cleared before the value
				// is written.
				if (GetControlProperty(c, "valueList") as bool? == true && c is DataGridView)
					((DataGridView)c).Rows.Clear();
				SetControl1(c, value);
			}
			finally
			{
				InSetControl--;
			}
			// This runs after the count is back down, so OnUpdateUI sees a normal state.
			UpdateUI(c);
		}

		public virtual object GetControl1(Control c)
		{
			if (c is CheckBox)
				return ((CheckBox)c).Checked;
			// CheckedListBox derives from ListBox, so it must be tested first; the result is the
			// checked items joined by "|". For example, with items A, B, C, B checked and a
			// pending check of C, the result is "B|C".
			CheckedListBox checks = c as CheckedListBox;
			if (checks != null)
				return string.Join("|", Enumerable.Range(0, checks.Items.Count).Where(i => mPendingCheck != null && mPendingCheck.Index == i
					? mPendingCheck.NewValue == CheckState.Checked : checks.GetItemChecked(i)).Select(i => checks.Items[i]));
			if (c is ListBox)
				return string.Join("|", ((ListBox)c).Items.Cast<object>());
			return c.Text;
		}

		public virtual void SetControl1(Control c, object val)
		{
			// The reverse of GetControl1. For a CheckedListBox, "A|D" on items A, B, C adds D and
			// then checks A and D only; B and C stay in the list, unchecked.
			if (c is CheckBox)
				((CheckBox)c).Checked = Value.GetBoolValue(val, false);
			else if (c is CheckedListBox)
			{
				CheckedListBox checks = (CheckedListBox)c;
				StringList values = new StringList(Value.GetStringValue(val, ""), '|');
				foreach (string item in values.Where(v => !checks.Items.Contains(v)))
					checks.Items.Add(item);
				for (int i = 0; i < checks.Items.Count; i++)
					checks.SetItemChecked(i, values.Contains(checks.Items[i]));
			}
			else if (c is ListBox)
			{
				ListBox list = (ListBox)c;
				list.Items.Clear();
				list.Items.AddRange(new StringList(Value.GetStringValue(val, ""), '|').ToArray());
			}
			else if (c.Text != Value.GetStringValue(val, ""))
				c.Text = Value.GetStringValue(val, "");
		}

		public DataGridViewRow AddRow(DataGridView grid, object[] values)
		{
			// Rows.Add returns the index of the new row, which is used to return the row itself.
			return grid.Rows[grid.Rows.Add(values)];
		}

		#endregion
	}

	/// <summary>A dialog of pages, one a tab, whose controls share the root's property bag.</summary>
	public partial class PropertiesDialog : Dialog
	{
		/// <summary>
		/// Pages keep the order in which they were added, both as tabs and in mPages.
		/// </summary>
		private readonly TabControl mTabs = new TabControl { Dock = DockStyle.Fill, Name = "mTabs" };
		private readonly List<Dialog> mPages = new List<Dialog>();

		public PropertiesDialog()
		{
			Controls.Add(mTabs);
		}

		public PropertyBag PropertyBag { get; set; }
		public PropertyBag AcceptPropertyBag { get; set; }
		public bool RememberLastTab { get; set; }
		public IUrl TempUrl { get; set; }

		public override IEnumerable<Control> SyncControls
		{
			get { return base.SyncControls.Concat(mPages.SelectMany(p => p.SyncControls)); }
		}

		public void AddPage(Dialog page, string name)
		{
			AddPage(page, name, null);
		}

		public void AddPage(Dialog page, string name, string title)
		{
			// Setting ParentDialog first gives the page this dialog's bag, Caller and PreviewMode.
			// TopLevel must be false, because WinForms cannot place a top-level form inside a
			// TabPage.
			page.ParentDialog = this;
			page.TopLevel = false;
			page.FormBorderStyle = FormBorderStyle.None;
			page.Dock = DockStyle.Fill;
			page.Name = name;
			// The Tag keeps the title that was passed in, null if none, so InitDialog can tell an
			// explicit title from one taken from the page.
			TabPage tab = new TabPage(title ?? page.Text) { Name = name, Tag = title };
			tab.Controls.Add(page);
			mTabs.TabPages.Add(tab);
			page.Visible = true;
			mPages.Add(page);
		}

		public Dialog GetPage(string name)
		{
			return mPages.FirstOrDefault(p => p.Name == name);
		}

		public void SelectPage(string name)
		{
			// An unknown or null name leaves the current tab selected.
			if (mTabs.TabPages.ContainsKey(name ?? ""))
				mTabs.SelectedTab = mTabs.TabPages[name];
		}

		public override void InitDialog()
		{
			base.InitDialog();
			foreach (Dialog page in mPages)
			{
				page.InitDialog();
				TabPage tab = (TabPage)page.Parent;
				// The tab text is set after the page's InitDialog, which may set the page's Text.
				// The order is the explicit title, then the page Text if it is not empty, then the
				// page Name.
				tab.Text = (string)tab.Tag ?? (page.Text.Length > 0 ? page.Text : page.Name);
			}
		}

		/// <summary>Shows each sync_ control's value from the bag.</summary>
		public void ReloadFromPropertyBag(PropertyBag bag)
		{
			// SetControl runs on the dialog that owns the control, because that page's
			// InSetControl is what the control's change handler checks.
			foreach (Control c in SyncControls.ToList())
				FindDialog(c).SetControl(c, bag[GetSyncKey(c)]);
		}

		/// <summary>Shows a value that was set in the control that edits it.</summary>
		public void SetControl(PropertyPath path, object value)
		{
			// For example, a path that the delimiter writes as attribute_Title matches the control
			// named sync_attribute_Title, on any page.
			string name = DialogPropertyPath.SyncPrefix + path.ToString(DialogPropertyPath.Delimiter);
			foreach (Control c in SyncControls.Where(c => c.Name == name).ToList())
				FindDialog(c).SetControl(c, value);
		}

		private static Dialog FindDialog(Control c)
		{
			// Walks up the parents and assumes that c lies inside some Dialog.
			while (!(c is Dialog))
				c = c.Parent;
			return (Dialog)c;
		}

		public new bool ValidateInput()
		{
			// Checks the root first, then the pages in order, and stops at the first one that
			// fails. Because this method is declared new, a call through a Dialog reference runs
			// only the base check.
			return base.ValidateInput() && mPages.All(p => p.ValidateInput());
		}
	}
}
