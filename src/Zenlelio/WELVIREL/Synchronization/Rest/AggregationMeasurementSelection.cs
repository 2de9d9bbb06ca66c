namespace Zenlelio.WELVIREL.Synchronization.Rest
{
	/// <summary>
	/// Which measurements the synchronization takes.
	/// </summary>
	public enum AggregationMeasurementSelection
	{
		AllMeasurements,
		AggregationMeasurements,
		NoAggregationMeasurements
	}
}
