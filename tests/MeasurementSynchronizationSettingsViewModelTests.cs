/*
 * Exercises the measurement settings page view model against one fixed destination configuration.
 * The tests check which stored keys become rows, which attributes the add command offers and in
 * what order, and what SaveToModel writes back. Each test builds its own settings model and page,
 * so rows added in one test never reach another.
 */
using System;
using System.Linq;
using Xunit;
using Zenlelio.WELVIREL.NGPS.Data.Qdb.Controls.Wpf.Viewmodels;
using Zenlelio.WELVIREL.PiWeb.Api.DataService.Rest;
using Zenlelio.WELVIREL.Synchronization.Rest;

namespace Zenlelio.WELVIREL.Synchronization.UI.ViewModels.Tests
{
	public class MeasurementSynchronizationSettingsViewModelTests
	{
		/// <summary>
		/// Keys 4, 6, 8 and 9 in key order; the tests expect key 8, whose name starts with a dot,
		/// never to be offered, and none of them is 99.
		/// </summary>
		private static readonly Configuration Destination = new Configuration
		{
			MeasurementAttributes = new AbstractAttributeDefinition[] { TestData.Text(4, "Time"), TestData.Text(6, "Batch"), TestData.Text(8, ".Hidden"), TestData.Text(9, "Operator") }
		};

		/// <summary>
		/// Reads the selected attribute name of each row in row order, so assertions check order as
		/// well as membership.
		/// </summary>
		private static string[] Rows(MeasurementSynchronizationSettingsViewModel page) => page.SelectedAttributeDefinitions.Select(r => r.SelectedItem.Name).ToArray();

		/// <summary>
		/// Adds rows until no attribute is offered any more, so the rows show what was offered.
		/// </summary>
		private static void AddAll(MeasurementSynchronizationSettingsViewModel page)
		{
			while (page.AddMatchingAttributeCommand.CanExecute(null))
				page.AddMatchingAttributeCommand.Execute(null);
		}

		[Fact]
		public void StoredKeysBecomeRowsAndOnlyOtherVisibleAttributesAreOffered()
		{
			var model = new DatabaseSynchronizationSettingsRest { ExtendExistingMeasurementsKeys = { 9, 99 } };

			var page = new MeasurementSynchronizationSettingsViewModel(model, Destination);
			Assert.Equal(new[] { "Operator" }, Rows(page));

			AddAll(page);
			// Key 99 has no destination attribute and gives no row; added rows come in name order,
			// Batch before Time, though Time has the lower key.
			Assert.Equal(new[] { "Operator", "Batch", "Time" }, Rows(page));
		}

		[Fact]
		public void AddingARowTakesItsAttributeOutOfTheOfferAndDeletingItOffersItAgain()
		{
			var page = new MeasurementSynchronizationSettingsViewModel(new DatabaseSynchronizationSettingsRest(), Destination);

			page.AddMatchingAttributeCommand.Execute(null);
			// With no stored keys, the first offer is Batch, first by name among the visible
			// attributes.
			Assert.Equal(new[] { "Batch" }, Rows(page));

			page.DeleteAttributeCommand.Execute(page.SelectedAttributeDefinitions[0]);
			Assert.Empty(Rows(page));

			AddAll(page);
			Assert.Equal(new[] { "Batch", "Operator", "Time" }, Rows(page));
		}

		[Fact]
		public void SaveToModelWritesRowsSelectionAndSearchCondition()
		{
			var model = new DatabaseSynchronizationSettingsRest { ExtendExistingMeasurementsKeys = { 9 }, MeasurementSearchCondition = "old" };
			var page = new MeasurementSynchronizationSettingsViewModel(model, Destination);
			page.AddMatchingAttributeCommand.Execute(null);
			page.AggregationMeasurementSelection = AggregationMeasurementSelection.NoAggregationMeasurements;
			page.FilterConditionEditor = new FilterConditionEditorViewModel { SearchFilter = "K4 > 0" };

			page.SaveToModel();
			// Row order sets key order: the stored 9 first, then the added Batch with key 6.
			Assert.Equal(new ushort[] { 9, 6 }, model.ExtendExistingMeasurementsKeys);
			Assert.Equal(AggregationMeasurementSelection.NoAggregationMeasurements, model.AggregationMeasurementSelection);
			Assert.Equal("K4 > 0", model.MeasurementSearchCondition);

			// Clearing the editor must clear the earlier condition too, not keep "K4 > 0".
			page.FilterConditionEditor = null;
			page.SaveToModel();
			Assert.Null(model.MeasurementSearchCondition);
		}

		[Fact]
		public void ThrowsWithoutConfiguration()
		{
			Assert.Throws<ArgumentNullException>(() => new MeasurementSynchronizationSettingsViewModel(new DatabaseSynchronizationSettingsRest(), null));
		}
	}
}
