namespace Zenlelio.WELVIREL.Synchronization.UI.ViewModels
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using System.Linq;
	using System.Reactive.Disposables;
	using System.Reactive.Linq;
	using System.Windows.Data;
	using System.Windows.Input;
	using GalaSoft.MvvmLight.CommandWpf;
	using Zenlelio.WELVIREL.NGPS.Data.Qdb.Controls.Wpf.Viewmodels;
	using Zenlelio.WELVIREL.PiWeb.Api.Common.Data;
	using Zenlelio.WELVIREL.PiWeb.Api.DataService.Rest;
	using Zenlelio.WELVIREL.PiWeb.Common.Collections;
	using Zenlelio.WELVIREL.PiWeb.Common.Util;
	using Zenlelio.WELVIREL.PiWeb.UI.Messaging;
	using Zenlelio.WELVIREL.PiWeb.UI.Mvvm;
	using Zenlelio.WELVIREL.Synchronization.Rest;

	/// <summary>
	/// Provides the business logic for the page that allows attribute mapping.
	/// </summary>
	public class AttributeMappingViewModel : ViewModelBase<DatabaseSynchronizationSettingsRest>, IDisposable
	{
		private readonly Configuration _SourceConfiguration;
		private readonly Configuration _DestinationConfiguration;
		private readonly CatalogCollection _DestinationCatalogs;
		private readonly InspectionPlanPart _SamplePart;
		private readonly InspectionPlanCharacteristic _SampleCharacteristic;
		private readonly SimpleMeasurement _SampleMeasurement;
		private readonly DataValue _SampleValue;
		private readonly bool _SupportsExtendedMeasurementAttributeMapping;

		private readonly CatalogCollection _SourceCatalogs;
		private CompositeDisposable _Subscription;

		private bool _IsLoading;
		private bool _IsInitialized;
		private ObservableCollection<IAttributeMappingViewModelItem> _Mappings;
		private List<AbstractAttributeDefinitionViewModel> _DestinationAttributes;

		/// <summary>
		/// Initializes a new instance of the <see cref="AttributeMappingViewModel"/> class.
		/// </summary>
		/// <param name="model">The settings model.</param>
		/// <param name="sourceConfiguration">The instance configuration of the source instance.</param>
		/// <param name="sourceCatalogs">The catalog collection of the source instance.</param>
		/// <param name="destinationConfiguration">The instance configuration of the destination instance.</param>
		/// <param name="destinationCatalogs">The catalog collection of the destination instance.</param>
		/// <param name="samplePart">The sample part used for value lookups of the service.</param>
		/// <param name="sampleCharacteristic">The sample characteristic used for value lookups of the service.</param>
		/// <param name="sampleMeasurement">The sample measurement used for value lookups of the service.</param>
		/// <param name="sampleValue">The sample value used for value lookups of the service.</param>
		/// <param name="supportsExtendedMeasurementAttributeMapping">Gets whether the destination service supports extended measurement attribute mapping.</param>
		public AttributeMappingViewModel(DatabaseSynchronizationSettingsRest model, Configuration sourceConfiguration, CatalogCollection sourceCatalogs, Configuration destinationConfiguration, CatalogCollection destinationCatalogs, InspectionPlanPart samplePart = null, InspectionPlanCharacteristic sampleCharacteristic = null, SimpleMeasurement sampleMeasurement = null, DataValue sampleValue = null, bool supportsExtendedMeasurementAttributeMapping = false)
			: base(model)
		{
			if (sourceConfiguration == null)
				throw new ArgumentNullException(nameof(sourceConfiguration));

			if (sourceCatalogs == null)
				throw new ArgumentNullException(nameof(sourceCatalogs));

			if (destinationConfiguration == null)
				throw new ArgumentNullException(nameof(destinationConfiguration));

			if (destinationCatalogs == null)
				throw new ArgumentNullException(nameof(destinationCatalogs));

			_SourceConfiguration = sourceConfiguration;
			_SourceCatalogs = sourceCatalogs;
			_DestinationConfiguration = destinationConfiguration;
			_DestinationCatalogs = destinationCatalogs;
			_SamplePart = samplePart;
			_SampleCharacteristic = sampleCharacteristic;
			_SampleMeasurement = sampleMeasurement;
			_SampleValue = sampleValue;
			_SupportsExtendedMeasurementAttributeMapping = supportsExtendedMeasurementAttributeMapping;

			// Loading is raised before initialization; Initialize clears it again when it
			// finishes.
			this.IsLoading = true;
			this.Initialize();
		}

		/// <summary>
		/// Gets the command that removes all selected attribute mappings.
		/// </summary>
		public ICommand RemoveMappingsCommand
		{
			get
			{
				// Removal is possible only when the selection holds at least one removable mapping
				// item.
				return new RelayCommand<IEnumerable>(mappings => this.ExecuteRemoveMappings(mappings.OfType<IAttributeMappingViewModelItem>()),
						mappings => mappings != null && mappings.OfType<IAttributeMappingViewModelItem>().Any(m => m.CanRemove), false);
			}
		}

		/// <summary>
		/// Gets the command that resets all attribute mappings to default.
		/// </summary>
		public ICommand ResetMappingsCommand
		{
			get
			{
				return new RelayCommand(this.ExecuteResetMappings, false);
			}
		}

		/// <summary>
		/// Gets the command that removes the specified mapping.
		/// </summary>
		public ICommand RemoveMappingCommand
		{
			get
			{
				return new RelayCommand<IAttributeMappingViewModelItem>(this.ExecuteRemoveMapping, false);
			}
		}

		/// <summary>
		/// Gets the add value mapping command.
		/// </summary>
		public ICommand AddValueMappingCommand
		{
			get
			{
				// A value mapping needs a destination attribute, so adding one is disabled while
				// none exist.
				return new RelayCommand(this.ExecuteAddValueMapping, () => this._DestinationAttributes.Any(), false);
			}
		}

		/// <summary>
		/// Gets the messenger.
		/// </summary>
		public IMessenger Messenger
		{
			get
			{
				return this.MessengerInstance;
			}
		}

		/// <summary>
		/// Gets whether this instance is loading data.
		/// </summary>
		public bool IsLoading
		{
			get
			{
				return this._IsLoading;
			}

			private set
			{
				this.Set(ref this._IsLoading, value, "IsLoading");
			}
		}

		/// <summary>
		/// Gets whether this instance is initialized successfully.
		/// </summary>
		public bool IsInitialized
		{
			get
			{
				return this._IsInitialized;
			}

			private set
			{
				this.Set(ref this._IsInitialized, value, "IsInitialized");
			}
		}

		/// <summary>
		/// Gets all mappings.
		/// </summary>
		public ObservableCollection<IAttributeMappingViewModelItem> Mappings
		{
			get
			{
				return this._Mappings;
			}

			private set
			{
				this.Set(ref this._Mappings, value, "Mappings");
			}
		}

		/// <summary>
		/// Resets all attribute mappings to default values.
		/// </summary>
		private void ExecuteResetMappings()
		{
			// Clearing both stored lists before reinitializing rebuilds every mapping from its
			// default state.
			this.Model.Values.Clear();
			this.Model.Mapping.Clear();

			this.Initialize();
		}

		/// <summary>
		/// Adds a new value mapping.
		/// </summary>
		private void ExecuteAddValueMapping()
		{
			// Repeats the command's can-execute condition, in case the method is invoked while no
			// destination attribute exists.
			if (!this._DestinationAttributes.Any())
				return;

			var createViewModel = new ValueAttributeMappingCreateViewModel(this._DestinationAttributes, this._DestinationCatalogs, this._DestinationConfiguration);

			// show mapping attribute creation dialog
			var dialogResult = this.Messenger.RequestView(createViewModel, true, false);

			// The dialog result is nullable. Only an explicit confirmation adds the mapping.
			if (dialogResult == true)
			{
				// get new mapping
				var mapping = new ValueAttributeMappingViewModel(createViewModel.Description, createViewModel.Destination, this._DestinationAttributes, this._DestinationCatalogs, this._DestinationConfiguration);

				// add to mapping list
				this.Mappings.Add(mapping);
				this._Subscription.Add(Observable.FromEventPattern(mapping, nameof(IAttributeMappingViewModelItem.Changed))
					.ObserveOnDispatcher()
					.Subscribe(s => this.OnMappingChanged()));

				// The new mapping is written to the settings and duplicate flags are refreshed.
				this.OnMappingChanged();
			}
		}

		/// <summary>
		/// Removes all specified mappings.
		/// </summary>
		/// <param name="mappings">The mappings to be removed.</param>
		private void ExecuteRemoveMappings(IEnumerable<IAttributeMappingViewModelItem> mappings)
		{
			// The input is copied first, because removing items from Mappings can change a
			// selection collection that is bound to it while it is being enumerated.
			foreach (var mapping in mappings.ToArray())
			{
				// only remove mappings that can be removed
				if (mapping.CanRemove)
				{
					// check for attribute mapping that could not be removed
					var attributeMapping = mapping as AttributeAttributeMappingViewModel;
					// Attribute mappings belong to a source attribute and stay in the list.
					// Removing one only clears its target.
					if (attributeMapping != null)
						attributeMapping.Destination = null;

					// check for value mapping -> remove the whole item from the list since they can be added multiple times
					var valueMapping = mapping as ValueAttributeMappingViewModel;
					// Value mappings can exist several times, so the whole item is removed.
					if (valueMapping != null)
						this.Mappings.Remove(valueMapping);
				}
			}

			this.OnMappingChanged();
		}

		/// <summary>
		/// Removes the specified mapping.
		/// </summary>
		/// <param name="item">The mapping to remove.</param>
		private void ExecuteRemoveMapping(IAttributeMappingViewModelItem item)
		{
			var attributeMapping = item as AttributeAttributeMappingViewModel;
			if (attributeMapping != null)
			{
				// Automatic mapping is switched off here as well. The cleared mapping is then
				// written with no destination key instead of being omitted from the settings.
				attributeMapping.Destination = null;
				attributeMapping.UseAutoMapping = false;
			}

			var valueMapping = item as ValueAttributeMappingViewModel;
			if (valueMapping != null)
				this.Mappings.Remove(valueMapping);

			this.OnMappingChanged();
		}

		/// <summary>
		/// Initializes this instance.
		/// </summary>
		private void Initialize()
		{
			// The constructor already rejects null for both of these. This guard only matters when
			// the method is reached again through a reset.
			if (this._DestinationConfiguration == null || this._DestinationCatalogs == null)
				return;

			try
			{
				// refresh destination attribute definitions
				this._DestinationAttributes = new List<AbstractAttributeDefinitionViewModel>();
				// Destination attribute definitions are collected for characteristics, parts,
				// measurements and values, in that order. Each becomes an update definition that
				// the mappings can offer as a target.
				this._DestinationAttributes.AddRange(this._DestinationConfiguration?.GetDefinitions(Entity.Characteristic).Select(a => new AbstractAttributeDefinitionViewModel(a, Entity.Characteristic, DataChange.Update)));
				this._DestinationAttributes.AddRange(this._DestinationConfiguration?.GetDefinitions(Entity.Part).Select(a => new AbstractAttributeDefinitionViewModel(a, Entity.Part, DataChange.Update)));
				this._DestinationAttributes.AddRange(this._DestinationConfiguration?.GetDefinitions(Entity.Measurement).Select(a => new AbstractAttributeDefinitionViewModel(a, Entity.Measurement, DataChange.Update)));
				this._DestinationAttributes.AddRange(this._DestinationConfiguration?.GetDefinitions(Entity.Value).Select(a => new AbstractAttributeDefinitionViewModel(a, Entity.Value, DataChange.Update)));

				// create new mapping list
				var mappings = new List<IAttributeMappingViewModelItem>();
				mappings.AddRange(this.CreateMappings(Entity.Part, this._SamplePart));
				mappings.AddRange(this.CreateMappings(Entity.Characteristic, this._SampleCharacteristic));
				mappings.AddRange(this.CreateMappings(Entity.Measurement, this._SampleMeasurement));
				mappings.AddRange(this.CreateMappings(Entity.Value, this._SampleValue));

				// create value mapping from model
				mappings.AddRange(this.Model.Values.Select(v =>
				{
					// find destination attribute definition
					var destinationAttributeDefinition = this._DestinationAttributes.FirstOrDefault(a => a.Key == v.DestinationKey);

					// if attribute could be found
					if (destinationAttributeDefinition != null)
					{
						// get mapping
						return new ValueAttributeMappingViewModel(v.SourceValue, destinationAttributeDefinition, this._DestinationAttributes, this._DestinationCatalogs, this._DestinationConfiguration);
					}

					return null;
				}).FilterNull());

				this.Mappings = new ObservableCollection<IAttributeMappingViewModelItem>(mappings);

				// Items are grouped by Entity. Live grouping is off, so editing an item does not
				// move it between groups.
				var listCollectionView = CollectionViewSource.GetDefaultView(this.Mappings) as ListCollectionView;
				if (listCollectionView is object && listCollectionView.CanGroup)
				{
					listCollectionView.GroupDescriptions.Add(new PropertyGroupDescription("Entity"));
					listCollectionView.IsLiveGrouping = false;
				}

				// attach mapping changed; a reset first ends the subscriptions of the old items
				this._Subscription?.Dispose();
				this._Subscription = new CompositeDisposable(this.Mappings.Select(m =>
					Observable.FromEventPattern(m, nameof(IAttributeMappingViewModelItem.Changed))
						.ObserveOnDispatcher()
						.Subscribe(s => this.OnMappingChanged())));

				this.CheckForDuplicates();

				this.IsInitialized = true;
			}
			catch (Exception)
			{
				// initialization failed, the page stays uninitialized
			}
			finally
			{
				this.IsLoading = false;
			}
		}

		/// <summary>
		/// Creates the specified mappings.
		/// </summary>
		/// <param name="entity">The entity.</param>
		/// <param name="sampleValueProvider">The sample value provider.</param>
		/// <returns>A list of mappings.</returns>
		private IEnumerable<AttributeAttributeMappingViewModel> CreateMappings(Entity entity, IAttributeItem sampleValueProvider)
		{
			// The targets offered to a source entity are its own entity's destination attributes,
			// plus extra ones. Part sources can also target measurement attributes.
			var destinationAttributes = this._DestinationAttributes.Where(a => a.EntityType == entity).ToList();

			if (entity == Entity.Part)
			{
				destinationAttributes.AddRange(this._DestinationAttributes.Where(a => a.EntityType == Entity.Measurement));
			}

			// With extended measurement mapping, measurement sources may also target part and
			// value attributes. Without it they see only measurement attributes.
			if (entity == Entity.Measurement && this._SupportsExtendedMeasurementAttributeMapping)
			{
				destinationAttributes.AddRange(this._DestinationAttributes.Where(a => a.EntityType == Entity.Part || a.EntityType == Entity.Value));
			}

			// generate mappings
			return this._SourceConfiguration?.GetDefinitions(entity).Select(a => new AttributeAttributeMappingViewModel(a, entity, this.Model.Mapping.FirstOrDefault(m => m.SourceKey == a.Key), destinationAttributes, this._SourceCatalogs, this._SourceConfiguration, this._DestinationCatalogs, this._DestinationConfiguration, sampleValueProvider, this._SupportsExtendedMeasurementAttributeMapping));
		}

		/// <summary>
		/// Checks for duplicate targets.
		/// </summary>
		private void CheckForDuplicates()
		{
			// All flags are cleared first. Otherwise a mapping stays flagged after its clash has
			// been resolved.
			this.Mappings.ForEach(m => m.DuplicateDestination = false);

			// Duplicates are found by destination key across attribute and value mappings
			// together. Every member of a clashing group is flagged. For example, if three
			// mappings target keys 5, 5 and 7, both key-5 mappings are flagged and the key-7 one
			// is not.
			foreach (var mapping in this.Mappings.Where(m => m.Destination != null).GroupBy(m => m.Destination.Key).Where(grp => grp.Count() > 1).SelectMany(g => g))
				mapping.DuplicateDestination = true;
		}

		/// <summary>
		/// The <see cref="Mappings"/> have been changed.
		/// </summary>
		private void OnMappingChanged()
		{
			// The stored key mappings are rebuilt from scratch on every change, so the model
			// always mirrors the current list.
			this.Model.Mapping.Clear();

			// remap attribute mappings
			foreach (var mapping in this.Mappings.OfType<AttributeAttributeMappingViewModel>())
			{
				// An attribute mapping is written only when the user has overridden it: either the
				// mapping itself or its details are not on automatic. Fully automatic mappings are
				// left out of the settings.
				if (!mapping.UseAutoMapping || (mapping.Details != null && !mapping.Details.UseAutoMapping))
				{
					var mappingEntity = new DatabaseSynchronizationAttributeKeyMapping
					{
						SourceKey = mapping.Key,
						DestinationKey = mapping.Destination?.Key
					};

					// Detail mappings are added to the entry only when the details are not
					// automatic.
					if (mapping.Details?.UseAutoMapping == false)
					{
						mapping.Details?.WriteMappings(mappingEntity);
					}

					this.Model.Mapping.Add(mappingEntity);
				}
			}

			// Value mappings are rebuilt the same way, replacing whatever the model held before.
			this.Model.Values.Clear();

			// remap value mappings
			foreach (var mapping in this.Mappings.OfType<ValueAttributeMappingViewModel>())
			{
				// do not map destination to null
				if (mapping.Destination != null)
					this.Model.Values.Add(new DatabaseSynchronizationAttributeValueMapping
					{
						SourceValue = mapping.Description,
						DestinationKey = mapping.Destination.Key
					});
			}

			this.CheckForDuplicates();
		}

		/// <summary>
		/// Releases unmanaged and - optionally - managed resources.
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);
		}

		/// <summary>
		/// Releases unmanaged and - optionally - managed resources.
		/// </summary>
		/// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Ends the per-item change subscriptions, so disposed items no longer write into
				// the settings.
				this._Subscription?.Dispose();
			}
		}
	}
}
