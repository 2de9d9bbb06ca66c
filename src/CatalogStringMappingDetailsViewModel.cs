/*
 * Lets the user pick which string attributes of a source catalog are synchronized and in what
 * order, and writes that ordered selection into a synchronization key mapping. The constructor
 * filters the catalog's attributes to strings, restores the stored selection and order, and keeps
 * the unreordered list for comparison. Toggling a row or reordering the list rechecks whether the
 * attributes are still in catalog order with every one selected, which is what UseAutoMapping
 * reports, and then raises Changed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using Zenlelio.WELVIREL.NGPS.Data.Qdb;
using Zenlelio.WELVIREL.NGPS.Data.Qdb.Controls.Wpf.Viewmodels;
using Zenlelio.WELVIREL.PiWeb.Api.DataService.Rest;
using Zenlelio.WELVIREL.PiWeb.Common.Collections;
using Zenlelio.WELVIREL.PiWeb.Common.Util;
using Zenlelio.WELVIREL.Synchronization.Rest;

namespace Zenlelio.WELVIREL.Synchronization.UI.ViewModels
{
	public class CatalogStringMappingDetailsViewModel : ViewModelBase, IAttributeMappingDetailsViewModel
	{
		private readonly Configuration                                                     _SourceConfiguration;
		private readonly IList<AbstractAttributeDefinitionViewModel>                       _OriginalSourceAttributes;
		private ObservableCollection<AbstractAttributeDefinitionViewModel>                 _SourceAttributes;
		private bool                                                                       _UseAutoMapping;

		public CatalogStringMappingDetailsViewModel(Configuration sourceConfiguration, CatalogCollection sourceCatalogs, CatalogAttributeDefinition sourceAttribute, DatabaseSynchronizationAttributeKeyMapping attributeMapping = null)
		{
			_SourceConfiguration        = sourceConfiguration;

			if ((_SourceConfiguration == null) || (sourceCatalogs == null) || (sourceAttribute == null))
				return;

			var sourceCatalog = sourceCatalogs[sourceAttribute.Catalog];
			if (sourceCatalog == null)
				return;

			CatalogName               = sourceCatalog.Name;

			_OriginalSourceAttributes = sourceCatalog.ValidAttributes.Select(a => new AbstractAttributeDefinitionViewModel(
				                                                _SourceConfiguration.GetDefinition(a),
																Entity.Catalog,
																DataChange.ManuallyImported)).Where(a => a.DataType == AttributeDefinitionType.String).ToList();
			SourceAttributes          = new ObservableCollection<AbstractAttributeDefinitionViewModel>(_OriginalSourceAttributes);
			// Attached before the stored order is restored, so each Move in the loop below already
			// runs the check; nothing can have subscribed to Changed yet at that point.
			SourceAttributes.CollectionChanged += OnSourceAttributesChanged;

			// A non-empty stored list means a custom selection: everything is switched off, then
			// each stored key that still exists is switched on and moved to the next slot.
			// Example: catalog [A, B, C] with stored [C, A] ends as [C, A, B] with B off.
			if (attributeMapping?.SourceCatalogAttributes?.Any() == true)
			{
				SourceAttributes.ForEach(a => a.Synchronize = false);
				// Bounding by SourceAttributes.Count stops Move from getting a target index past
				// the end. Stored keys that no longer exist are skipped and take no slot.
				var position = 0;
				for (var i = 0; i < attributeMapping.SourceCatalogAttributes.Count && position < SourceAttributes.Count; ++i)
				{
					var attribute = SourceAttributes.FirstOrDefault(a => a.Key == attributeMapping.SourceCatalogAttributes[i]);
					if (attribute != null)
					{
						attribute.Synchronize = true;
						SourceAttributes.Move(SourceAttributes.IndexOf(attribute), position++);
					}
				}
			}
			else
			{
				// No stored list, or an empty one, selects every string attribute in catalog
				// order, which is the automatic state.
				SourceAttributes.ForEach(a => a.Synchronize = true);
			}

			CheckForModifications();
		}

		public ICommand ToggleSynchronizationCommand => new RelayCommand<AbstractAttributeDefinitionViewModel>(ExecuteToggleSynchronization);

		public string CatalogName { get; }

		public ObservableCollection<AbstractAttributeDefinitionViewModel> SourceAttributes
		{
			get { return _SourceAttributes; }
			private set { Set(ref _SourceAttributes, value); }
		}

		private void OnSourceAttributesChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			CheckForModifications();
			RaiseChanged();
		}

		private void ExecuteToggleSynchronization(AbstractAttributeDefinitionViewModel attribute)
		{
			attribute.Synchronize = !attribute.Synchronize;
			CheckForModifications();
			RaiseChanged();
		}

		private void CheckForModifications()
		{
			// When the lengths differ the check returns without changing UseAutoMapping.
			if (_OriginalSourceAttributes.Count != SourceAttributes.Count)
				return;

			// Both lists hold the same objects, so the original list supplies only the starting
			// order and the flags are read from the current list. Example: catalog [A, B] shown as
			// [B, A], or with B off, gives false.
			if (_OriginalSourceAttributes.Where((t, i) => SourceAttributes[i].Key != t.Key || !SourceAttributes[i].Synchronize).Any())
			{
				UseAutoMapping = false;
				return;
			}

			UseAutoMapping = true;
		}

		private void RaiseChanged()
		{
			Changed?.Invoke(this, EventArgs.Empty);
		}

		#region IAttributeMappingDetailsViewModel

		public event EventHandler<EventArgs>    Changed;

		public bool UseAutoMapping
		{
			get { return _UseAutoMapping; }
			private set { Set(ref _UseAutoMapping, value); }
		}

		public void WriteMappings(DatabaseSynchronizationAttributeKeyMapping mapping)
		{
			// List order is the synchronization order restored by the constructor. Without the
			// source catalog there is no list, and none is written.
			mapping.SourceCatalogAttributes = SourceAttributes?.Where(a => a.Synchronize).Select(a => a.Key).ToList();
		}

		#endregion
	}
}
