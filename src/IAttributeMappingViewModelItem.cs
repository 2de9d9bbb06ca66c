/*
 * Extends the destination contract with what one row of a mapping list exposes: a sample value,
 * the entity kind, two description texts, an externally set duplicate flag, removability and a
 * Changed event.
 */
using System;
using Zenlelio.WELVIREL.NGPS.Data.Qdb.Controls.Wpf.Viewmodels;
using Zenlelio.WELVIREL.PiWeb.Api.DataService.Rest;

namespace Zenlelio.WELVIREL.Synchronization.UI.ViewModels
{
    public interface IAttributeMappingViewModelItem : IAttributeMappingDestinationViewModel
    {
        event EventHandler<EventArgs> Changed;
        object SampleValue { get; }
        Entity Entity { get; }
        string Description { get; }
        string SubDescription { get; }
        bool DuplicateDestination { get; set; }
        bool CanRemove { get; }
    }
}
