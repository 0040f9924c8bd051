/*
 * Exposes one bound property without its type: its name, its values as strings, its change state,
 * a restore call and a change event.
 */
using System;

namespace PriviNex.PropertyBinder
{
    public interface IPropertyBinder
    {
        string PropertyName { get; }
        string OriginalValueString { get; }
        string CurrentValueString { get; }
        bool IsValueChanged { get; }
        void RestoreOriginal();
        event EventHandler<PropertyBinderEventArgs> OnValueChanged;

    }

}
