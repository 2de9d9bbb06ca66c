/*
 * Checks the three kinds of mapping details on the shared test catalogs: catalog columns mapped to
 * catalog columns, the source catalog's text columns written into a text attribute, and text put
 * into a column of the destination catalog. Each test builds details with or without a saved entry
 * and asserts what is restored or chosen automatically. It then reads the result back through
 * WriteMappings.
 */
using System.Linq;
using Xunit;
using Zenlelio.WELVIREL.Synchronization.Rest;

namespace Zenlelio.WELVIREL.Synchronization.UI.ViewModels.Tests
{
	public class MappingDetailsViewModelTests
	{
		/// <summary>
		/// Both attributes use key 1003 but point at the source and the destination catalog.
		/// </summary>
		private static CatalogCatalogMappingDetailsViewModel CatalogCatalog(DatabaseSynchronizationAttributeKeyMapping saved = null) =>
			new CatalogCatalogMappingDetailsViewModel(TestData.CatalogAttribute(1003, TestData.SourceCatalog), TestData.CatalogAttribute(1003, TestData.DestinationCatalog), TestData.SourceConfiguration(), TestData.SourceCatalogs(), TestData.DestinationConfiguration(), TestData.DestinationCatalogs(), saved);

		private static CatalogStringMappingDetailsViewModel CatalogString(DatabaseSynchronizationAttributeKeyMapping saved = null) =>
			new CatalogStringMappingDetailsViewModel(TestData.SourceConfiguration(), TestData.SourceCatalogs(), TestData.CatalogAttribute(1003, TestData.SourceCatalog), saved);

		private static StringCatalogMappingDetailsViewModel StringCatalog(DatabaseSynchronizationAttributeKeyMapping saved = null) =>
			new StringCatalogMappingDetailsViewModel(TestData.DestinationConfiguration(), TestData.DestinationCatalogs(), TestData.CatalogAttribute(1003, TestData.DestinationCatalog), saved);

		/// <summary>
		/// A fresh entry each time, so only what the details write shows up.
		/// </summary>
		private static DatabaseSynchronizationAttributeKeyMapping Write(IAttributeMappingDetailsViewModel details)
		{
			var mapping = new DatabaseSynchronizationAttributeKeyMapping();
			details.WriteMappings(mapping);
			return mapping;
		}

		[Fact]
		public void CatalogColumnsMapByKeyOnTheirOwnAndAreNotWritten()
		{
			var details = CatalogCatalog();

			// The source catalog has three columns: 4001 and 4004 find destination columns with
			// the same keys, while the middle one finds none.
			Assert.Equal(new ushort?[] { 4001, null, 4004 }, details.CatalogAttributeMappings.Select(m => m.Destination?.Key));
			Assert.True(details.UseAutoMapping);
			// While auto-mapping is on, no column pairs are written.
			Assert.Empty(Write(details).CatalogMappings);

			// The source catalog is missing: no columns, and nothing to write.
			details = new CatalogCatalogMappingDetailsViewModel(TestData.CatalogAttribute(1003, TestData.SourceCatalog), TestData.CatalogAttribute(1003, TestData.DestinationCatalog), TestData.SourceConfiguration(), TestData.DestinationCatalogs(), TestData.DestinationConfiguration(), TestData.DestinationCatalogs());
			// The destination catalogs are passed as the source ones, so the source catalog is not
			// found.
			Assert.True(details.UseAutoMapping);
			Assert.Empty(Write(details).CatalogMappings);
		}

		[Fact]
		public void SavedCatalogMappingIsRestoredAndARemovedColumnIsWrittenWithoutDestination()
		{
			var saved = new DatabaseSynchronizationAttributeKeyMapping();
			saved.CatalogMappings.Add(new DatabaseSynchronizationCatalogAttributeMapping { SourceKey = 4002, DestinationKey = 4003 });
			var details = CatalogCatalog(saved);
			var changed = 0;
			details.Changed += (sender, args) => changed++;

			// The saved pair 4002 to 4003 fills the middle column and turns auto-mapping off.
			Assert.Equal(4003, details.CatalogAttributeMappings[1].Destination.Key);
			Assert.False(details.UseAutoMapping);

			var name = details.CatalogAttributeMappings[0];
			Assert.True(details.RemoveCatalogMappingCommand.CanExecute(name));
			// Removing clears the column's destination, so it can't be removed again.
			details.RemoveCatalogMappingCommand.Execute(name);
			Assert.False(details.RemoveCatalogMappingCommand.CanExecute(name));
			Assert.NotEqual(0, changed);
			// Once auto-mapping is off each pair is written; the cleared column has a null
			// destination, which prints as "4001>".
			Assert.Equal(new[] { "4001>", "4002>4003" }, Write(details).CatalogMappings.Select(m => m.SourceKey + ">" + m.DestinationKey));
		}

