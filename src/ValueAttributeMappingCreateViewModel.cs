/*
 * Variant of the value mapping view model used in a create dialog. It starts with an empty value
 * and the first offered destination. Its accept and cancel commands close both the view and the
 * overlay through the messenger, passing true or false respectively.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using Zenlelio.WELVIREL.NGPS.Data.Qdb.Controls.Wpf.Viewmodels;
using Zenlelio.WELVIREL.PiWeb.Api.DataService.Rest;
using Zenlelio.WELVIREL.PiWeb.UI.Messaging;

namespace Zenlelio.WELVIREL.Synchronization.UI.ViewModels
{
    public class ValueAttributeMappingCreateViewModel : ValueAttributeMappingViewModel
    {
        /// <summary>
        /// destinations must not be empty, since First() throws on an empty collection; the base
        /// constructor also rejects a null first element.
        /// </summary>
        public ValueAttributeMappingCreateViewModel(ICollection<AbstractAttributeDefinitionViewModel> destinations, CatalogCollection catalogs, Configuration configuration) : base(string.Empty, destinations.First(), destinations, catalogs, configuration)
        {
        }

        #region Properties

        public ICommand AcceptCommand => new RelayCommand(Accept);
        public ICommand CancelCommand => new RelayCommand(Cancel);

        public IMessenger Messenger => MessengerInstance;

        #endregion

        #region Private Methods

        private void Accept()
        {
            Messenger.Send(new CloseViewMessage(true));
            Messenger.Send(new CloseOverlayMessage(true));
        }

        private void Cancel()
        {
            Messenger.Send(new CloseViewMessage(false));
            Messenger.Send(new CloseOverlayMessage(false));
        }

        #endregion

    }
}
