/*
 * Builds one row of a catalog attribute mapping, choosing the destination for a source attribute
 * from a stored mapping or, failing that, from the automatic match.
 */
using System.Collections.Generic;
using System.Linq;
using Zenlelio.WELVIREL.NGPS.Data.Qdb.Controls.Wpf.Viewmodels;
using Zenlelio.WELVIREL.PiWeb.Api.DataService.Rest;
using Zenlelio.WELVIREL.Synchronization.Rest;

namespace Zenlelio.WELVIREL.Synchronization.UI.ViewModels
{
	public class CatalogAttributeMappingViewModel : AttributeAttributeMappingBaseViewModel
	{
		public CatalogAttributeMappingViewModel(AbstractAttributeDefinition model, DatabaseSynchronizationCatalogAttributeMapping mapping, ICollection<AbstractAttributeDefinitionViewModel> availableMappings) 
			: 
			base(model, Entity.Catalog, availableMappings)
		{
			UseAutoMappingAttribute = mapping == null;
			// A stored mapping whose destination key is null turns auto mapping off without
			// choosing a destination here; an unknown key yields a null destination.
			if (mapping?.DestinationKey != null)
			{
				DestinationAttribute = availableMappings.FirstOrDefault(a => a.Key == mapping.DestinationKey.Value);
				UseAutoMappingAttribute = false;
			}
			if (UseAutoMapping && AutoMapping != null)
			{
				DestinationAttribute = AutoMapping;
			}
		}
	}
}
