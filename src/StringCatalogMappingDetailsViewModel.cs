/*
 * Lets the user pick which alphanumeric attribute of a destination catalog a string value is
 * written to. The constructor builds the choices from the catalog's valid attributes and works out
 * the automatic column through AttributeConverter. It then preselects either the stored column of
 * an existing mapping or that automatic one. Changing Destination refreshes UseAutoMapping and
 * CanRemove and fires Changed. The remove command resets the choice to the automatic column, and
 * WriteMappings copies the selected key back into a mapping.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using Zenlelio.WELVIREL.NGPS.Data.Qdb;
using Zenlelio.WELVIREL.NGPS.Data.Qdb.Controls.Wpf.Viewmodels;
using Zenlelio.WELVIREL.PiWeb.Api.DataService.Rest;
using Zenlelio.WELVIREL.PiWeb.Common.Util;
using Zenlelio.WELVIREL.Synchronization.Rest;

namespace Zenlelio.WELVIREL.Synchronization.UI.ViewModels
{
    public class StringCatalogMappingDetailsViewModel : ViewModelBase, IAttributeMappingDetailsViewModel, IAttributeMappingDestinationViewModel
    {
        #region Private Members

        /// <summary>
        /// Kept so the constructor can resolve each valid attribute key to its full definition.
        /// </summary>
        private readonly Configuration _DestinationConfiguration;

        #endregion

        #region Constructor

        public StringCatalogMappingDetailsViewModel(Configuration destinationConfiguration, CatalogCollection destinationCatalogs, CatalogAttributeDefinition destinationAttribute, DatabaseSynchronizationAttributeKeyMapping attributeMapping = null)
        {
            _DestinationConfiguration = destinationConfiguration;

            // When any input is missing AvailableMappings stays null, and a stored destination
            // column then leaves Destination null.
            if (_DestinationConfiguration != null && destinationCatalogs != null && destinationAttribute != null)
            {
                // The catalog is looked up by the destination attribute's catalog reference; when
                // this yields null the constructor returns at once, so CatalogName,
                // AvailableMappings, AutoMapping and Destination all stay null.
                var attributeCatalog = destinationCatalogs[destinationAttribute.Catalog];
                if (attributeCatalog == null)
                    return;

                CatalogName = attributeCatalog.Name;

                // Only attributes whose definition is alphanumeric are offered; each is wrapped
                // with Entity.Catalog and DataChange.Add.
                var availableMappings = attributeCatalog.ValidAttributes
                                                        .Select(a => new AbstractAttributeDefinitionViewModel(_DestinationConfiguration.GetDefinition(a), Entity.Catalog, DataChange.Add))
                                                        .Where(a => a.DataType == AttributeDefinitionType.Alphanumeric);

                AvailableMappings = new ObservableCollection<AbstractAttributeDefinitionViewModel>(availableMappings);

                // AutoMapping is the offered attribute whose key equals the computed column; if no
                // offered attribute has that key, AutoMapping is null.
                var automapping = AttributeConverter.GetAlphaNumericDestinationColumn(_DestinationConfiguration, attributeCatalog);
                AutoMapping = AvailableMappings.FirstOrDefault(a => a.Key == automapping);
            }

            // The backing field is set directly so that construction raises no PropertyChanged or
            // Changed. A stored column that is not among the choices yields null rather than
            // falling back to AutoMapping.
            if (attributeMapping?.DestinationCatalogAttribute != null)
                _Destination = AvailableMappings?.FirstOrDefault(a => a.Key == attributeMapping.DestinationCatalogAttribute);
            else
                _Destination = AutoMapping;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Enabled only while CanRemove holds; executing it selects AutoMapping again.
        /// </summary>
        public ICommand RemoveMappingCommand => new RelayCommand(ExecuteRemoveMapping, () => CanRemove);

        public string CatalogName { get; }

        #endregion

        #region Private Methods

        /// <summary>
        /// True only when a column other than the automatic one is chosen; e.g. with AutoMapping A,
        /// Destination B gives true, while Destination A or null gives false.
        /// </summary>
        public bool CanRemove => Destination != null && Destination != AutoMapping;

        private void ExecuteRemoveMapping()
        {
            Destination = AutoMapping;
        }

        private void RaiseChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region IAttributeMappingDetailsViewModel Member

        private ObservableCollection<AbstractAttributeDefinitionViewModel> _AvailableMappings;

        public ObservableCollection<AbstractAttributeDefinitionViewModel> AvailableMappings
        {
            get { return _AvailableMappings; }
            private set {this.Set(ref _AvailableMappings, value); }
        }




        private AbstractAttributeDefinitionViewModel _Destination;

        public AbstractAttributeDefinitionViewModel Destination
        {
            get { return _Destination; }
            set
            {
                // Set returns false when the value is unchanged, so reselecting the same attribute
                // raises nothing.
                if (this.Set(ref _Destination, value))
                {

                    // UseAutoMapping and CanRemove are computed from Destination, so the view has
                    // to be told that they changed as well.
                    RaisePropertyChanged(nameof(UseAutoMapping));
                    RaisePropertyChanged(nameof(CanRemove));
                    RaiseChanged();
                }
            }
        }


        private AbstractAttributeDefinitionViewModel _AutoMapping;

        public AbstractAttributeDefinitionViewModel AutoMapping
        {
            get { return _AutoMapping; }
            private set { this.Set(ref _AutoMapping, value); }
        }

        public event EventHandler<EventArgs> Changed;

        /// <summary>
        /// Compares references; when there is no catalog both sides are null and this is true.
        /// </summary>
        public bool UseAutoMapping => Destination == AutoMapping;

        public void WriteMappings(DatabaseSynchronizationAttributeKeyMapping mapping)
        {
            // Writes null when nothing is chosen, overwriting any stored column.
            mapping.DestinationCatalogAttribute = Destination?.Key;
        }

        #endregion
    }
}
