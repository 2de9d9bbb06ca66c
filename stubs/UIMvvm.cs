// Stand-in for the maker's library of the namespace Zenlelio.WELVIREL.PiWeb.UI.Mvvm: view model
// bases on MVVM Light's ObservableObject.
using GalaSoft.MvvmLight;
using Zenlelio.WELVIREL.PiWeb.UI.Messaging;

namespace Zenlelio.WELVIREL.PiWeb.UI.Mvvm
{
	public abstract class ViewModelBase : ObservableObject
	{
		/// <summary>
		/// By default the messenger that all view models share, so a dialog's close message reaches
		/// the page that asked for it.
		/// </summary>
		protected IMessenger MessengerInstance { get; set; } = Messenger.Default;
	}

	public abstract class ViewModelBase<T> : ViewModelBase
	{
		protected ViewModelBase(T model)
		{
			Model = model;
		}

		public T Model { get; }
	}
}
