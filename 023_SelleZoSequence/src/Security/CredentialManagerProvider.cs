/*
 * Keeps one process-wide registry that maps a credential type and a configurable type to a
 * credential manager type, and builds manager instances on request. RegisterType fills the
 * two-level map and keeps the first manager registered for a given pair. GetManager looks up the
 * credential's runtime type and the requested TConfigurable, then creates the manager by
 * reflection, passing the credential to its constructor. Each failed step is traced as a warning
 * and then thrown as an exception.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

using SelleZo.Sequence.Diagnostics;

namespace SelleZo.Sequence.Security
{
    /// <summary>
    /// Manages all the providers
    /// </summary>
    public sealed class CredentialManagerProvider
    {
        /// <summary>
        /// The outer key is the credential's concrete type, the inner key is the configurable type,
        /// and the value is the manager type to instantiate.
        /// </summary>
        ConcurrentDictionary<Type, ConcurrentDictionary<Type, Type>> managers;

        private CredentialManagerProvider() 
        {
            managers = new ConcurrentDictionary<Type, ConcurrentDictionary<Type, Type>>();
        }

        static CredentialManagerProvider()
        {
            Instance = new CredentialManagerProvider();
        }

        /// <summary>
        /// A second registration for the same credential and configurable pair is ignored rather
        /// than replacing the first.
        /// </summary>
        public void RegisterType(Type credential, Type configurableType, Type credentialManager)
        {
            if (managers.ContainsKey(credential))
            {
                ConcurrentDictionary<Type, Type> managersForType;
                managers.TryGetValue(credential, out managersForType);
                if (!managersForType.ContainsKey(configurableType))
                {
                    managersForType.TryAdd(configurableType, credentialManager);
                }
            }
            else
            {
                managers.TryAdd(credential, new ConcurrentDictionary<Type, Type>
                {
                    [configurableType] = credentialManager
                });
            }
        }

        public static CredentialManagerProvider Instance { get; private set; }

        public ICredentialManager<TConfigurable> GetManager<TConfigurable>(ICredential credential)
            where TConfigurable : class
        {
            if (credential == null)
            {
                var message = "CredentialManagerProvider.GetManager invalid credential information. " +
                              "TConfigurable:" + typeof(TConfigurable).Name;
                DiagnosticUtility.Runtime.TraceWarning(message);
                throw new NullReferenceException(message);
            }
            // The lookup uses the runtime type, so it only matches a credential registered under
            // that exact type.
            var credentialType = credential.GetType();

            if (!managers.Keys.Contains(credentialType))
            {
                var message = "CredentialManagerProvider.GetManager credential \"" + credentialType.Name + "\" has no defined information. " +
                              "TConfigurable:" + typeof(TConfigurable).Name;
                DiagnosticUtility.Runtime.TraceWarning(message);
                throw new NullReferenceException(message);
            }

            ConcurrentDictionary<Type, Type> providerCredentialInfo;
            managers.TryGetValue(credentialType, out providerCredentialInfo);
            Type managerInfo;
            // TryGetValue leaves managerInfo null when nothing is registered for TConfigurable
            // under this credential type.
            providerCredentialInfo.TryGetValue(typeof(TConfigurable), out managerInfo);

            if (managerInfo == null)
            {
                var message = "CredentialManagerProvider.GetManager unable to get manager information. " +
                              "Credential Type: " + credentialType.Name + ", " + 
                              "TConfigurable:" + typeof(TConfigurable).Name;
                DiagnosticUtility.Runtime.TraceWarning(message);
                throw new NullReferenceException(message);
            }

            // Activator picks a constructor that accepts the credential. The as-cast gives null if
            // the created object is not an ICredentialManager<TConfigurable>, which leads to the
            // last exception.
            var manager = CreateManager<TConfigurable>(managerInfo, credential);
            if (manager == null)
            {
                var message = "CredentialManagerProvider.GetManager unable to create manager. " +
                              "TConfigurable:" + typeof(TConfigurable).Name + ", " +
                              "ManagerInfo:" + managerInfo.Name;
                DiagnosticUtility.Runtime.TraceWarning(message);
                throw new NullReferenceException(message);
            }
            else
                return manager;
        }

        private ICredentialManager<TConfigurable> CreateManager<TConfigurable>(Type managerType, params object[] args)
            where TConfigurable : class
        {
            if (managerType != null)
                return Activator.CreateInstance(managerType, args) as ICredentialManager<TConfigurable>;
            else
                return null;
        }
    }
}
