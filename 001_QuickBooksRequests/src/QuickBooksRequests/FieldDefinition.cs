/*
 * Plain holder for one field's name, description, data and value types, and order; both types
 * default to string.
 */
namespace QuickBooksRequests
{
    sealed class FieldDefinition
    {
        public string Name = "";
        public string Description = "";
        public string DataType = "string";
        public string ValueType = "string";
        public int Order = 0;
    }
}
