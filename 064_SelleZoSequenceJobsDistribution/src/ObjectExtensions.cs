/*
 * Wraps any single value, null included, in a new one-element array.
 */
namespace SelleZo.Sequence.Jobs.Distribution
{
	static class ObjectExtensions
	{
		public static T[] AsArray<T>(this T instance) => new T[] { instance };
	}
}
