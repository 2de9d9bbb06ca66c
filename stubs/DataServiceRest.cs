// Stand-in for the maker's library of the namespace Zenlelio.WELVIREL.PiWeb.Api.DataService.Rest
// (inspection data and configuration), with only what the view models call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Zenlelio.WELVIREL.PiWeb.Api.Common.Data;

namespace Zenlelio.WELVIREL.PiWeb.Api.DataService.Rest
{
	public enum Entity
	{
		Part,
		Characteristic,
		Measurement,
		Value,
		Catalog
	}

	public enum AttributeType
	{
		AlphaNumeric,
		Integer,
		Float,
		DateTime
	}

	public abstract class AbstractAttributeDefinition
	{
		public ushort Key { get; set; }

		public string Description { get; set; }
	}

	public class AttributeDefinition : AbstractAttributeDefinition
	{
		public AttributeDefinition(ushort key, string description, AttributeType type, ushort length, bool queryEfficient)
		{
			Key = key;
			Description = description;
			Type = type;
		}

		public AttributeType Type { get; }
	}

	/// <summary>
	/// An attribute whose values are entries of the catalog <see cref="Catalog"/>.
	/// </summary>
	public class CatalogAttributeDefinition : AbstractAttributeDefinition
	{
		public Guid Catalog { get; set; }
	}

	public class Configuration
	{
		public AbstractAttributeDefinition[] PartAttributes { get; set; } = new AbstractAttributeDefinition[0];

		public AbstractAttributeDefinition[] CharacteristicAttributes { get; set; } = new AbstractAttributeDefinition[0];

		public AbstractAttributeDefinition[] MeasurementAttributes { get; set; } = new AbstractAttributeDefinition[0];

		public AbstractAttributeDefinition[] ValueAttributes { get; set; } = new AbstractAttributeDefinition[0];

		public AbstractAttributeDefinition[] CatalogAttributes { get; set; } = new AbstractAttributeDefinition[0];

		public AbstractAttributeDefinition[] GetDefinitions(Entity entity)
		{
			switch (entity)
			{
				case Entity.Part:
					return PartAttributes;
				case Entity.Characteristic:
					return CharacteristicAttributes;
				case Entity.Measurement:
					return MeasurementAttributes;
				case Entity.Value:
					return ValueAttributes;
				default:
					return CatalogAttributes;
			}
		}

		/// <summary>
		/// The definition of the key, whatever its entity; null for an unknown key.
		/// </summary>
		public AbstractAttributeDefinition GetDefinition(ushort key)
		{
			return PartAttributes.Concat(CharacteristicAttributes).Concat(MeasurementAttributes).Concat(ValueAttributes).Concat(CatalogAttributes)
			                     .FirstOrDefault(d => d.Key == key);
		}
	}

	public class CatalogCollection : IEnumerable<Catalog>
	{
		private readonly List<Catalog> _Catalogs;

		public CatalogCollection(IEnumerable<Catalog> catalogs)
		{
			_Catalogs = catalogs.ToList();
		}

		/// <summary>
		/// The catalog of the uuid, or null.
		/// </summary>
		public Catalog this[Guid uuid] => _Catalogs.FirstOrDefault(c => c.Uuid == uuid);

		public IEnumerator<Catalog> GetEnumerator() => _Catalogs.GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}

	public class Catalog
	{
		public Guid Uuid { get; set; }

		public string Name { get; set; }

		/// <summary>
		/// The keys of the catalog's columns.
		/// </summary>
		public ushort[] ValidAttributes { get; set; } = new ushort[0];

		public CatalogEntry[] CatalogEntries { get; set; } = new CatalogEntry[0];
	}

	/// <summary>
	/// An item with attribute values by key.
	/// </summary>
	public abstract class AttributeItem : IAttributeItem
	{
		public Dictionary<ushort, string> Attributes { get; } = new Dictionary<ushort, string>();

		public string GetAttributeValue(ushort key)
		{
			return Attributes.TryGetValue(key, out var value) ? value : null;
		}
	}

	public class CatalogEntry : AttributeItem
	{
		public short Key { get; set; }
	}

	public class InspectionPlanPart : AttributeItem
	{
	}

	public class InspectionPlanCharacteristic : AttributeItem
	{
	}

	public class SimpleMeasurement : AttributeItem
	{
	}

	public class DataValue : AttributeItem
	{
	}
}
