/*
 * Builds the WPF pages of an import wizard in code, each reading its view model from DataContext.
 * The pages are a source list with add and remove buttons or a column of text boxes, a stylesheet
 * box followed by a row per scanned style, and a check box per advanced option. The parameterless
 * GeneralImportSettingsPage reads Model in its click handlers, so a model must be set before the
 * buttons are used. ComponentLoader's bars likewise get their bindings' values from a DataContext
 * set later.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Microsoft.Win32;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;

namespace TELTATRO.CatapultImportUserInterfaceKit
{
	/// <summary>WPF: the source files.</summary>
	public class GeneralImportSettingsPage : DockPanel
	{
		public GeneralImportSettingsPage()
		{
			ListBox list = new ListBox();
			list.SetBinding(ItemsControl.ItemsSourceProperty, "SourceFiles");
			Button add = new Button { Content = "Add Files..." }, remove = new Button { Content = "Remove" };
			add.Click += (s, e) =>
			{
				var d = new OpenFileDialog { Multiselect = true, Filter = Model.FileFilter };
				if (d.ShowDialog() == true)
					Model.AddSources(d.FileNames);
			};
			// The 'as' cast passes null to RemoveSource when nothing is selected.
			remove.Click += (s, e) => Model.RemoveSource(list.SelectedItem as Url);
			StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, Children = { add, remove } };
			SetDock(buttons, Dock.Bottom);
			Children.Add(buttons);
			Children.Add(list);
		}

		/// <summary>A text box for each of the model's Fields, which takes the text when it loses focus.</summary>
		public GeneralImportSettingsPage(GeneralImportSettingsPageViewModel model, PropertiesDialog dialog)
		{
			DataContext = model;
			StackPanel fields = new StackPanel();
			foreach (var field in model.Fields)
			{
				TextBox box = new TextBox();
				// The path "[key]" binds through the model's indexer: a field keyed Title reads
				// and writes model["Title"]. TextBox.Text updates its source only on lost focus by
				// default, which is why ProcessChanges exists.
				box.SetBinding(TextBox.TextProperty, "[" + field.Key + "]");
				fields.Children.Add(new Label { Content = field.Value });
				fields.Children.Add(box);
				// Only this constructor fills mBoxes. After the parameterless one, ProcessChanges
				// does nothing.
				mBoxes.Add(box);
			}
			Children.Add(fields);
		}

		private readonly List<TextBox> mBoxes = new List<TextBox>();
		/// <summary>
		/// The cast throws InvalidCastException when DataContext holds another type.
		/// </summary>
		private GeneralImportSettingsPageViewModel Model => (GeneralImportSettingsPageViewModel)DataContext;

		/// <summary>Hands the text being typed in a box to the model.</summary>
		public void ProcessChanges()
		{
			// IsDirty marks a box whose text has not reached the model yet. UpdateSource pushes
			// that text without waiting for the box to lose focus.
			foreach (TextBox box in mBoxes.Where(b => b.GetBindingExpression(TextBox.TextProperty).IsDirty))
				box.GetBindingExpression(TextBox.TextProperty).UpdateSource();
		}
	}

	/// <summary>WPF: the stylesheet, then the styles of the importer's scan.</summary>
	public class StylesImportSettingsPage : StackPanel
	{
		public StylesImportSettingsPage()
		{
			ComboBox box = new ComboBox { IsEditable = true };
			box.SetBinding(ItemsControl.ItemsSourceProperty, "Stylesheets");
			box.SetBinding(ComboBox.TextProperty, "Stylesheet");
			Children.Add(new Label { Content = "Stylesheet" });
			Children.Add(box);
			// The style rows are drawn as soon as a model is set and again on each Styles change
			// of its importer. Dispatcher.Invoke runs each redraw on this panel's thread,
			// whichever thread raises the change.
			DataContextChanged += (s, e) =>
			{
				var model = (StylesImportSettingsPageViewModel)DataContext;
				model.Wizard.Importer.PropertyChanged += (o, a) =>
				{
					if (a.PropertyName == "Styles")
						Dispatcher.Invoke(() => ShowStyles(model));
				};
				ShowStyles(model);
			};
		}

		/// <summary>Each paragraph style with a Topic Breaker check and a mapping, each character style with a mapping.</summary>
		private void ShowStyles(StylesImportSettingsPageViewModel model)
		{
			// The first two children are the Stylesheet label and box from the constructor.
			// Everything after them belongs to the last drawing and is removed first; with only
			// those two, RemoveRange(2, 0) removes nothing.
			Children.RemoveRange(2, Children.Count - 2);
			foreach (var kind in model.Wizard.Importer.Styles)
			{
				// Any key other than "paragraph" is headed Character Styles.
				Children.Add(new Label { Content = kind.Key == "paragraph" ? "Paragraph Styles" : "Character Styles" });
				foreach (string style in kind.Value)
				{
					StackPanel row = new StackPanel { Orientation = Orientation.Horizontal, Children = { new Label { Content = style, Width = 150 } } };
					if (kind.Key == "paragraph")
					{
						CheckBox breaker = new CheckBox { Content = "Topic Breaker", IsChecked = model.IsTopicBreaker(style) };
						// Click does not fire for the IsChecked set in the initializer, so only
						// the user's clicks reach the model. "== true" turns a null IsChecked into
						// false.
						breaker.Click += (s, e) => model.SetTopicBreaker(style, breaker.IsChecked == true);
						row.Children.Add(breaker);
					}
					TextBox mapping = new TextBox { Text = model[kind.Key, style], Width = 150 };
					mapping.LostFocus += (s, e) =>
					{
						// Nothing is written when the text is unchanged, so tabbing through a box
						// without editing leaves the model alone.
						if (mapping.Text != model[kind.Key, style])
							model[kind.Key, style] = mapping.Text;
					};
					row.Children.Add(mapping);
					Children.Add(row);
				}
			}
		}
	}

	/// <summary>WPF: a check box per option.</summary>
	public class AdvancedImportSettingsPage : StackPanel
	{
		/// <summary>
		/// Chaining to this() first attaches the DataContextChanged handler before DataContext is
		/// assigned, so the options are drawn for this model.
		/// </summary>
		public AdvancedImportSettingsPage(AdvancedImportSettingsPageViewModel model) : this()
		{
			DataContext = model;
		}

		public AdvancedImportSettingsPage()
		{
			// Each new DataContext clears the old boxes and adds one per option, captioned with
			// its Value and bound to model[Key].
			DataContextChanged += (s, e) =>
			{
				Children.Clear();
				foreach (var option in ((AdvancedImportSettingsPageViewModel)DataContext).Options)
				{
					CheckBox box = new CheckBox { Content = option.Value };
					box.SetBinding(CheckBox.IsCheckedProperty, "[" + option.Key + "]");
					Children.Add(box);
				}
			};
		}
	}

	/// <summary>A WPF view of an object given to it.</summary>
	public interface IDataContextProvider
	{
		object DataContext { get; set; }
	}

	/// <summary>WPF: the import editors' bars.</summary>
	public static class ComponentLoader
	{
		/// <summary>
		/// ToolBar already has a public DataContext property, which satisfies IDataContextProvider
		/// with an empty body.
		/// </summary>
		private class EditorToolBar : ToolBar, IDataContextProvider { }

		/// <summary>Shows the type of the editor (DataContext), whose commands are on its tool strip.</summary>
		public static IDataContextProvider TryLoadImportFileEditorToolBar()
		{
			TextBlock label = new TextBlock();
			label.SetBinding(TextBlock.TextProperty, "TypeLabel");
			return new EditorToolBar { Items = { label } };
		}

		/// <summary>Shows while the wizard's (DataContext) importer scans.</summary>
		public static FrameworkElement TryLoadImportFileEditorStatusBar()
		{
			ProgressBar progress = new ProgressBar { IsIndeterminate = true, Height = 8 };
			// BooleanToVisibilityConverter maps true to Visible and false to Collapsed, so the bar
			// takes no space while no scan runs.
			progress.SetBinding(UIElement.VisibilityProperty, new Binding("Importer.IsScanning") { Converter = new BooleanToVisibilityConverter() });
			return progress;
		}
	}
}
