namespace SelleZo.Sequence.WindowsServices.ADSS
{
    /// <summary>
    /// Describes one directory attribute to sync: its directory name, class, syntax, SQL type and
    /// the column it maps to.
    /// </summary>
    public class ADProperty
    {
        private string propertyName;
        private string sqlColumnName;
        private ADClassType classType;
        private bool isMultiValued;
        private string propertyADSyntax;
        private string propertySQLType;

        /// <summary>
        /// The column name is computed once here from the name and class type; both are fixed after
        /// construction, so the cached value stays valid.
        /// </summary>
        public ADProperty(string propertyName, ADClassType classType, bool isMultiValued, string propertyADSyntax, string propertySQLType)
        {
            this.propertyName = propertyName;
            this.classType = classType;
            this.isMultiValued = isMultiValued;
            this.propertyADSyntax = propertyADSyntax;
            this.propertySQLType = propertySQLType;
            this.sqlColumnName = GetSqlColumnName();
        }

        /// <summary>
        /// Gets the name of the property.
        /// </summary>
        /// <value>The name of the property.</value>
        public string PropertyName
        {
            get { return propertyName; }
        }

        /// <summary>
        /// Gets the class type.
        /// </summary>
        /// <value>The class type.</value>
        public ADClassType ClassType
        {
            get { return classType; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is multi valued.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is multi valued; otherwise, <c>false</c>.
        /// </value>
        public bool IsMultiValued
        {
            get { return isMultiValued; }
        }

        /// <summary>
        /// Gets the property ad syntax.
        /// </summary>
        /// <value>The property ad syntax.</value>
        public string PropertyADSyntax
        {
            get { return propertyADSyntax; }
        }

        /// <summary>
        /// Gets the type of the property SQL.
        /// </summary>
        /// <value>The type of the property SQL.</value>
        public string PropertySQLType
        {
            get { return propertySQLType; }
        }

        /// <summary>
        /// Gets the name of the SQL column.
        /// </summary>
        /// <value>The name of the SQL column.</value>
        public string SqlColumnName
        {
            get
            {
                return this.sqlColumnName;
            }
        }

        /// <summary>
        /// Gets the name of the SQL column.
        /// </summary>
        private string GetSqlColumnName()
        {
            var columnName = propertyName;

            // Only user attributes get the employee column names; for example "mail" on a user
            // becomes "fldEmail", while "mail" on a group stays "mail".
            if (classType == ADClassType.User)
            {
                switch (propertyName)
                {
                    case "givenName":
                        columnName = "fldEmpName";
                        break;

                    case "sn":
                        columnName = "fldEmpLastName";
                        break;

                    case "sAMAccountName":
                        columnName = "fldEmpUseName";
                        break;

                    case "mail":
                        columnName = "fldEmail";
                        break;
                }
            }
            else if (propertyName == "name")
            {
                columnName = "fldName";
            }

            return columnName;
        }
    }
}
