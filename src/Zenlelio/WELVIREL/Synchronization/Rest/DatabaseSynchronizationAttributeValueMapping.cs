namespace Zenlelio.WELVIREL.Synchronization.Rest
{
	/// <summary>
	/// Writes a fixed value into a destination attribute.
	/// </summary>
	public class DatabaseSynchronizationAttributeValueMapping
	{
		public string SourceValue { get; set; }

		public ushort DestinationKey { get; set; }
	}
}
