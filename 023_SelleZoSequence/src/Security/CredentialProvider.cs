/*
 * Exposes stored credentials as ICredential objects. It reads CredentialDefinition records through
 * a service provider and hands each one to CredentialDefinitionFactory. It also lists the display
 * names of the supported credential types, taken from each factory's definition type.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace SelleZo.Sequence.Security
{
	public sealed class CredentialProvider
    {
        /// <summary>
        /// Static, so the set of names is computed once and shared by every CredentialProvider
        /// instance.
        /// </summary>
        private static ISet<string> credentialTypes;

		/// <summary>
        /// Gets instance of <see cref="CredentialProvider"/>.
        /// </summary>
        public static CredentialProvider Instance
        {
            // Each read creates a new instance; instances carry no state of their own.
            get { return new CredentialProvider(); }
        }

        private CredentialProvider()
        { }

        /// <summary>
        /// Gets the list of supported credential types
        /// </summary>
        public IEnumerable<string> CredentialTypes
        {
            get
            {
                if (credentialTypes == null)
                    credentialTypes = new HashSet<string>(CredentialDefinitionFactory.Factories
                        .Select(f =>
                            {
                                // A DisplayNameAttribute on the definition type supplies the name;
                                // otherwise the type's short name is used. Because the result is a
                                // set, duplicate names collapse to one.
                                var da = Utility.AttributeUtil.GetAttribute<System.ComponentModel.DisplayNameAttribute>(f.DefinitionType, false);
                                if (da != null)
                                    return da.DisplayName;
                                else
                                    return f.DefinitionType.Name;
                            }));
                return credentialTypes;
            }
        }

		/// <summary>
        /// Gets credential from the DB
        /// </summary>
		public ICredential GetCredential(string name, IServiceProvider serviceProvider)
        {
            CredentialDefinition data;
            // The return value of TryGetCredential is not used. A null definition is what signals
            // not found, and it gives a null result.
            CredentialDefinition.TryGetCredential(serviceProvider, name, out data);

            if (data != null)
                return CredentialDefinitionFactory.CreateCredentialDefinition(data);
            else
                return null;
        }

        /// <summary>
        /// Gets credential from the DB by ID
        /// </summary>
        public ICredential GetCredential(Guid id, IServiceProvider serviceProvider)
        {
            // The record goes straight to the factory, so its CredentialType must match a
            // registered factory key.
            return CredentialDefinitionFactory.CreateCredentialDefinition(
                CredentialDefinition.GetCredential(serviceProvider, id));
        }

        /// <summary>
        /// Gets all credentials from the DB
        /// </summary>
        public IEnumerable<ICredential> GetCredentials(IServiceProvider serviceProvider)
        {
            // Enumeration is deferred: the records are fetched only when the caller starts
            // iterating, and each one becomes a credential as it is reached.
            var credentialDefinitions = CredentialDefinition.GetCredentials(serviceProvider);
            foreach (var definition in credentialDefinitions)
            {
                yield return CredentialDefinitionFactory.CreateCredentialDefinition(definition);
            }
        }

        /// <summary>
        /// Creates new credential based on type
        /// </summary>
        internal ICredential Create(string credentialType)
        {
            return CredentialDefinitionFactory.CreateNew(credentialType);
        }
    }
}
