// Stands in for Microsoft.SqlServer.Management.Sdk.Sfc.Urn of SQL Server Management Objects (SMO),
// which no package serves with the System.Data.SqlClient API part 033 calls: the path that names a
// server object, e.g. Server[@Name='s']/Database[@Name='db']/Table[@Name='t' and @Schema='dbo'].
using System.Text.RegularExpressions;

namespace Microsoft.SqlServer.Management.Sdk.Sfc
{
    public class Urn
    {
        public Urn(string value)
        {
            Value = value;
        }

        public string Value { get; private set; }

        /// <summary>
        /// The kind of the object the path ends at (Table, View, StoredProcedure...).
        /// </summary>
        public string Type
        {
            get
            {
                Match match = Regex.Match(LastLevel, @"^\s*(\w+)");
                return match.Success ? match.Groups[1].Value : string.Empty;
            }
        }

        /// <summary>
        /// An attribute of the last level, or null when it has none of that name.
        /// </summary>
        public string GetAttribute(string attributeName)
        {
            Match match = Regex.Match(LastLevel, "@" + Regex.Escape(attributeName) + @"\s*=\s*'((?:[^']|'')*)'");
            return match.Success ? match.Groups[1].Value.Replace("''", "'") : null;
        }

        private string LastLevel
        {
            get
            {
                // Levels are separated by '/' outside quoted attribute values.
                string value = Value ?? string.Empty;
                bool quoted = false;
                int start = 0;
                for (int i = 0; i < value.Length; i++)
                {
                    if (value[i] == '\'')
                        quoted = !quoted;
                    else if (value[i] == '/' && !quoted)
                        start = i + 1;
                }
                return value.Substring(start);
            }
        }

        public override string ToString()
        {
            return Value;
        }

        public static implicit operator Urn(string value)
        {
            return new Urn(value);
        }
    }
}
