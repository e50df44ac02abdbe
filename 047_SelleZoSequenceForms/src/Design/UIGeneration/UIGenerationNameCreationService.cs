using System.Globalization;
using System.Xml.Serialization;

namespace SelleZo.Sequence.Forms.Design.UIGeneration
{
	/// <summary>
	/// Defines a service that assists with component name generation.
	/// </summary>
	internal sealed class UIGenerationNameCreationService : IUIGenerationNameCreationService
	{
		public string CreateName(UIGenerationNamingContainer container, string baseName)
		{
			// Used when no base name is given.
			const string defaultBaseName = "Item";

			string normalizedBaseName = baseName != null
				? CodeIdentifier.MakeValid(baseName)
				: defaultBaseName;

			if (container != null)
			{
				// Look for an existing component with the same name...
				int later = 1;

				string newName = normalizedBaseName;

				// Appends 2, 3 and so on until the name is free. For example, "Item" and "Item2"
				// taken gives "Item3".
				while (container.Components[newName] != null)
				{
					later++;

					newName = normalizedBaseName + later.ToString(CultureInfo.InvariantCulture);
				}

				return newName;
			}

			// Without a container the raw base name comes back, not the normalized one, and it may
			// be null.
			return baseName;
		}
	}
}
