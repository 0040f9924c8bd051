/*
 * Contract for objects that validate themselves: a pass/fail result with statements, plus an event
 * for invalid data.
 */
using System;
using System.Collections.Generic;

namespace PriviNex.Validation
{
    public interface IValidate
    {
        event EventHandler<PropertyValidationEventArgs> OnInvalidDataSet;
        bool Validate(out IEnumerable<PropertyValidationStatement> statements);
    }
}
