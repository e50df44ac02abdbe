using SelleZo.Sequence.AzureServiceBus.Utility;
using SelleZo.Sequence.Security;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace SelleZo.Sequence.AzureServiceBus
{
    /// <summary>
    /// Represents definition of the Azure Service Bus consumer object
    /// </summary>
    public sealed class AzureServiceBusConsumerDefinition : ISystemDefinitionObjectConverter, ICloneable
    {
        private bool isLoading;

        private Guid id;
        private string connectionString;
        private string name;
        private EntityTypes entityType;
        private string entityPath;
        private bool isReadOnly;
        private string hashString;

        /// <summary>
        /// Gets the Azure Service Bus Consumer GUID
        /// </summary>
        public Guid Id { get { return id; } }

        /// <summary>
        /// Gets or sets the Azure Service Bus Consumer Connection String
        /// </summary>
        public string ConnectionString 
        {
            get { return connectionString; }
            set { ValidateState(); connectionString = value; hashString = null; }
        }

        /// <summary>
        /// Gets or sets the Azure Service Bus Consumer name
        /// </summary>
        public string Name { get { return name; } set { ValidateState(); name = value; hashString = null; } }

        /// <summary>
        /// Gets or sets the Azure Service Bus Consumer Entity type
        /// </summary>
        public EntityTypes EntityType
        {
            get { return entityType; }
            set { ValidateState(); entityType = value; hashString = null; }
        }

        /// <summary>
        /// Gets or sets the Azure Service Bus Consumer Entity path
        /// </summary>
        public string EntityPath 
        {
            get { return entityPath; }
            set { ValidateState(); entityPath = value; hashString = null; }
        }

        /// <summary>
        /// Gets indication whether this instance is read only
        /// </summary>
        public bool IsReadOnly { get { return isReadOnly; } }

        internal AzureServiceBusConsumerDefinition(Guid id)
        {
            this.id = id;
        }

        /// <summary>
        /// Create a new copy of this instance
        /// </summary>
        /// <returns>The new copy of this instance</returns>
        public AzureServiceBusConsumerDefinition Clone()
        {
            // MemberwiseClone copies the cached hashString too, so it is cleared on the clone.
            AzureServiceBusConsumerDefinition r = (AzureServiceBusConsumerDefinition)MemberwiseClone();
            r.hashString = null;
            // The copy is made writable so a read-only cached definition can be edited through its
            // clone.
            r.SetReadOnly(false);
            return r;
        }

        /// <summary>
        /// Creates a new instance of <see cref="AzureServiceBusConsumerDefinition"/>.
        /// </summary>
        /// <returns>The new instance of <see cref="AzureServiceBusConsumerDefinition"/></returns>
        public static AzureServiceBusConsumerDefinition CreateAzureServiceBusConsumer()
        {
            return new AzureServiceBusConsumerDefinition(Guid.NewGuid());
        }

        internal void SetReadOnly(bool readOnly)
        {
            isReadOnly = readOnly;
        }

        internal void BeginLoad()
        {
            isLoading = true;
        }

        internal void EndLoad()
        {
            isLoading = false;
        }

        /// <summary>
        /// Writes are allowed while loading even on a read-only item; outside loading, a read-only
        /// item throws. Every property setter calls this check.
        /// </summary>
        private void ValidateState()
        {
            if (isLoading)
                return;

            if (IsReadOnly)
                throw ThrowUtil.OperationOnReadOnlyItem();
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        public ISystemDefinitionObject ToSystemDefinitionObject()
        {
            return AzureServiceConsumerSystemDefinitionObject.ToSystemDefinitionObject(this);
        }

        public static AzureServiceBusConsumerDefinition GetAzureServiceBusConsumer(string name, IServiceProvider provider)
        {
            return AzureServiceConsumerSystemDefinitionObject.GetAzureServiceBusConsumer(name, provider);
        }

        public static AzureServiceBusConsumerDefinition GetAzureServiceBusConsumer(Guid id, IServiceProvider provider)
        {
            return AzureServiceConsumerSystemDefinitionObject.GetAzureServiceBusConsumer(id, provider);
        }

        public static IEnumerable<AzureServiceBusConsumerDefinition> GetAzureServiceBusConsumers(IServiceProvider provider)
        {
            return AzureServiceConsumerSystemDefinitionObject.GetAzureServiceBusConsumers(provider);
        }

        internal string HashString
        {
            get
            {
                EnsureHashString();
                return hashString;
            }
        }

        /// <summary>
        /// The hash is computed once and cached; changes to Name, ConnectionString,
        /// EntityType or EntityPath clear the cache so HashString is recomputed.
        /// </summary>
        private void EnsureHashString()
        {
            if (hashString == null)
            {
                StringBuilder sb = new StringBuilder();
                // Fields are joined with "|" so that, for example, names "a|b" and "a" with path
                // "b" both yield a joined string with the same separators; the order of fields is
                // part of the hash.
                sb.Append(id);
                sb.Append("|");
                sb.Append(name);
                sb.Append("|");
                sb.Append(connectionString);
                sb.Append("|");
                sb.Append(entityType);
                sb.Append("|");
                sb.Append(entityPath);

                byte[] bytes = System.Text.Encoding.Unicode.GetBytes(sb.ToString());

                using (SHA256 mp = SHA256.Create())
                {
                    // Only the first 16 of the 32 SHA-256 bytes are kept, because a Guid takes
                    // exactly 16 bytes; "N" formats it as 32 hex digits with no hyphens.
                    byte[] hashBytes = new byte[16];
                    Array.Copy(mp.ComputeHash(bytes), hashBytes, hashBytes.Length);
                    this.hashString = new System.Guid(hashBytes).ToString("N");
                }
            }
        }
    }
}
