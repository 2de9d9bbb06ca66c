/*
 * Maps each attribute of a source catalog to an attribute of the destination catalog and writes
 * the edited choices into a synchronization key mapping. The constructor resolves both catalogs,
 * builds one row per valid source attribute against a shared list of destination attributes, and
 * subscribes to each row's Changed event. A row change re-raises UseAutoMapping, which is computed
 * from the rows, and raises this view model's own Changed. WriteMappings stores only the rows that
 * are not auto-mapped.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using Zenlelio.WELVIREL.NGPS.Data.Qdb.Controls.Wpf.Viewmodels;
using Zenlelio.WELVIREL.PiWeb.Api.DataService.Rest;
using Zenlelio.WELVIREL.PiWeb.Common.Collections;
using Zenlelio.WELVIREL.PiWeb.Common.Util;
using Zenlelio.WELVIREL.Synchronization.Rest;

namespace Zenlelio.WELVIREL.Synchronization.UI.ViewModels
{
	public class CatalogCatalogMappingDetailsViewModel : ViewModelBase, IAttributeMappingDetailsViewModel
	{
		private readonly Configuration _DestinationConfiguration;
		private ObservableCollection<CatalogAttributeMappingViewModel> _CatalogAttributeMappings;
		private string _CatalogName;

		/// <summary>
		/// Every early return leaves CatalogAttributeMappings empty, so UseAutoMapping is true and
		/// WriteMappings writes no catalog mappings.
		/// </summary>
		public CatalogCatalogMappingDetailsViewModel(CatalogAttributeDefinition source, CatalogAttributeDefinition destination, Configuration sourceConfiguration, CatalogCollection sourceCatalogs, Configuration destinationConfiguration, CatalogCollection destinationCatalogs, DatabaseSynchronizationAttributeKeyMapping attributeMapping = null)
		{
			_DestinationConfiguration       = destinationConfiguration;
			CatalogAttributeMappings        = new ObservableCollection<CatalogAttributeMappingViewModel>();
			CatalogName                     = null;

			if ((_DestinationConfiguration == null) || (destinationCatalogs == null) || (destination == null))
				return;

			var destinationCatalog = destinationCatalogs[destination.Catalog];
			if(destinationCatalog == null)
				return;

			// Set before the source checks, so the destination catalog name still shows when the
			// source catalog cannot be resolved.
			CatalogName         = destinationCatalog.Name;

			if ((sourceCatalogs == null) || (sourceConfiguration == null))
				return;

			var sourceCatalog = sourceCatalogs[source.Catalog];
			if (sourceCatalog == null)
				return;

			// Built once, and the same list is passed to every row, so all rows choose from one
			// set of destination attributes.
			var destinationAttributes = destinationCatalog.ValidAttributes.Select(a => new AbstractAttributeDefinitionViewModel(
				                            _DestinationConfiguration.GetDefinition(a),
												Entity.Catalog,
				                            DataChange.ManuallyImported)).ToList();

			var mappings = new ObservableCollection<CatalogAttributeMappingViewModel>();
			foreach (var key in sourceCatalog.ValidAttributes)
			{
				var definition = sourceConfiguration.GetDefinition(key);
				// A source key without a stored catalog mapping passes null, which starts its row
				// in auto mapping.
				var mapping = attributeMapping?.CatalogMappings?.FirstOrDefault(m => m.SourceKey == key);
				mappings.Add(new CatalogAttributeMappingViewModel(definition, mapping, destinationAttributes));				
			}

			mappings.ForEach(m => m.Changed += OnCatalogMappingChanged);

			CatalogAttributeMappings = mappings;
		}

		/// <summary>
		/// A new command object is created on each read. A row can be removed only if it allows it
		/// and still belongs to this list.
		/// </summary>
		public ICommand RemoveCatalogMappingCommand => new RelayCommand<CatalogAttributeMappingViewModel>(ExecuteRemoveCatalogMapping,
		                                                                                                  mapping => mapping.CanRemove && (CatalogAttributeMappings?.Contains(mapping) ?? false));

		public ObservableCollection<CatalogAttributeMappingViewModel> CatalogAttributeMappings
		{
			get { return _CatalogAttributeMappings; }
			private set { Set(ref _CatalogAttributeMappings, value); }
		}

		public string CatalogName
		{
			get { return _CatalogName; }
			private set { Set(ref _CatalogName, value); }
		}

		private void OnCatalogMappingChanged(object sender, EventArgs e)
		{
			RaisePropertyChanged(nameof(UseAutoMapping));
			RaiseChanged();
		}

		private void ExecuteRemoveCatalogMapping(CatalogAttributeMappingViewModel mapping)
		{
			if (mapping != null)
			{
				// The row stays but loses its destination and leaves auto mapping, so
				// WriteMappings stores it with a null DestinationKey rather than dropping it.
				mapping.Destination = null;
				mapping.UseAutoMapping = false;
			}
		}

		private void RaiseChanged()
		{
			Changed?.Invoke(this, EventArgs.Empty);
		}

		#region IAttributeMappingDetailsViewModel

		public event EventHandler<EventArgs> Changed;

		public bool UseAutoMapping => CatalogAttributeMappings.All(m => m.UseAutoMapping);

		public void WriteMappings(DatabaseSynchronizationAttributeKeyMapping mapping)
		{
			// Cleared first so the result reflects only the current rows: with one auto row and
			// one row pointing to a destination, exactly one entry is written.
			mapping.CatalogMappings.Clear();
			foreach (var catalogAttributeMapping in CatalogAttributeMappings)
			{
				if(catalogAttributeMapping.UseAutoMapping)
					continue;

				mapping.CatalogMappings.Add(new DatabaseSynchronizationCatalogAttributeMapping
				                            {
					                            SourceKey = catalogAttributeMapping.Model.Key,
												DestinationKey = catalogAttributeMapping.Destination?.Key,
				                            });
			}
		}

		#endregion
	}
}
