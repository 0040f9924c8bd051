using System;
using PriviNex.WinformExtensions;

namespace Example
{
    /// <summary>
    /// An edit field as a caller would write one; the tests use it too.
    /// </summary>
    public class Field : IBoundEditControl
    {
        public Field(string value) { OriginalValueString = NewValueString = value; }
        public string PropertyName { get { return "Name"; } }
        public string OriginalValueString { get; private set; }
        public string NewValueString { get; private set; }
        public event EventHandler EntityValueChanged;

        public void Edit(string value)
        {
            NewValueString = value;
            EntityValueChanged?.Invoke(this, EventArgs.Empty);
        }

        public IBoundEditControl RestoreOriginalValue()
        {
            Edit(OriginalValueString);
            return this;
        }
    }
}
