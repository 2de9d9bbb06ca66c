/*
 * Describes a view model for choosing the attribute a mapping writes to: the offered choices, the
 * selected destination, an automatic default and whether the selection equals that default.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using Zenlelio.WELVIREL.NGPS.Data.Qdb.Controls.Wpf.Viewmodels;

namespace Zenlelio.WELVIREL.Synchronization.UI.ViewModels
{
    public interface IAttributeMappingDestinationViewModel : INotifyPropertyChanged
    {
        ObservableCollection<AbstractAttributeDefinitionViewModel> AvailableMappings { get; }
        AbstractAttributeDefinitionViewModel Destination { get; set; }
        AbstractAttributeDefinitionViewModel AutoMapping { get; }
        bool UseAutoMapping { get; }
    }
}
