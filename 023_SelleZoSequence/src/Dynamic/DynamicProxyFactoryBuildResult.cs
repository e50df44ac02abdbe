using System.Reflection;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Dynamic
{
	/// <summary>
	/// What a <see cref="DynamicProxyFactoryBuilder"/> built: the compiled proxy assembly. Providers
	/// keep one result per builder hash and make their factories from it.
	/// </summary>
	public class DynamicProxyFactoryBuildResult
	{
		private readonly Assembly assembly;

		public DynamicProxyFactoryBuildResult(Assembly assembly)
		{
			Guard.ArgumentNotNull("assembly", assembly);
			this.assembly = assembly;
		}

		public Assembly Assembly
		{
			get { return assembly; }
		}
	}
}
