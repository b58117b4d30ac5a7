/*
 * Builds the WPF page for picking Confluence content: a Connect button and a space list bound to
 * the view model, above a scrolling panel of page check boxes. The check boxes are rebuilt by hand
 * whenever the model reports a change to Contents.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace TELTATRO.CatapultConfluenceImportUserInterfaceKit
{
	/// <summary>WPF: Connect lists the spaces; a check box per page of the space chosen.</summary>
	public class ConfluenceSelectContentPage : DockPanel
	{
		public ConfluenceSelectContentPage(ConfluenceSelectContentPageViewModel model)
		{
			DataContext = model;
			Button connect = new Button { Content = "Connect" };
			connect.Click += (s, e) => model.Connect();
			ComboBox spaces = new ComboBox { MinWidth = 150 };
			spaces.SetBinding(ItemsControl.ItemsSourceProperty, "Spaces");
			spaces.SetBinding(Selector.SelectedItemProperty, "Space");
			StackPanel pages = new StackPanel();
			model.PropertyChanged += (s, e) =>
			{
				if (e.PropertyName != "Contents")
					return;
				// Clearing first ensures that no check boxes of the previous space remain.
				pages.Children.Clear();
				foreach (var page in model.Contents)
				{
					CheckBox box = new CheckBox { Content = page.Value };
					// Binds to the model's indexer by page key; for example, key 42 gives the path
					// [42].
					box.SetBinding(ToggleButton.IsCheckedProperty, "[" + page.Key + "]");
					pages.Children.Add(box);
				}
			};
			StackPanel bar = new StackPanel { Orientation = Orientation.Horizontal, Children = { connect, spaces } };
			SetDock(bar, Dock.Top);
			Children.Add(bar);
			Children.Add(new ScrollViewer { Content = pages });
		}
	}
}
