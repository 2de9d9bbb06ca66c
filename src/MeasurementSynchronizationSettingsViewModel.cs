/*
 * Edits which measurement attribute keys a database synchronization uses to match existing
 * measurements, along with the aggregation choice and an optional search filter. The constructor
 * first builds placeholder definitions from the model's stored keys. It then replaces them with
 * the destination configuration's measurement attributes when that succeeds. State lives in two
 * shared lists: definitions not yet chosen, and one selectable row per chosen key; adding a row
 * moves a definition out of the available list. SaveToModel writes the rows' keys, the aggregation
 * choice and the filter back into the model, and edits reach the model only through it.
 */
namespace Zenlelio.WELVIREL.Synchronization.UI.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Input;
    using GalaSoft.MvvmLight.CommandWpf;
    using NGPS.Data.Qdb.Controls.Wpf.Viewmodels;
    using PiWeb.Api.DataService.Rest;
    using PiWeb.Common.Collections;
    using PiWeb.UI.Mvvm;
    using Synchronization.Rest;

    public class MeasurementSynchronizationSettingsViewModel : ViewModelBase<DatabaseSynchronizationSettingsRest>
    {
        public MeasurementSynchronizationSettingsViewModel( DatabaseSynchronizationSettingsRest model, Configuration destinationConfiguration, bool isFilteringSupported = false ) : base( model )
        {
            this.IsFilteringSupported = isFilteringSupported;
            this._DestinationConfiguration = destinationConfiguration ?? throw new ArgumentNullException( nameof( destinationConfiguration ) );

            // The Has properties are computed from the lists rather than stored, so change
            // notifications on the lists are what keep their bindings current.
            _AvailableAttributeDefinitions.CollectionChanged += ( sender, args ) => this.RaisePropertyChanged( nameof( this.HasAvailableAttributeDefinitions ) );
            _SelectedAttributeDefinitions.CollectionChanged += ( sender, args ) => this.RaisePropertyChanged( nameof( this.HasSelectedAttributeDefinitions ) );

            // Placeholders let the stored keys appear as rows even if the configuration's
            // attributes cannot be read in LoadConfiguration below, which replaces them when it
            // succeeds.
            AbstractAttributeDefinition[] definitions = CreateDummyDefinitions( model.ExtendExistingMeasurementsKeys );
            LoadAvailableAttributeDefinitions( definitions );
            LoadSelectedAttributeDefinitions( model.ExtendExistingMeasurementsKeys );

            this.LoadConfiguration();
        }



        public ICommand DeleteAttributeCommand
        {
            get
            {
                // A new command is built on each read, and its parameter is the row to remove.
                return new RelayCommand<AttributeDefinitionViewModelCollection>( this.ExecuteDeleteMatchingAttribute );
            }
        }
        public ICommand AddMatchingAttributeCommand
        {
            get
            {
                // Runs only while definitions remain, which keeps First in
                // ExecuteAddMatchingAttribute from running on an empty list; because each read
                // returns a new instance, LoadAvailableAttributeDefinitions raises a change for
                // this property.
                return new RelayCommand( this.ExecuteAddMatchingAttribute, () => !this._AvailableAttributeDefinitions.IsNullOrEmpty() );
            }
        }

        public bool IsFilteringSupported { get; }

        public bool HasAvailableAttributeDefinitions
        {
            get
            {
                return this._AvailableAttributeDefinitions.Any();
            }
        }


        public bool HasSelectedAttributeDefinitions
        {
            get
            {
                return this._SelectedAttributeDefinitions.Any();
            }
        }


        public ObservableCollection<AttributeDefinitionViewModelCollection> SelectedAttributeDefinitions
        {
            get
            {
                return this._SelectedAttributeDefinitions;
            }
        }

        public FilterConditionEditorViewModel FilterConditionEditor
        {
            get
            {
                return this._FilterConditionEditor;
            }
            set
            {
                this.Set( ref this._FilterConditionEditor, value );
            }
        }

        public AggregationMeasurementSelection AggregationMeasurementSelection
        {
            get
            {
                return this._AggregationMeasurementSelection;
            }
            set
            {
                this.Set( ref this._AggregationMeasurementSelection, value );
            }
        }

        public bool IsMeasurementAggregationSupported
        {
            get
            {
                return this._IsMeasurementAggregationSupported;
            }
            set
            {
                this.Set( ref this._IsMeasurementAggregationSupported, value );
            }
        }

        private static AbstractAttributeDefinition[] CreateDummyDefinitions( IEnumerable<ushort> extendExistingMeasurementsKeys )
        {
            // Each key becomes an alphanumeric definition whose description is the key's decimal
            // text, e.g. key 12 gets description "12", so no placeholder is removed by the dot
            // filter.
            return extendExistingMeasurementsKeys.Select( key => new AttributeDefinition( key, key.ToString(), AttributeType.AlphaNumeric, ushort.MaxValue, false ) ).ToArray();
        }

        private void ExecuteAddMatchingAttribute()
        {
            var definition = this._AvailableAttributeDefinitions.OrderBy( vm => vm.Name ).First();

            // The new row preselects the alphabetically first definition by name, and the removal
            // below takes the same one out of the available definitions.
            this._SelectedAttributeDefinitions.Add( new AttributeDefinitionViewModelCollection( this._AvailableAttributeDefinitions ) { SelectedItem = definition } );

            this._AvailableAttributeDefinitions.Remove( definition );
        }

        private void ExecuteDeleteMatchingAttribute( AttributeDefinitionViewModelCollection vm )
        {
            // The selection is cleared before the row leaves the list, and the definition the row
            // held is not put back into the available list here.
            vm.SelectedItem = null;

            this._SelectedAttributeDefinitions.Remove( vm );
        }




        private void LoadAvailableAttributeDefinitions( IEnumerable<AbstractAttributeDefinition> definitions )
        {
            // Definitions whose description starts with a dot are never offered, and since
            // selection is joined against this list, a stored key for such a definition gets no
            // row and is gone after the next save.
            var definitionViewModels = definitions
                .Where( d => !d.Description.StartsWith( "." ) ) // Filter all attributes with the dot
                .Select( d => new AttributeDefinitionViewModel( d, Entity.Value ) )
                .ToArray();

            this._AvailableAttributeDefinitions.Clear();
            this._AvailableAttributeDefinitions.AddRange( definitionViewModels );

            // Raising the command property makes bindings fetch a fresh command whose can-execute
            // check sees the new list.
            this.RaisePropertyChanged( nameof( this.AddMatchingAttributeCommand ) );
        }

        private void LoadSelectedAttributeDefinitions( IEnumerable<ushort> keys )
        {
            // Join keeps only keys that have an available definition and follows key order: keys
            // [7, 3, 9] against definitions 3 and 7 give rows for 7 then 3, and 9 is dropped.
            AttributeDefinitionViewModel[] selectedDefinitionViewModels = keys.Join(
                    this._AvailableAttributeDefinitions,
                    key => key,
                    vm => vm.Key,
                    ( key, vm ) => vm )
                .ToArray();

            IEnumerable<AttributeDefinitionViewModelCollection> attributeDefinitionViewModelCollections = selectedDefinitionViewModels.Select( vm => new AttributeDefinitionViewModelCollection( this._AvailableAttributeDefinitions ) { SelectedItem = vm } );

            this._SelectedAttributeDefinitions.Clear();
            this._SelectedAttributeDefinitions.AddRange( attributeDefinitionViewModelCollections );

            // Chosen definitions leave the available list so they are not offered twice, while the
            // rows still hold them as their selected item.
            this._AvailableAttributeDefinitions.RemoveRange( selectedDefinitionViewModels );
        }

        private void LoadConfiguration()
        {
            if( this._DestinationConfiguration == null )
            {
                return;
            }

            // Any exception is swallowed; if it happens before the available list is cleared, the
            // placeholder definitions and rows from the constructor stay in place.
            try
            {
                this.LoadAvailableAttributeDefinitions( this._DestinationConfiguration.MeasurementAttributes );
                // Selection is rebuilt against the real definitions, because the placeholder rows
                // hold objects that are no longer in the available list.
                this.LoadSelectedAttributeDefinitions( this.Model.ExtendExistingMeasurementsKeys );
            }
            catch
            {
                // ignored
            }
        }

        public void SaveToModel()
        {
            // One key is written per row, in row order, so the stored list mirrors the rows as
            // shown.
            this.Model.ExtendExistingMeasurementsKeys = this._SelectedAttributeDefinitions.Select( vm => vm.SelectedItem ).Select( vm => vm.Model.Key ).ToList();
            this.Model.AggregationMeasurementSelection = this.AggregationMeasurementSelection;
            // With no filter editor assigned, the search condition is stored as null.
            this.Model.MeasurementSearchCondition = this.FilterConditionEditor?.SearchFilter;
        }



        private readonly Configuration _DestinationConfiguration;
        private readonly BulkObservableCollection<AttributeDefinitionViewModel> _AvailableAttributeDefinitions = new BulkObservableCollection<AttributeDefinitionViewModel>();
        private readonly BulkObservableCollection<AttributeDefinitionViewModelCollection> _SelectedAttributeDefinitions = new BulkObservableCollection<AttributeDefinitionViewModelCollection>();

        private FilterConditionEditorViewModel _FilterConditionEditor;
        private bool _IsMeasurementAggregationSupported;
        /// <summary>
        /// Aggregation measurements stay selected until another value is assigned.
        /// </summary>
        private AggregationMeasurementSelection _AggregationMeasurementSelection = AggregationMeasurementSelection.AggregationMeasurements;
    }
}
