using System.Collections.Generic;

namespace Zenlelio.WELVIREL.Synchronization.Rest
{
	/// <summary>
	/// Maps a source attribute to a destination attribute; a null DestinationKey maps it to none.
	/// </summary>
	public class DatabaseSynchronizationAttributeKeyMapping
	{
		public ushort SourceKey { get; set; }

		public ushort? DestinationKey { get; set; }

		public List<DatabaseSynchronizationCatalogAttributeMapping> CatalogMappings { get; } = new List<DatabaseSynchronizationCatalogAttributeMapping>();

		public List<ushort> SourceCatalogAttributes { get; set; } = new List<ushort>();

		public ushort? DestinationCatalogAttribute { get; set; }
	}
}
