namespace SelleZo.Sequence.Files.Data.Csv.ComponentModel
{
	/// <summary>
	/// This names the designer by assembly-qualified string, so the design assembly is only needed
	/// when the designer is loaded.
	/// </summary>
	internal static class CsvDesignerConstants
	{
		/// <summary>
		/// The fully qualified name for the CsvFileDefinition designer.
		/// </summary>
		internal const string CsvFileDefinitionDesigner = "SelleZo.Sequence.Files.Data.Design.Web.CsvFileDefinitionDesigner, SelleZo.Sequence.Files.Data.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
	}
}
