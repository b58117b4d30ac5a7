using System.Collections.Generic;
using System.ComponentModel;
using TELTATRO.CatapultImportUserInterfaceKit;

namespace TELTATRO.CatapultImportWpfKit
{
	/// <summary>Tells its views of changes.</summary>
	public abstract class ViewModel : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

		/// <summary>Lets its views go.</summary>
		public virtual void CleanUp() => PropertyChanged = null;
	}

	/// <summary>A wizard's pages and importer.</summary>
	public abstract class WizardViewModel : ViewModel
	{
		public List<PageViewModel<WizardViewModel>> Pages { get; } = new List<PageViewModel<WizardViewModel>>();
		public ImporterViewModel Importer { get; protected set; }

		/// <summary>True once the last scan found files.</summary>
		public bool CanFinish => Importer?.Files.Count > 0;

		public override void CleanUp()
		{
			Pages.ForEach(p => p.CleanUp());
			Importer?.CleanUp();
			base.CleanUp();
		}
	}

	/// <summary>A wizard page, found by Name.</summary>
	public abstract class PageViewModel<T> : ViewModel where T : WizardViewModel
	{
		protected PageViewModel(T wizard, string name, string title)
		{
			Wizard = wizard;
			Name = name;
			Title = title;
		}

		public T Wizard { get; }
		public string Name { get; }
		public string Title { get; }
	}
}
