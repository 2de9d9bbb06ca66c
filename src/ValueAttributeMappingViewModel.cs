/*
 * Holds one fixed value to be written to a chosen destination attribute. The value lives only as
 * the Description string. The typed properties StringValue, IntValue, DoubleValue, DateValue and
 * CatalogValue parse or format that string with the invariant culture, so the same text can be
 * edited through whichever editor matches the destination's data type. Changing Destination clears
 * the value and, for catalog-entry destinations, rebuilds the selectable entries. Changes to the
 * value or the destination fire Changed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using Zenlelio.WELVIREL.NGPS.Data.Qdb;
using Zenlelio.WELVIREL.NGPS.Data.Qdb.Controls.Wpf.Viewmodels;
using Zenlelio.WELVIREL.PiWeb.Api.DataService.Rest;
using Zenlelio.WELVIREL.PiWeb.UI.Mvvm;

namespace Zenlelio.WELVIREL.Synchronization.UI.ViewModels
{
    public class ValueAttributeMappingViewModel : ViewModelBase, IAttributeMappingViewModelItem
    {
        #region Private Members

        /// <summary>
        /// Used to find the entries of a catalog-entry destination and to check, while parsing,
        /// that the destination's catalog exists.
        /// </summary>
        private readonly CatalogCollection _Catalogs;
        private readonly Configuration _Configuration;

        #endregion

        #region Constructor

        public ValueAttributeMappingViewModel(string value, AbstractAttributeDefinitionViewModel destination, IEnumerable<AbstractAttributeDefinitionViewModel> availableMappings, CatalogCollection catalogs, Configuration configuration)
        {
            if (destination == null)
                throw new ArgumentNullException(nameof(destination));

            _Description = value;
            AvailableMappings = new ObservableCollection<AbstractAttributeDefinitionViewModel>(availableMappings);
            // Groups the choices by entity type in the default collection view of
            // AvailableMappings.
            CollectionViewSource.GetDefaultView(AvailableMappings).GroupDescriptions.Add(new PropertyGroupDescription(nameof(AbstractAttributeDefinitionViewModel.EntityType)));
            // Fields are set directly so that construction raises no change notifications.
            _Destination = destination;
            _Catalogs = catalogs;
            _Configuration = configuration;

            // Entries are built only for catalog-entry destinations; for other types
            // _CatalogEntries stays null.
            if (_Destination.DataType == AttributeDefinitionType.CatalogEntry)
                _CatalogEntries = _Catalogs[_Destination.Catalog].CatalogEntries.Select(e => new EquatableCatalogEntryViewModel(e, _Configuration)).ToList();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Formats the value for display in the current UI culture according to the destination
        /// type; e.g. a Description of "1.5" on a Float destination parses invariantly to 1.5 and
        /// reads "1,5" under a German UI culture. Unlisted types throw NotSupportedException.
        /// </summary>
        public string DisplayValue
        {
            get
            {
                switch (_Destination.DataType)
                {
                    case AttributeDefinitionType.Alphanumeric:
                        return StringValue;
                    case AttributeDefinitionType.Int:
                        return IntValue?.ToString(CultureInfo.CurrentUICulture);
                    case AttributeDefinitionType.Float:
                        return DoubleValue?.ToString(CultureInfo.CurrentUICulture);
                    case AttributeDefinitionType.DateTime:
                        return DateValue?.ToString(CultureInfo.CurrentUICulture);
                    case AttributeDefinitionType.CatalogEntry:
                        return CatalogValue?.ToString();
                    default:
                        throw new NotSupportedException($"data type '{_Destination.DataType}' isn't supported");
                }
            }
        }
        public List<EquatableCatalogEntryViewModel> CatalogEntries
        {
            get { return _CatalogEntries; }
            set { Set(ref _CatalogEntries, value); }
        }

        #endregion

        #region Private Methods

        private void RaiseChanged() => Changed?.Invoke(this, EventArgs.Empty);

        #endregion

        #region Support Methods

        /// <summary>
        /// Returns null for text that doesn't parse, including null or empty text, so the typed
        /// properties read as empty instead of throwing.
        /// </summary>
        private double? ParseDouble(string value)
        {
            if (!double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double result))
                return null;
            return result;
        }

        /// <summary>
        /// E.g. "12" gives 12, while "12.0" or "3000000000" gives null, because only integer syntax
        /// within int range is accepted.
        /// </summary>
        private int? ParseInt(string value)
        {
            if (!int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int result))
                return null;
            return result;
        }

        private DateTime? ParseDateTime(string value)
        {
            if (!DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime result))
                return null;
            return result;
        }
        /// <summary>
        /// The stored text is the entry key as a short; e.g. "3" selects the entry with key 3.
        /// Returns null when the destination's catalog isn't in _Catalogs, when the text isn't a
        /// short, or when no entry has that key.
        /// </summary>
        private EquatableCatalogEntryViewModel ParseCatalogEntry(string value)
        {
            if (_Catalogs.FirstOrDefault(c => c.Uuid == _Destination.Catalog) == null)
                return null;
            if (!short.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out short key))
                return null;
            return _CatalogEntries.FirstOrDefault(e => e.Model.Key == key);
        }

        #endregion

        #region ValueAttributeMappingViewModel member
        /// <summary>
        /// Wrapped entries of the destination's catalog, offered as choices for CatalogValue;
        /// rebuilt whenever the destination changes to a catalog-entry type.
        /// </summary>
        private List<EquatableCatalogEntryViewModel> _CatalogEntries;


        private bool _DuplicateDestination;

        /// <summary>
        /// Set from outside; this class only stores the flag and reports its change.
        /// </summary>
        public bool DuplicateDestination
        {
            get { return _DuplicateDestination; }
            set { Set(ref _DuplicateDestination, value); }
        }
        #endregion

        #region IAttributeMappingViewModelItem Member

        public event EventHandler<EventArgs> Changed;

        public object SampleValue => null;

        /// <summary>
        /// The chosen destination counts as its own automatic mapping, consistent with
        /// UseAutoMapping always being true.
        /// </summary>
        public AbstractAttributeDefinitionViewModel AutoMapping => Destination;

        public ObservableCollection<AbstractAttributeDefinitionViewModel> AvailableMappings { get; set; }

        private string _Description;

        /// <summary>
        /// Taken from the destination, so the setter of Destination reports it as changed too.
        /// </summary>
        public Entity Entity => Destination.EntityType;

        public string Description
        {
            get { return _Description; }
            set
            {

                // Every typed property and DisplayValue read Description, so all of them are
                // reported as changed with it.
                if (this.Set(ref _Description, value))
                {
                    RaiseChanged();
                    RaisePropertyChanged(nameof(DisplayValue));

                    RaisePropertyChanged(nameof(DoubleValue));
                    RaisePropertyChanged(nameof(StringValue));
                    RaisePropertyChanged(nameof(IntValue));
                    RaisePropertyChanged(nameof(DateValue));
                    RaisePropertyChanged(nameof(CatalogValue));
                }
            }
        }

        public string SubDescription => null;

        public bool UseAutoMapping => true;

        public bool CanRemove => true;

        private AbstractAttributeDefinitionViewModel _Destination;

        public AbstractAttributeDefinitionViewModel Destination
        {
            get { return _Destination; }
            set
            {
                if (this.Set(ref _Destination, value))
                {
                    //handling only needed when the destination changes.
                    //special stuff for catalog entries so we ensure to display valid content
                    if (_Destination?.DataType == AttributeDefinitionType.CatalogEntry)
                        CatalogEntries = _Catalogs[_Destination.Catalog].CatalogEntries.Select(e => new EquatableCatalogEntryViewModel(e, _Configuration)).ToList();
                    // Text written for the old type may not parse for the new one, so the value is
                    // cleared. This also raises the typed property notifications and, if a value
                    // was set, Changed, which can therefore fire twice here.
                    Description = null;

                    RaisePropertyChanged(nameof(AutoMapping));
                    RaisePropertyChanged(nameof(Entity));
                    RaiseChanged();
                }
            }
        }

        public string StringValue
        {
            // Alphanumeric destinations keep the text as is.
            get { return Description; }
            set { Description= value; }
        }

        public double? DoubleValue
        {
            get { return ParseDouble(Description); }
            // Formatted with the invariant culture so that ParseDouble can read it back; e.g. 1.5
            // is stored as "1.5". Setting null clears the value.
            set { Description = value?.ToString(CultureInfo.InvariantCulture); }
        }
        public int? IntValue
        {
            get { return ParseInt(Description); }
            set { Description = value?.ToString(CultureInfo.InvariantCulture); }
        }
        public EquatableCatalogEntryViewModel CatalogValue
        {
            get { return ParseCatalogEntry(Description); }
            // Stores the entry key as text, e.g. key 7 becomes "7", which ParseCatalogEntry maps
            // back to that entry.
            set { Description = value?.Model.Key.ToString(CultureInfo.InvariantCulture); }
        }
        public DateTime? DateValue
        {
            get { return ParseDateTime(Description); }
            // Written in the invariant culture's general format, the same culture ParseDateTime
            // reads with.
            set { Description = value?.ToString(CultureInfo.InvariantCulture); }
        }
        #endregion
    }
}
