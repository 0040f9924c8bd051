using System.Collections.Generic;

namespace PriviNex.WinformExtensions
{
    /// <summary>
    /// Implemented by items that can check themselves before being saved or closed.
    /// </summary>
    public interface IValidatable
    {
        /// <summary>
        /// Validates the current item and returns bool specifying validity.
        /// </summary>
        /// <param name="invalidItems">When item is invalid, specifies the 
        /// visible names of the invalid items</param>
        /// <returns>bool signifying if item is valid or not</returns>
        bool Validate(out Dictionary<string, string> invalidItems);
    }
}
