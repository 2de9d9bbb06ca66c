/*
 * Builds the attribute definitions, configurations and catalog collections that the view model
 * tests use. The catalog GUIDs are new on each run but fixed within it, so a catalog attribute
 * made with SourceCatalog or DestinationCatalog matches the Uuid in the matching collection. Both
 * configurations hold keys 4001 and 4004 in a different order, and each has one key the other
 * lacks.
 */
using System;
using Zenlelio.WELVIREL.PiWeb.Api.DataService.Rest;

namespace Zenlelio.WELVIREL.Synchronization.UI.ViewModels.Tests
{
	/// <summary>
	/// A source and a destination instance, each with one catalog: the source catalog has the
	/// columns Name (4001), Code (4002) and Size (4004, integer), the destination catalog Size
	/// (4004, integer), Name (4001) and Label (4003).
	/// </summary>
	internal static class TestData
	{
		public static readonly Guid SourceCatalog = Guid.NewGuid();
		public static readonly Guid DestinationCatalog = Guid.NewGuid();

		/// <summary>
		/// Every text attribute is alphanumeric with length 255; only the key and description vary
		/// between calls.
		/// </summary>
		public static AttributeDefinition Text(ushort key, string description) => new AttributeDefinition(key, description, AttributeType.AlphaNumeric, 255, false);

		public static CatalogAttributeDefinition CatalogAttribute(ushort key, Guid catalog) => new CatalogAttributeDefinition { Key = key, Description = "Machine", Catalog = catalog };

		public static Configuration SourceConfiguration() => new Configuration { CatalogAttributes = new AbstractAttributeDefinition[] { Text(4001, "Name"), Text(4002, "Code"), Size() } };

		public static CatalogCollection SourceCatalogs() => new CatalogCollection(new[] { new Catalog { Uuid = SourceCatalog, Name = "Machines", ValidAttributes = new ushort[] { 4001, 4002, 4004 } } });

		public static Configuration DestinationConfiguration() => new Configuration { CatalogAttributes = new AbstractAttributeDefinition[] { Size(), Text(4001, "Name"), Text(4003, "Label") } };

		public static CatalogCollection DestinationCatalogs() => new CatalogCollection(new[] { new Catalog { Uuid = DestinationCatalog, Name = "Lines", ValidAttributes = new ushort[] { 4004, 4001, 4003 } } });

		/// <summary>
		/// Each configuration gets its own new Size instance, so the source and destination share
		/// no object.
		/// </summary>
		private static AttributeDefinition Size() => new AttributeDefinition(4004, "Size", AttributeType.Integer, 0, false);
	}
}
