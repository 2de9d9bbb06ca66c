/*
 * Contract for mapping detail view models that signal edits through Changed and copy their current
 * choice into a synchronization key mapping.
 */
using System;
using Zenlelio.WELVIREL.Synchronization.Rest;

namespace Zenlelio.WELVIREL.Synchronization.UI.ViewModels
{
    public interface IAttributeMappingDetailsViewModel
    {
        event EventHandler<EventArgs> Changed;
        bool UseAutoMapping { get; }
        void WriteMappings(DatabaseSynchronizationAttributeKeyMapping mapping);
    }
}
