/*
 * Holds assembly-qualified type names as string constants for designer, editor and debugger types
 * in other assemblies. As plain strings they name those types without this assembly needing a
 * compile-time reference to them. Each string gives the full type name, then the assembly name,
 * version, culture and public key token. A type given by a strong name resolves only when its
 * assembly matches all of these parts, so a renamed type or a rebuilt assembly with another
 * version needs the matching constant changed here too.
 */
namespace SelleZo.Sequence.AzureServiceBus.ComponentModel
{
    static class Cm
    {

        internal const string DynamicMethodActivityDebuggingTypeDescriptionProvider = "SelleZo.Sequence.Diagnostics.ComponentModel.DynamicMethodActivityDebuggingTypeDescriptionProvider, SelleZo.Sequence.Debugger, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        internal const string DynamicMethodActivityBindingsXmlWebUITypeEditor = "SelleZo.Sequence.Design.Web.UI.Editors.DynamicMethodActivityBindingsXmlWebUITypeEditor, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        internal const string WorkflowCodeExpressionWebUITypeEditor = "SelleZo.Sequence.Design.Web.UI.Editors.WorkflowCodeExpressionWebUITypeEditor, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        internal const string MethodProxyFactoryProviderWebDesigner = "SelleZo.Sequence.Design.Web.UI.Dynamic.IMethodProxyFactoryProviderWebDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        internal const string AzureServiceBusConsumerActivityDesigner = "SelleZo.Sequence.AzureServiceBus.Design.Web.UI.Activities.AzureServiceBusConsumerActivityDesigner, SelleZo.Sequence.AzureServiceBus.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        internal const string AzureServiceBusConsumerWebUITypeEditor = "SelleZo.Sequence.AzureServiceBus.Design.Web.UI.Editors.AzureServiceBusConsumerWebUITypeEditor, SelleZo.Sequence.AzureServiceBus.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        internal const string AzureServiceBusConsumerMethodProxyFactoryProviderWebDesigner = "SelleZo.Sequence.AzureServiceBus.Design.Web.UI.AzureServiceBusConsumerMethodProxyFactoryProviderWebDesigner, SelleZo.Sequence.AzureServiceBus.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";

    }
}
