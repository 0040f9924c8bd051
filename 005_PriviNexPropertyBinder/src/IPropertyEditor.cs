/*
 * A typed editor holding a bound value and raising an event when that value changes.
 */
using System;

namespace PriviNex.PropertyBinder
{
    public interface IPropertyEditor<PropertyType>
    {
        PropertyType BoundValue { get; set; }
        event EventHandler<PropertyTypeEventArgs<PropertyType>> OnBoundValueChanged;
    }

}
