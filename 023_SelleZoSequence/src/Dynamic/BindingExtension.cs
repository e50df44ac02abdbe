using System.ComponentModel;

namespace SelleZo.Sequence.Dynamic
{

	/// <summary>
	/// Represents an abstract binding extension used to extend use case of binding object.
	/// </summary>
	public abstract class BindingExtension : IDynamicProxyExtension
	{

		/// <summary>
		/// Both hooks return null by default, which tells the caller the extension supplies nothing
		/// for that case.
		/// </summary>
		protected BindingExtension()
		{ }

		/// <summary>
		/// Returns an instance provider for a given proxy.
		/// </summary>
		/// <param name="context">Binding context that contains additional information for currently parsed binding.</param>
		/// <returns>Instance provider implementation.</returns>
		public virtual IDynamicProxyInstanceProvider GetInstanceProvider(BindingContext context)
		{
			return (IDynamicProxyInstanceProvider)null;
		}

		public virtual ICustomTypeDescriptor GetBindingTypeDescriptor(TypeTypeBinding proxyBinding)
		{
			return (ICustomTypeDescriptor)null;
		}
	}
}
