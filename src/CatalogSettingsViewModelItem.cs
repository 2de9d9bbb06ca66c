/*
 * Holds one catalog's name, identifier and update flag for a settings row; only Update raises a
 * property change notification when it changes.
 */
using System;
using GalaSoft.MvvmLight;

namespace Zenlelio.WELVIREL.Synchronization.UI.ViewModels
{
	public class CatalogSettingsViewModelItem : ViewModelBase
	{
		private bool _Update;

		public CatalogSettingsViewModelItem(string catalogName, Guid catalogUuid, bool update)
		{
			CatalogName = catalogName;
			CatalogUuid = catalogUuid;
			Update      = update;
		}

		public string CatalogName { get; set; }

		public Guid CatalogUuid { get; set; }

		public bool Update
		{
			get { return _Update; }
			set
			{
				Set(ref _Update, value);
			}
		}
	}
}
