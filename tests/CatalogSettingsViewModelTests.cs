/*
 * Checks that the catalog page lists each catalog with its stored flag, or true where none is
 * stored, and that toggling one writes an entry for every catalog. It also checks that a null
 * catalog collection throws.
 */
using System;
using System.Linq;
using Xunit;
using Zenlelio.WELVIREL.PiWeb.Api.DataService.Rest;
using Zenlelio.WELVIREL.Synchronization.Rest;

namespace Zenlelio.WELVIREL.Synchronization.UI.ViewModels.Tests
{
	public class CatalogSettingsViewModelTests
	{
		[Fact]
		public void ListsStoredFlagsAndTogglingWritesEveryCatalog()
		{
			var model = new DatabaseSynchronizationSettingsRest();
			model.CatalogSettings.Add(new DatabaseSynchronizationCatalogUpdate { Catalog = TestData.DestinationCatalog, Update = false });
			var catalogs = new CatalogCollection(TestData.DestinationCatalogs().Concat(TestData.SourceCatalogs()));

			var page = new CatalogSettingsViewModel(model, catalogs);
			// Lines is the destination catalog, stored as false; Machines, the source catalog, has
			// nothing stored and shows true.
			Assert.Equal(new[] { "Lines False", "Machines True" }, page.Settings.Select(s => s.CatalogName + " " + s.Update));

			page.ToggleSettingCommand.Execute(page.Settings[1]);
			// Toggling Machines turns it false, and the model now holds an entry for both
			// catalogs, not only the toggled one.
			Assert.Equal(new[] { TestData.DestinationCatalog + " False", TestData.SourceCatalog + " False" }, model.CatalogSettings.Select(s => s.Catalog + " " + s.Update));
		}

		[Fact]
		public void ThrowsWithoutCatalogs()
		{
			Assert.Throws<ArgumentNullException>(() => new CatalogSettingsViewModel(new DatabaseSynchronizationSettingsRest(), null));
		}
	}
}
