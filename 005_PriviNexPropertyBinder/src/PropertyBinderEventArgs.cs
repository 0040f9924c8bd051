/*
 * Event argument types: one carries an editor's new typed value, the other the binder whose value
 * changed, so handlers can read its state.
 */
using System;

namespace PriviNex.PropertyBinder
{
    public class PropertyTypeEventArgs<PropertyType> : EventArgs
    {
        public PropertyTypeEventArgs(PropertyType value)
        {
            Value = value;
        }

        public PropertyType Value { get; private set; }

    }

    public class PropertyBinderEventArgs : System.EventArgs
    {
        public PropertyBinderEventArgs(IPropertyBinder binder)
        {
            Binder = binder;
        }

        public IPropertyBinder Binder { get; private set; }
    }
}
