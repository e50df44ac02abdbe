/*
 * Abstract base for credentials that wraps a CredentialDefinition. Id is always read through the
 * wrapped definition, while Name is copied from it once at construction and is independent
 * afterwards. The explicit ICredential members forward to protected abstract members that
 * subclasses supply. GetClientCredentialManagersInfo lets subclasses read pairs of configurable
 * type and manager type from an embedded XML resource.
 */
namespace SelleZo.Sequence.Security
{
    using System.Xml.Linq;
    using System.Reflection;
    using System.IO;
    using System.Collections.Generic;
    using System.Linq;
    using System;

    [Serializable]
    public abstract class CredentialDefinitionBase : ICredential
    {
        /// <summary>
        /// Holds the manager entries read from the resource; the list starts empty so entries can
        /// be added without a null check.
        /// </summary>
        protected class ClientCredentialManagersList
        {
            public List<ClientCredentialManagerInfo> ClientCredentialManagers { get; set; }

            public ClientCredentialManagersList()
            {
                this.ClientCredentialManagers = new List<ClientCredentialManagerInfo>();
            }
        }

        protected class ClientCredentialManagerInfo
        {
            public string ConfigurableType { get; set; }
            public string ManagerType { get; set; }
        }

        Dictionary<Type, Type> managers = new Dictionary<Type, Type>();

        /// <summary>
        /// Name is copied once here, so assigning Name later does not change Definition.Name.
        /// </summary>
        protected CredentialDefinitionBase(CredentialDefinition credentialDefinition)
        {
            this.Definition = credentialDefinition;

            this.Name = this.Definition.Name;
        }

        /// <summary>
        /// Builds a new definition with a new random Guid, empty strings in the four text slots,
        /// the given type and false.
        /// </summary>
        protected CredentialDefinitionBase(string type)
            : this(new CredentialDefinition(Guid.NewGuid(), string.Empty, string.Empty, string.Empty, string.Empty, type, false))
        {
        }

        protected CredentialDefinition Definition
        {
            get;
            private set;
        }

        public Guid Id
        {
            get
            {
                return this.Definition.Id;
            }
        }

        public string Name
        {
            get;
            set;
        }

        #region ICredential Members

        /// <summary>
        /// These explicit interface members forward to the protected abstract members, so callers
        /// reach them only through ICredential.
        /// </summary>
        string ICredential.DisplayName
        {
            get
            {
                return this.DisplayName;
            }
        }
        CredentialDefinition ICredential.ConvertToCredentialDefinition()
        {
            return this.ConvertToCredentialDefinition();
        }

        #endregion

        /// <summary>
        /// GetCallingAssembly looks in the assembly of the method that called this one, so
        /// resourceName must be a manifest resource of that assembly. Every Manager element
        /// anywhere in the document must have ConfigurableType and ManagerType children, or reading
        /// .Value fails. Their text is trimmed.
        /// </summary>
        protected static ClientCredentialManagersList GetClientCredentialManagersInfo(string resourceName)
        {
            var thisExe = System.Reflection.Assembly.GetCallingAssembly();
            var file = thisExe.GetManifestResourceStream(resourceName);

            ClientCredentialManagersList list = new ClientCredentialManagersList();

            using (StreamReader reader = new StreamReader(file))
            {
                foreach (var element in from XElement document in XDocument.Load(file).Descendants("Manager")
                                        select document)
                {
                    list.ClientCredentialManagers.Add(new ClientCredentialManagerInfo() { 
                        ConfigurableType = element.Element("ConfigurableType").Value.Trim(), 
                        ManagerType = element.Element("ManagerType").Value.Trim() });
                }
            }

            return list;
        }

        protected abstract string DisplayName
        {
            get;
        }

        protected abstract CredentialDefinition ConvertToCredentialDefinition();

    }

}
