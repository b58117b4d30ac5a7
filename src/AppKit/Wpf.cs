using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using TELTATRO.CatapultImportUserInterfaceKit;

namespace TELTATRO.AppKit
{
	/// <summary>What a WPF host shows an editor in.</summary>
	public interface IPaneView { }

	public interface IPropertiesPaneView : IPaneView { }

	public abstract partial class Editor
	{
		protected IPropertiesPaneView mPaneView;
		private object mFooterControl;

		public virtual IPaneView PaneView => mPaneView;

		/// <summary>WPF bar below the editor in its pane.</summary>
		public FrameworkElement FooterControl { get => (FrameworkElement)mFooterControl; set => mFooterControl = value; }

		protected virtual IPropertiesPaneView CreatePaneView() => null;
		protected virtual IDataContextProvider LoadToolBar() => null;
		internal IDataContextProvider GetToolBar() => LoadToolBar();

		/// <summary>Called by the host after Open, for slow work.</summary>
		public virtual Task OnOpenedAsync() => Task.CompletedTask;

		/// <summary>The editor's pane for a WPF host, made once.</summary>
		public IPaneView OpenPaneView() => mPaneView = mPaneView ?? CreatePaneView();
	}

	public partial class Application
	{
		public virtual IPropertiesPaneView CreatePropertiesPaneView(Editor editor) => new PropertiesPaneView(editor);
	}

	/// <summary>WPF: tool bar, editor, footer.</summary>
	public class PropertiesPaneView : DockPanel, IPropertiesPaneView
	{
		public PropertiesPaneView(Editor editor)
		{
			if (editor.GetToolBar() is UIElement bar)
			{
				((IDataContextProvider)bar).DataContext = editor;
				SetDock(bar, Dock.Top);
				Children.Add(bar);
			}
			if (editor.FooterControl != null)
			{
				SetDock(editor.FooterControl, Dock.Bottom);
				Children.Add(editor.FooterControl);
			}
			Children.Add(new WindowsFormsHost { Child = editor });
		}
	}

	public partial class Dialog
	{
		private object mElement;

		/// <summary>WPF element filling the page.</summary>
		public UIElement Element
		{
			get => (UIElement)mElement;
			set
			{
				mElement = value;
				Controls.Add(new ElementHost { Dock = System.Windows.Forms.DockStyle.Fill, Child = value });
			}
		}
	}
}
