using System.Runtime.CompilerServices;

// The system database's stand-in (stubs/SystemDatabase) refuses a directory property's column type by the SQL Server
// provider's own check (SqlAdministrationDataProvider.GetColumnSqlType).
[assembly: InternalsVisibleTo("SystemDatabase")]
