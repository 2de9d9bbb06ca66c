// Stand-in for the maker's library of the namespace Zenlelio.WELVIREL.NGPS.Data.Qdb.
using System.Linq;
using Zenlelio.WELVIREL.PiWeb.Api.DataService.Rest;

namespace Zenlelio.WELVIREL.NGPS.Data.Qdb
{
	public enum AttributeDefinitionType
	{
		Alphanumeric,
		Int,
		Float,
		DateTime,
		CatalogEntry,
		String = Alphanumeric
	}

	public static class AttributeConverter
	{
		/// <summary>
		/// The catalog's column that takes a text value: its first alphanumeric valid attribute, or
		/// null.
		/// </summary>
		public static ushort? GetAlphaNumericDestinationColumn(Configuration configuration, Catalog catalog)
		{
			return catalog.ValidAttributes
			              .Select(key => configuration.GetDefinition(key) as AttributeDefinition)
			              .FirstOrDefault(d => d?.Type == AttributeType.AlphaNumeric)?.Key;
		}
	}
}
