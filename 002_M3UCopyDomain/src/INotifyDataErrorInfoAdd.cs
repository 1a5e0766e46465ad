/*
 * Declares how validation messages are added per property, cleared and listed, with an
 * ErrorsChanged event whose arguments carry the affected property name.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace M3U_Copy.Domain
{
    public interface INotifyDataErrorInfoAdd
    {
        void AddError(string propertyName, string message);
        void ClearErrors();
        IEnumerable<string> Errors { get; }
        event System.EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;
        void OnErrorsChanged(string propertyName);
    }
}
