/*
 * Returns the ResourceManager to use when localizing a given object instance.
 */
using System.Resources;
using System.Diagnostics.CodeAnalysis;

namespace SelleZo.Sequence.Globalization
{
	public interface ILocalizationProvider
	{
		ResourceManager GetResourceManager(object instance);
	}
}
