using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight;
using Zenlelio.WELVIREL.NGPS.Data.Qdb.Controls.Wpf.Viewmodels;
using Zenlelio.WELVIREL.PiWeb.Api.DataService.Rest;

namespace Zenlelio.WELVIREL.Synchronization.UI.ViewModels
{
	/// <summary>
	/// Maps a source attribute to one of the available destination attributes; automatic mapping
	/// takes the destination with the source attribute's key.
	/// </summary>
	public class AttributeAttributeMappingBaseViewModel : ViewModelBase, IAttributeMappingDestinationViewModel
	{
		public AttributeAttributeMappingBaseViewModel(AbstractAttributeDefinition model, Entity entity, ICollection<AbstractAttributeDefinitionViewModel> availableMappings)
		{
			Model = model;
			Entity = entity;
			AvailableMappings = new ObservableCollection<AbstractAttributeDefinitionViewModel>(availableMappings);
			AutoMapping = AvailableMappings.FirstOrDefault(a => a.Key == model.Key);
		}

		public event EventHandler<EventArgs> Changed;

		public AbstractAttributeDefinition Model { get; }

		public Entity Entity { get; }

		public ObservableCollection<AbstractAttributeDefinitionViewModel> AvailableMappings { get; }

		public AbstractAttributeDefinitionViewModel AutoMapping { get; }

		/// <summary>
		/// A destination set by hand leaves automatic mapping.
		/// </summary>
		public AbstractAttributeDefinitionViewModel Destination
		{
			get { return DestinationAttribute; }
			set { Update(value, false); }
		}

		/// <summary>
		/// Setting it to true puts <see cref="AutoMapping"/> back as the destination.
		/// </summary>
		public bool UseAutoMapping
		{
			get { return UseAutoMappingAttribute; }
			set { Update(value ? AutoMapping : DestinationAttribute, value); }
		}

		public bool CanRemove => Destination != null;

		/// <summary>
		/// The stored flag, set by the derived constructors without raising anything.
		/// </summary>
		protected bool UseAutoMappingAttribute { get; set; }

		/// <summary>
		/// The stored destination, set by the derived constructors without raising anything.
		/// </summary>
		protected AbstractAttributeDefinitionViewModel DestinationAttribute { get; set; }

		protected virtual void OnDestinationChanged()
		{
		}

		protected void RaiseChanged()
		{
			Changed?.Invoke(this, EventArgs.Empty);
		}

		private void Update(AbstractAttributeDefinitionViewModel destination, bool useAutoMapping)
		{
			var destinationChanged = destination != DestinationAttribute;
			var useAutoMappingChanged = useAutoMapping != UseAutoMappingAttribute;
			DestinationAttribute = destination;
			UseAutoMappingAttribute = useAutoMapping;

			if (destinationChanged)
			{
				OnDestinationChanged();
				RaisePropertyChanged(nameof(Destination));
				RaisePropertyChanged(nameof(CanRemove));
			}

			if (useAutoMappingChanged)
				RaisePropertyChanged(nameof(UseAutoMapping));

			if (destinationChanged || useAutoMappingChanged)
				RaiseChanged();
		}
	}
}
