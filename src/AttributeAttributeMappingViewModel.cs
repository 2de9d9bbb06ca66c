/*
 * Adds to the base mapping row the source attribute's key, texts and sample value, a
 * DuplicateDestination flag that others set, and a details view model chosen by whether the
 * source, the destination or both are catalog attributes. The constructor restores the destination
 * and the auto-mapping flag from the saved entry by writing the base's stored fields, so nothing
 * is raised. It then builds details from that entry. Later destination changes go through the
 * base's Update, which calls OnDestinationChanged to rebuild details without the saved entry. A
 * change inside the details is raised again as the row's Changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenlelio.WELVIREL.NGPS.Data.Qdb;
using Zenlelio.WELVIREL.NGPS.Data.Qdb.Controls.Wpf.Viewmodels;
using Zenlelio.WELVIREL.PiWeb.Api.Common.Data;
using Zenlelio.WELVIREL.PiWeb.Api.DataService.Rest;
using Zenlelio.WELVIREL.Synchronization.Rest;

namespace Zenlelio.WELVIREL.Synchronization.UI.ViewModels
{
	/// <summary>
	/// One source attribute on the attribute mapping page, with the details of its catalog mapping
	/// where the source or the destination is a catalog attribute.
	/// </summary>
	public class AttributeAttributeMappingViewModel : AttributeAttributeMappingBaseViewModel, IAttributeMappingViewModelItem
	{
		/// <summary>
		/// These four are kept so details can be rebuilt whenever the destination changes.
		/// </summary>
		private readonly CatalogCollection _SourceCatalogs;
		private readonly Configuration _SourceConfiguration;
		private readonly CatalogCollection _DestinationCatalogs;
		private readonly Configuration _DestinationConfiguration;
		/// <summary>
		/// Null when the source and destination kinds need no details; its Changed handler moves
		/// along whenever it is replaced.
		/// </summary>
		private IAttributeMappingDetailsViewModel _Details;
		private bool _DuplicateDestination;

		public AttributeAttributeMappingViewModel(AbstractAttributeDefinition model, Entity entity, DatabaseSynchronizationAttributeKeyMapping mapping, ICollection<AbstractAttributeDefinitionViewModel> availableMappings, CatalogCollection sourceCatalogs, Configuration sourceConfiguration, CatalogCollection destinationCatalogs, Configuration destinationConfiguration, IAttributeItem sampleValueProvider, bool supportsExtendedMeasurementAttributeMapping)
			: base(model, entity, availableMappings)
		{
			_SourceCatalogs = sourceCatalogs;
			_SourceConfiguration = sourceConfiguration;
			_DestinationCatalogs = destinationCatalogs;
			_DestinationConfiguration = destinationConfiguration;
			// With no provider, SampleValue stays null.
			SampleValue = sampleValueProvider?.GetAttributeValue(model.Key);

			// No saved entry means automatic mapping; a saved entry without DestinationKey maps to
			// no destination.
			UseAutoMappingAttribute = mapping == null;
			// A saved DestinationKey that no available destination has leaves the destination
			// null.
			if (mapping?.DestinationKey != null)
				DestinationAttribute = availableMappings.FirstOrDefault(a => a.Key == mapping.DestinationKey.Value);
			// With no saved entry this takes AutoMapping, which is null when no available
			// destination shares the source key.
			if (UseAutoMapping)
				DestinationAttribute = AutoMapping;

			// Only here do the details see the saved entry; rebuilds after a destination change
			// pass null.
			SetDetails(mapping);
		}

		public ushort Key => Model.Key;

		public string Description => Model.Description;

		/// <summary>
		/// For example, key 1001 gives "K1001".
		/// </summary>
		public string SubDescription => "K" + Model.Key;

		public object SampleValue { get; }

		public bool DuplicateDestination
		{
			get { return _DuplicateDestination; }
			set { Set(ref _DuplicateDestination, value); }
		}

		public IAttributeMappingDetailsViewModel Details
		{
			get { return _Details; }
			// Set raises "Details" only when a different object is assigned.
			private set { Set(ref _Details, value); }
		}

		protected override void OnDestinationChanged()
		{
			// Update calls this before it raises Destination, so listeners of Destination already
			// see the new details.
			SetDetails(null);
		}

		/// <summary>
		/// Makes the details that fit the source attribute and the current destination, reading
		/// the saved entry.
		/// </summary>
		private void SetDetails(DatabaseSynchronizationAttributeKeyMapping mapping)
		{
			// Unhooked first, so a replaced details object no longer raises the row's Changed.
			if (Details != null)
				Details.Changed -= OnDetailsChanged;

			// The cases are tried in order: catalog to catalog, then catalog to text, then text to
			// catalog. For example, a text source 1001 with the catalog destination 1003 gets
			// StringCatalog details.
			var source = Model as CatalogAttributeDefinition;
			// A cleared destination gives null here and no DataType, so every case fails and
			// details become null.
			var destination = Destination?.Model as CatalogAttributeDefinition;
			if (source != null && destination != null)
				Details = new CatalogCatalogMappingDetailsViewModel(source, destination, _SourceConfiguration, _SourceCatalogs, _DestinationConfiguration, _DestinationCatalogs, mapping);
			else if (source != null && Destination?.DataType == AttributeDefinitionType.Alphanumeric)
				Details = new CatalogStringMappingDetailsViewModel(_SourceConfiguration, _SourceCatalogs, source, mapping);
			else if (destination != null && (Model as AttributeDefinition)?.Type == AttributeType.AlphaNumeric)
				Details = new StringCatalogMappingDetailsViewModel(_DestinationConfiguration, _DestinationCatalogs, destination, mapping);
			else
				Details = null;

			if (Details != null)
				Details.Changed += OnDetailsChanged;
		}

		private void OnDetailsChanged(object sender, EventArgs e)
		{
			// Passes a change inside the details on, even though the row's destination is
			// unchanged.
			RaiseChanged();
		}
	}
}
