/*
 * Extends the root-binding editor contract for a service method binding; the one-way flag and
 * three credential settings are its only writable members.
 */
using SelleZo.Sequence.Security;

namespace SelleZo.Sequence.Dynamic.ComponentModel
{
	interface IMethodBindingEditor : IBindingEditor
	{
		IDynamicProxyFactory Factory { get; }

		string ServiceName { get; }

		string Signature { get; }

		ParameterDirection ParameterDirection { get; }

		bool IsOneWay { get; set; }

		MethodBinding MethodBinding { get; }

		CredentialType CredentialType { get; set; }

		string CredentialName { get; set; }

		string AuthenticationType { get; set; }
	}
}
