/*
 * Holds the settings the pages edit in place: the key mapping, value and catalog update lists
 * can't be replaced, while the matching keys list and the two scalar settings can be.
 */
using System.Collections.Generic;

namespace Zenlelio.WELVIREL.Synchronization.Rest
{
	/// <summary>
	/// The synchronization settings that the settings pages edit.
	/// </summary>
	public class DatabaseSynchronizationSettingsRest
	{
		public List<DatabaseSynchronizationAttributeKeyMapping> Mapping { get; } = new List<DatabaseSynchronizationAttributeKeyMapping>();

		public List<DatabaseSynchronizationAttributeValueMapping> Values { get; } = new List<DatabaseSynchronizationAttributeValueMapping>();

		public List<DatabaseSynchronizationCatalogUpdate> CatalogSettings { get; } = new List<DatabaseSynchronizationCatalogUpdate>();

		public List<ushort> ExtendExistingMeasurementsKeys { get; set; } = new List<ushort>();

		public AggregationMeasurementSelection AggregationMeasurementSelection { get; set; }

		public string MeasurementSearchCondition { get; set; }
	}
}
