/*
 * Builds a destination configuration with three measurement attributes and two catalogs. It opens
 * the catalog page and then the measurement page on one shared settings object, acting on each as
 * a user would. It then prints the catalog update flags, the matching keys and the measurement
 * selection that the settings hold afterwards.
 */
using System;
using System.Linq;
using Zenlelio.WELVIREL.PiWeb.Api.DataService.Rest;
using Zenlelio.WELVIREL.Synchronization.Rest;
using Zenlelio.WELVIREL.Synchronization.UI.ViewModels;

namespace Zenlelio.WELVIREL.Synchronization.UI.Example
{
	/// <summary>
	/// Does a host's part: opens the catalog update and the measurement matching pages on the
	/// settings, acts on them as a user would, and prints the settings they end with.
	/// </summary>
	internal static class Program
	{
		private static void Main()
		{
			// Keys 4, 6 and 8 are the measurement attributes the measurement page is given.
			var destinationConfiguration = new Configuration
			{
				MeasurementAttributes = new AbstractAttributeDefinition[]
				{
					new AttributeDefinition(4, "Time", AttributeType.DateTime, 0, false),
					new AttributeDefinition(6, "Batch", AttributeType.AlphaNumeric, 255, false),
					new AttributeDefinition(8, "Operator", AttributeType.AlphaNumeric, 255, false)
				}
			};
			var destinationCatalogs = new CatalogCollection(new[]
			{
				new Catalog { Uuid = Guid.NewGuid(), Name = "Machines" },
				new Catalog { Uuid = Guid.NewGuid(), Name = "Operators" }
			});
			// Key 4 is stored as a matching key before either page reads the settings.
			var settings = new DatabaseSynchronizationSettingsRest { ExtendExistingMeasurementsKeys = { 4 } };

			var catalogPage = new CatalogSettingsViewModel(settings, destinationCatalogs);
			// This toggles the second row the page lists.
			catalogPage.ToggleSettingCommand.Execute(catalogPage.Settings[1]);

			var measurementPage = new MeasurementSynchronizationSettingsViewModel(settings, destinationConfiguration);
			measurementPage.AddMatchingAttributeCommand.Execute(null);
			// Called before printing, so the output shows what the page writes back into settings.
			measurementPage.SaveToModel();

			// The indexer gives null for a uuid not in destinationCatalogs, so each stored entry
			// must name one of these two catalogs.
			foreach (var update in settings.CatalogSettings)
				Console.WriteLine($"Catalog {destinationCatalogs[update.Catalog].Name}: update {update.Update}");
			// Keys print with a K prefix; for example, keys 4 and 6 print as "K4, K6".
			Console.WriteLine("Match measurements by: " + string.Join(", ", settings.ExtendExistingMeasurementsKeys.Select(k => "K" + k)));
			// The enum prints by name; the default value 0 prints as AllMeasurements.
			Console.WriteLine("Measurements: " + settings.AggregationMeasurementSelection);
		}
	}
}
