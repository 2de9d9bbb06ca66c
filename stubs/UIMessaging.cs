// Stand-in for the maker's library of the namespace Zenlelio.WELVIREL.PiWeb.UI.Messaging: the UI
// framework's messenger, handing on to MVVM Light's, and the host's dialog service.
using System;

namespace Zenlelio.WELVIREL.PiWeb.UI.Messaging
{
	public interface IMessenger
	{
		void Send<TMessage>(TMessage message);

		/// <summary>
		/// Shows a view for the view model and returns the result that it closes with.
		/// </summary>
		bool? RequestView(object viewModel, bool modal, bool resizable);
	}

	public class Messenger : IMessenger
	{
		private readonly GalaSoft.MvvmLight.Messaging.Messenger _Messenger = new GalaSoft.MvvmLight.Messaging.Messenger();

		/// <summary>
		/// The messenger that all view models share.
		/// </summary>
		public static Messenger Default { get; } = new Messenger();

		/// <summary>
		/// Plays the host's view: it is handed the view model and closes it through a
		/// <see cref="CloseViewMessage"/>. Without it no view is shown.
		/// </summary>
		public Action<object> ShowView { get; set; }

		public void Send<TMessage>(TMessage message)
		{
			_Messenger.Send(message);
		}

		/// <summary>
		/// Returns the result of the <see cref="CloseViewMessage"/> sent while the view is shown;
		/// null when no view is shown or it closes without one.
		/// </summary>
		public bool? RequestView(object viewModel, bool modal, bool resizable)
		{
			if (ShowView == null)
				return null;

			bool? result = null;
			var recipient = new object();
			_Messenger.Register<CloseViewMessage>(recipient, message => result = message.Result, true);
			try
			{
				ShowView(viewModel);
			}
			finally
			{
				_Messenger.Unregister<CloseViewMessage>(recipient);
			}

			return result;
		}
	}

	public class CloseViewMessage
	{
		public CloseViewMessage(bool result)
		{
			Result = result;
		}

		public bool Result { get; }
	}

	public class CloseOverlayMessage
	{
		public CloseOverlayMessage(bool result)
		{
			Result = result;
		}

		public bool Result { get; }
	}
}
