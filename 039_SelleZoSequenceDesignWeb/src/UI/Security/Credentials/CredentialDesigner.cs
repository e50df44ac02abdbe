/*
 * Non-generic base shared by the credential designers. It holds the service provider handed in
 * through SetProvider and exposes the width a subclass reports through ICredentialDesigner. It
 * also builds a process-wide list of credential type descriptors from the registered definition
 * factories, for menus to bind to.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI.WebControls;
using System.Web.UI;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.ServiceModel;

namespace SelleZo.Sequence.Design.Web.UI.Security.Credentials
{
    public abstract class CredentialDesigner : ICredentialDesigner
    {
        /// <summary>
        /// Lazy caches the iterator that GetDescriptors returns, not a materialized list, so each
        /// read of Descriptors walks the factories again; ExecutionAndPublication only ensures the
        /// iterator itself is created once.
        /// </summary>
        private static readonly Lazy<IEnumerable<CredentialUIDescriptor>> credentialUIDescriptors = new Lazy<IEnumerable<CredentialUIDescriptor>>(GetDescriptors, System.Threading.LazyThreadSafetyMode.ExecutionAndPublication);
        private IServiceProvider serviceProvider;

        protected abstract Unit Width { get; }

        internal static IEnumerable<CredentialUIDescriptor> Descriptors
        {
            get
            {
                return credentialUIDescriptors.Value;
            }
        }

        protected IServiceProvider ServiceProvider
        {
            get
            {
                return serviceProvider;
            }
        }

        public void SetProvider(IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
        }

        private static IEnumerable<CredentialUIDescriptor> GetDescriptors()
        {
            IEnumerable<ICredentialDefinitionFactory> definitionFactories =
                CredentialDefinitionFactory.Factories;

            foreach (ICredentialDefinitionFactory definitionFactory in definitionFactories)
            {
                var attribute = AttributeUtil.GetAttribute<DisplayNameAttribute>(definitionFactory.DefinitionType, false);
                // The display name falls back to the definition type's short name when the type
                // has no DisplayNameAttribute or that attribute's name is null; TypeName is the
                // assembly-qualified name.
                yield return new CredentialUIDescriptor() { DisplayName = (attribute == null ? null : attribute.DisplayName) ?? definitionFactory.DefinitionType.Name, TypeName = definitionFactory.DefinitionType.AssemblyQualifiedName };
            }
        }

        Unit ICredentialDesigner.Width
        {
            get { return Width; }
        }

        internal sealed class CredentialUIDescriptor
        {
            public string TypeName { get; set; }
            public string DisplayName { get; set; }
        }
    }
}
