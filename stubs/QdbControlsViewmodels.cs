// Stand-in for the maker's library of the namespace
// Zenlelio.WELVIREL.NGPS.Data.Qdb.Controls.Wpf.Viewmodels: the view models of its controls.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight;
using Zenlelio.WELVIREL.PiWeb.Api.DataService.Rest;
using Zenlelio.WELVIREL.PiWeb.Common.Util;

namespace Zenlelio.WELVIREL.NGPS.Data.Qdb.Controls.Wpf.Viewmodels
{
	public class AbstractAttributeDefinitionViewModel : ObservableObject
	{
		private bool _Synchronize;

		public AbstractAttributeDefinitionViewModel(AbstractAttributeDefinition model, Entity entityType, DataChange dataChange)
		{
			Model = model;
			EntityType = entityType;
			DataChange = dataChange;
		}

		public AbstractAttributeDefinition Model { get; }

		public ushort Key => Model.Key;

		public Entity EntityType { get; }

		public DataChange DataChange { get; }

		/// <summary>
		/// CatalogEntry for a catalog attribute, else the type of the definition.
		/// </summary>
		public AttributeDefinitionType DataType
		{
			get
			{
				if (Model is CatalogAttributeDefinition)
					return AttributeDefinitionType.CatalogEntry;

				switch (((AttributeDefinition)Model).Type)
				{
					case AttributeType.Integer:
						return AttributeDefinitionType.Int;
					case AttributeType.Float:
						return AttributeDefinitionType.Float;
					case AttributeType.DateTime:
						return AttributeDefinitionType.DateTime;
					default:
						return AttributeDefinitionType.Alphanumeric;
				}
			}
		}

		/// <summary>
		/// The catalog of a catalog attribute; empty for other attributes.
		/// </summary>
		public Guid Catalog => (Model as CatalogAttributeDefinition)?.Catalog ?? Guid.Empty;

		public bool Synchronize
		{
			get { return _Synchronize; }
			set { Set(ref _Synchronize, value); }
		}
	}

	public class AttributeDefinitionViewModel
	{
		public AttributeDefinitionViewModel(AbstractAttributeDefinition model, Entity entityType)
		{
			Model = model;
		}

		public AbstractAttributeDefinition Model { get; }

		public ushort Key => Model.Key;

		public string Name => Model.Description;
	}

	/// <summary>
	/// One row's choice among the definitions that a page's rows share: a definition chosen here is
	/// taken out of the shared ones, and goes back when the choice changes.
	/// </summary>
	public class AttributeDefinitionViewModelCollection : ObservableObject
	{
		private readonly ObservableCollection<AttributeDefinitionViewModel> _Available;
		private AttributeDefinitionViewModel _SelectedItem;

		public AttributeDefinitionViewModelCollection(ObservableCollection<AttributeDefinitionViewModel> available)
		{
			_Available = available;
		}

		public AttributeDefinitionViewModel SelectedItem
		{
			get { return _SelectedItem; }
			set
			{
				var old = _SelectedItem;
				if (!Set(ref _SelectedItem, value))
					return;

				if (old != null)
					_Available.Add(old);
				if (value != null)
					_Available.Remove(value);
			}
		}
	}

	public class EquatableCatalogEntryViewModel : IEquatable<EquatableCatalogEntryViewModel>
	{
		private readonly Configuration _Configuration;

		public EquatableCatalogEntryViewModel(CatalogEntry model, Configuration configuration)
		{
			Model = model;
			_Configuration = configuration;
		}

		public CatalogEntry Model { get; }

		public bool Equals(EquatableCatalogEntryViewModel other) => other != null && other.Model.Key == Model.Key;

		public override bool Equals(object obj) => Equals(obj as EquatableCatalogEntryViewModel);

		public override int GetHashCode() => Model.Key;

		/// <summary>
		/// The entry's values in the order of the configuration's catalog attributes.
		/// </summary>
		public override string ToString()
		{
			return string.Join(", ", _Configuration.CatalogAttributes.Select(d => Model.GetAttributeValue(d.Key)).Where(v => v != null));
		}
	}

	public class FilterConditionEditorViewModel
	{
		public string SearchFilter { get; set; }
	}
}
