/*
 * Checks the mapping row against three destination part attributes. It covers how automatic and
 * saved destinations are restored, which events picking, auto-mapping and clearing raise, which
 * details each pair of source and destination kinds gets, and that the saved entry reaches the
 * details and their changes come back as Changed.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;
using Zenlelio.WELVIREL.NGPS.Data.Qdb.Controls.Wpf.Viewmodels;
using Zenlelio.WELVIREL.PiWeb.Api.Common.Data;
using Zenlelio.WELVIREL.PiWeb.Api.DataService.Rest;
using Zenlelio.WELVIREL.PiWeb.Common.Util;
using Zenlelio.WELVIREL.Synchronization.Rest;

namespace Zenlelio.WELVIREL.Synchronization.UI.ViewModels.Tests
{
	public class AttributeAttributeMappingViewModelTests
	{
		/// <summary>
		/// A part attribute row offered the destination's Part number (1001), Description (1002)
		/// and Machine (1003, a catalog attribute).
		/// </summary>
		private static AttributeAttributeMappingViewModel Row(AbstractAttributeDefinition source, DatabaseSynchronizationAttributeKeyMapping saved = null, IAttributeItem sample = null)
		{
			// This order gives the AvailableMappings indexes the tests use: 0 is 1001, 1 is 1002
			// and 2 is the catalog attribute 1003.
			var destinations = new AbstractAttributeDefinition[] { TestData.Text(1001, "Part number"), TestData.Text(1002, "Description"), TestData.CatalogAttribute(1003, TestData.DestinationCatalog) }
				.Select(d => new AbstractAttributeDefinitionViewModel(d, Entity.Part, DataChange.Update)).ToList();
			return new AttributeAttributeMappingViewModel(source, Entity.Part, saved, destinations, TestData.SourceCatalogs(), TestData.SourceConfiguration(), TestData.DestinationCatalogs(), TestData.DestinationConfiguration(), sample, false);
		}

		/// <summary>
		/// Hooked after construction, so only later events are recorded; Changed is recorded as
		/// "Changed", and each property change by its name.
		/// </summary>
		private static List<string> Record(AttributeAttributeMappingViewModel row)
		{
			var events = new List<string>();
			row.Changed += (sender, args) => events.Add("Changed");
			row.PropertyChanged += (sender, args) => events.Add(args.PropertyName);
			return events;
		}

		[Fact]
		public void RowMapsToTheDestinationOfTheSameKeyAndShowsTheSample()
		{
			var sample = new InspectionPlanPart();
			sample.Attributes[1001] = "P-17";

			// Key 1001 matches the first destination, so auto-mapping picks it; text to text needs
			// no details.
			var row = Row(TestData.Text(1001, "Part number"), sample: sample);
			Assert.Equal(1001, row.Destination.Key);
			Assert.Same(row.AutoMapping, row.Destination);
			Assert.True(row.UseAutoMapping);
			Assert.Equal("P-17", row.SampleValue);
			Assert.Null(row.Details);
		}

		[Fact]
		public void SavedEntryIsRestored()
		{
			// A saved entry with a DestinationKey turns auto-mapping off.
			var row = Row(TestData.Text(1001, "Part number"), new DatabaseSynchronizationAttributeKeyMapping { SourceKey = 1001, DestinationKey = 1002 });
			Assert.Equal(1002, row.Destination.Key);
			Assert.False(row.UseAutoMapping);

			// A saved entry without DestinationKey maps to nothing rather than falling back to key
			// 1001.
			row = Row(TestData.Text(1001, "Part number"), new DatabaseSynchronizationAttributeKeyMapping { SourceKey = 1001 });
			Assert.Null(row.Destination);
			Assert.False(row.UseAutoMapping);
			Assert.False(row.CanRemove);
		}

		[Fact]
		public void PickingClearingAndAutoMappingEachRaiseChanged()
		{
			var row = Row(TestData.Text(1001, "Part number"));
			var events = Record(row);

			// Index 1 is key 1002; the destination and the flag change together but raise Changed
			// once.
			row.Destination = row.AvailableMappings[1];
			Assert.False(row.UseAutoMapping);
			Assert.Contains("Destination", events);
			Assert.Equal(1, events.Count(e => e == "Changed"));

			// Setting this back to true restores AutoMapping, key 1001.
			row.UseAutoMapping = true;
			Assert.Same(row.AutoMapping, row.Destination);
			Assert.Equal(2, events.Count(e => e == "Changed"));

			// As the page's ExecuteRemoveMapping clears a row.
			row.Destination = null;
			// Setting Destination already turned auto-mapping off, so this changes nothing and the
			// count stays at three.
			row.UseAutoMapping = false;
			Assert.Null(row.Destination);
			Assert.False(row.UseAutoMapping);
			Assert.False(row.CanRemove);
			Assert.Equal(3, events.Count(e => e == "Changed"));
		}

		[Fact]
		public void DetailsFollowTheKindsOfSourceAndDestination()
		{
			var row = Row(TestData.Text(1001, "Part number"));
			var events = Record(row);
			// A text source with the catalog destination 1003 gets StringCatalog details and
			// raises "Details".
			row.Destination = row.AvailableMappings[2];
			Assert.IsType<StringCatalogMappingDetailsViewModel>(row.Details);
			Assert.Contains("Details", events);

			// The catalog source 1003 auto-maps to the destination's catalog attribute 1003, so
			// both sides are catalogs.
			row = Row(TestData.CatalogAttribute(1003, TestData.SourceCatalog));
			Assert.IsType<CatalogCatalogMappingDetailsViewModel>(row.Details);
			// Index 0 is the text attribute 1001.
			row.Destination = row.AvailableMappings[0];
			Assert.IsType<CatalogStringMappingDetailsViewModel>(row.Details);
			row.Destination = null;
			Assert.Null(row.Details);
		}

		[Fact]
		public void SavedEntryReachesTheDetailsAndTheirChangeRaisesChanged()
		{
			// DestinationKey 1003 is the catalog attribute, so the details are built with the
			// saved column 4003.
			var row = Row(TestData.Text(1001, "Part number"), new DatabaseSynchronizationAttributeKeyMapping { SourceKey = 1001, DestinationKey = 1003, DestinationCatalogAttribute = 4003 });
			var details = Assert.IsType<StringCatalogMappingDetailsViewModel>(row.Details);
			Assert.Equal(4003, details.Destination.Key);
			// Recorded after construction, so only the change from the details counts.
			var events = Record(row);

			details.RemoveMappingCommand.Execute(null);
			// Exactly one event is recorded: the details' change comes back as Changed, and the
			// row raises no property change because its destination stays the same.
			Assert.Equal(new[] { "Changed" }, events);
		}
	}
}
