/*
 * Event data that carries a set of validation statements to handlers of invalid-data events.
 */
using System;

namespace PriviNex.Validation
{
    public class PropertyValidationEventArgs : EventArgs
    {
        private readonly PropertyValidationStatement[] _statements;

        public PropertyValidationEventArgs(PropertyValidationStatement[] statements)
        {
            // The caller's array is stored by reference, so later changes to its elements show
            // through Statements.
            _statements = statements;
        }

        public PropertyValidationStatement[] Statements
        {
            get { return _statements; }
        }
    }
}
