/*
 * Holds the description of one directory property: its name, a PropertyType, whether it holds
 * several values, and two syntax strings, one labelled for the directory and one for SQL. The
 * constructor sets all five values once and read-only properties expose them, so an instance
 * cannot change after it is built.
 */
namespace SelleZo.Sequence.Administration.ActiveDirectory
{
    public class ActiveDirectoryPropertyInfo
    {
        private string propertyName;
        private PropertyType propertyType;
        private bool multiValued;
        private string propertyADSyntax;
        private string propertySQLType;

        public ActiveDirectoryPropertyInfo(string propertyName, PropertyType propertyType, bool multiValued, string propertyADSyntax, string propertySQLType)
        {
            this.propertyName = propertyName;
            this.propertyType = propertyType;
            this.multiValued = multiValued;
            this.propertyADSyntax = propertyADSyntax;
            this.propertySQLType = propertySQLType;
        }

        public string PropertyName { get { return propertyName; } }
        public PropertyType PropertyType { get { return propertyType; } }
        public bool MultiValued { get { return multiValued; } }
        public string PropertyADSyntax { get { return propertyADSyntax; } }
        public string PropertySQLType { get { return propertySQLType; } }
    }
}
