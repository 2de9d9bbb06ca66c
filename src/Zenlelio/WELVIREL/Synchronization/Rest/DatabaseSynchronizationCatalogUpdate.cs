using System;

namespace Zenlelio.WELVIREL.Synchronization.Rest
{
	/// <summary>
	/// Whether a destination catalog is updated by the synchronization.
	/// </summary>
	public class DatabaseSynchronizationCatalogUpdate
	{
		public Guid Catalog { get; set; }

		public bool Update { get; set; }
	}
}