		[Fact]
		public void WithNothingStoredEveryTextColumnOfTheSourceCatalogIsChosen()
		{
			var details = CatalogString();

			Assert.True(details.UseAutoMapping);
			// With nothing stored, the source catalog's text columns are chosen in catalog order.
			Assert.Equal(new ushort[] { 4001, 4002 }, Write(details).SourceCatalogAttributes);

			// The source catalog is missing.
			details = new CatalogStringMappingDetailsViewModel(TestData.SourceConfiguration(), TestData.DestinationCatalogs(), TestData.CatalogAttribute(1003, TestData.SourceCatalog));
			// A missing source catalog writes null, not an empty list.
			Assert.Null(Write(details).SourceCatalogAttributes);
		}

		[Fact]
		public void StoredColumnChoiceAndOrderAreRestoredAndTogglingLeavesAutoMapping()
		{
			// The initializer adds to the default list; the stored order 4002, 4001 is kept.
			var details = CatalogString(new DatabaseSynchronizationAttributeKeyMapping { SourceCatalogAttributes = { 4002, 4001 } });
			Assert.Equal(new ushort[] { 4002, 4001 }, Write(details).SourceCatalogAttributes);
			Assert.False(details.UseAutoMapping);

			// A stored column that is gone from the catalog doesn't push the others out.
			details = CatalogString(new DatabaseSynchronizationAttributeKeyMapping { SourceCatalogAttributes = { 4003, 4002, 4001 } });
			// The stored 4003 is dropped, and the other two keep their order.
			Assert.Equal(new ushort[] { 4002, 4001 }, Write(details).SourceCatalogAttributes);

			details = CatalogString();
			var changed = 0;
			details.Changed += (sender, args) => changed++;
			// Turning off the first column, 4001, leaves 4002, turns auto-mapping off and raises
			// Changed once.
			details.ToggleSynchronizationCommand.Execute(details.SourceAttributes[0]);
			Assert.False(details.UseAutoMapping);
			Assert.Equal(1, changed);
			Assert.Equal(new ushort[] { 4002 }, Write(details).SourceCatalogAttributes);
		}

		[Fact]
		public void TextGoesToTheFirstTextColumnOfTheDestinationCatalog()
		{
			var details = StringCatalog();

			// The destination catalog's text columns are offered, and auto-mapping takes the first
			// one.
			Assert.Equal(new ushort[] { 4001, 4003 }, details.AvailableMappings.Select(a => a.Key));
			Assert.Equal(4001, details.AutoMapping.Key);
			Assert.True(details.UseAutoMapping);
			// There is nothing to remove while auto-mapping is on.
			Assert.False(details.RemoveMappingCommand.CanExecute(null));
			Assert.Equal((ushort?)4001, Write(details).DestinationCatalogAttribute);

			// No destination configuration, and a column was saved.
			details = new StringCatalogMappingDetailsViewModel(null, TestData.DestinationCatalogs(), TestData.CatalogAttribute(1003, TestData.DestinationCatalog), new DatabaseSynchronizationAttributeKeyMapping { DestinationCatalogAttribute = 4003 });
			// Without a destination configuration, even the saved column 4003 gives no
			// destination.
			Assert.Null(details.Destination);
		}

		[Fact]
		public void SavedColumnIsRestoredAndRemovingGoesBackToAutoMapping()
		{
			var details = StringCatalog(new DatabaseSynchronizationAttributeKeyMapping { DestinationCatalogAttribute = 4003 });
			var changed = 0;
			details.Changed += (sender, args) => changed++;

			Assert.Equal(4003, details.Destination.Key);
			Assert.False(details.UseAutoMapping);

			// Removing goes back to AutoMapping, column 4001, and raises Changed once.
			details.RemoveMappingCommand.Execute(null);
			Assert.Same(details.AutoMapping, details.Destination);
			Assert.Equal(1, changed);
			Assert.Equal((ushort?)4001, Write(details).DestinationCatalogAttribute);
		}
	}
}
