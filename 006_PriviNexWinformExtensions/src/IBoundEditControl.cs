/*
 * Contract for an edit control exposing original and edited values as strings and signalling
 * edits.
 */
using System;

namespace PriviNex.WinformExtensions
{
    public interface IBoundEditControl
    {
        string PropertyName { get; }
        string OriginalValueString { get; }
        string NewValueString { get; }

        event EventHandler EntityValueChanged;        
        IBoundEditControl RestoreOriginalValue();
    }
}
