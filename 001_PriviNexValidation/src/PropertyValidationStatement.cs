/*
 * Pairs one validation message with the names of the properties it concerns; both references are
 * fixed at construction.
 */
namespace PriviNex.Validation
{
    public class PropertyValidationStatement
    {
        private readonly string[] _propertyNames;
        private readonly string _statement;

        /// <summary>
        /// Through params, passing no names yields an empty array, while an explicit null array is
        /// stored as null.
        /// </summary>
        public PropertyValidationStatement(string statement, params string[] propertyNames)
        {
            _propertyNames = propertyNames;
            _statement = statement;
        }

        public string[] PropertyNames
        {
            get { return _propertyNames; }
        }

        public string Statement
        {
            get { return _statement; }
        }
    }
}
