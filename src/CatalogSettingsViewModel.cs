/*
 * Lists every destination catalog with a flag for whether synchronization updates it, seeded from
 * the settings model, and rewrites the model's catalog settings from the whole list each time one
 * flag is toggled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using Zenlelio.WELVIREL.PiWeb.Api.DataService.Rest;
using Zenlelio.WELVIREL.PiWeb.Common.Collections;
using Zenlelio.WELVIREL.PiWeb.UI.Messaging;
using Zenlelio.WELVIREL.PiWeb.UI.Mvvm;
using Zenlelio.WELVIREL.Synchronization.Rest;

namespace Zenlelio.WELVIREL.Synchronization.UI.ViewModels
{
	public class CatalogSettingsViewModel : ViewModelBase<DatabaseSynchronizationSettingsRest>
	{
		private readonly CatalogCollection          _DestinationCatalogs;
		private List<CatalogSettingsViewModelItem>  _Settings;

		public CatalogSettingsViewModel(DatabaseSynchronizationSettingsRest model, CatalogCollection destinationCatalogs) : base(model)
		{
			if (destinationCatalogs == null)
				throw new ArgumentNullException(nameof(destinationCatalogs));

			_DestinationCatalogs = destinationCatalogs;
			Initialize();
		}

		public ICommand ToggleSettingCommand => new RelayCommand<CatalogSettingsViewModelItem>(ToggleSetting);

		public IMessenger Messenger => MessengerInstance;

		public List<CatalogSettingsViewModelItem> Settings
		{
			get { return _Settings; }
			private set { Set(ref _Settings, value, nameof(Settings)); }
		}

		private void Initialize()
		{
			// ToDictionary throws if the model lists a catalog twice; catalogs without a stored
			// setting get true as the fallback passed to GetValue.
			var settings = Model.CatalogSettings.ToDictionary(s => s.Catalog, s => s.Update);
			Settings = _DestinationCatalogs.Select(c => new CatalogSettingsViewModelItem(c.Name, c.Uuid, settings.GetValue(c.Uuid, true))).ToList();
		}

		private void ToggleSetting(CatalogSettingsViewModelItem item)
		{
			item.Update = !item.Update;

			// Rebuilt from every row, not just the toggled one, so after the first toggle each
			// listed catalog has an explicit entry and entries for catalogs absent from the
			// destination are dropped.
			Model.CatalogSettings.Clear();
			Model.CatalogSettings.AddRange(Settings.Select(s => new DatabaseSynchronizationCatalogUpdate
			                                                    {
				                                                    Catalog = s.CatalogUuid,
																	Update = s.Update
			                                                    }));
		}
	}
}
