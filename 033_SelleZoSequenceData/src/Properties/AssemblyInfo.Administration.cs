using System.Runtime.CompilerServices;

// Part 026 (SelleZo.Sequence.Administration.Data) opens SQL Server providers on other connection strings (SqlDataProvider(string)).
[assembly: InternalsVisibleTo("SelleZo.Sequence.Administration.Data")]
