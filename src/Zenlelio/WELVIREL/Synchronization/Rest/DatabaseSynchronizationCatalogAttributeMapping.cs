namespace Zenlelio.WELVIREL.Synchronization.Rest
{
	/// <summary>
	/// Maps a column of the source catalog to a column of the destination catalog.
	/// </summary>
	public class DatabaseSynchronizationCatalogAttributeMapping
	{
		public ushort SourceKey { get; set; }

		public ushort? DestinationKey { get; set; }
	}
}
