/*
 * Holds assembly-qualified type names of designer and editor types as string constants, so
 * attributes elsewhere can name design-time types in other assemblies by string. Each string
 * carries assembly name, version, culture and public key token, and a mismatch in any part can
 * stop the type from loading, so renaming or re-versioning a design assembly means updating these
 * strings.
 */
namespace SelleZo.Sequence.SAPConnector.ComponentModel
{
	/// <summary>
	/// Provides constants for common designer type names.
	/// </summary>
	internal static class Cm
	{
		internal const string RfcConsumerActivityDesigner = "SelleZo.Sequence.SAPConnector.Design.Web.UI.SAP.Activities.RfcConsumer.RfcConsumerActivityDesigner, SelleZo.Sequence.SAPConnector.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
		internal const string SAPConsumerWebUITypeEditor = "SelleZo.Sequence.SAPConnector.Design.Web.UI.SAP.Editors.SAPConsumerWebUITypeEditor, SelleZo.Sequence.SAPConnector.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
		/// <summary>
		/// Points into the SelleZo.Sequence.Design assembly rather than the SAPConnector design
		/// assembly, so it follows that assembly's identity.
		/// </summary>
		internal const string DynamicMethodActivityBindingsXmlWebUITypeEditor = "SelleZo.Sequence.Design.Web.UI.Editors.DynamicMethodActivityBindingsXmlWebUITypeEditor, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
		internal const string MethodProxyFactoryProviderWebDesigner = "SelleZo.Sequence.Design.Web.UI.Dynamic.IMethodProxyFactoryProviderWebDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
		internal const string SAPConsumerMethodProxyFactoryProviderWebDesigner = "SelleZo.Sequence.SAPConnector.Design.Web.UI.SAP.MethodProxyFactoryProviderWebDesigner, SelleZo.Sequence.SAPConnector.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
	}
}
