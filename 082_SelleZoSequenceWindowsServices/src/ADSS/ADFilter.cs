/*
 * Holds the settings of one directory synchronization filter: the LDAP path and filter string,
 * which change kinds (insert, update, delete) are enabled, the last sync time, an optional domain
 * name and credentials, an SSL flag, a group-manager sync flag and a block of Azure settings.
 * Shorter constructors fill the parameters they lack with false or null and forward, in chains, to
 * one of two full constructors, which are the only places fields are assigned. Those two differ in
 * domain handling: the one without a domainId stores DefaultDomainId with null name, username and
 * password, and leaves synchronizeGroupManages false. Every value is then read through getter-only
 * properties.
 */
namespace SelleZo.Sequence.WindowsServices.ADSS
{
    using System;

    /// <summary>
    /// No constructor validates its arguments, so callers of the getters must be ready for null
    /// strings, null Azure values and any combination of flags.
    /// </summary>
    public class ADFilter
    {
        private Int32 id;
        private string ldap;
        private string filter;
        private string computerName;
        /// <summary>
        /// Insert, update and delete are independent flags; any combination, including all false,
        /// is accepted.
        /// </summary>
        private Boolean insert;
        private Boolean update;
        private Boolean delete;
        private DateTime lastSyncAt;
        private Guid domainId;
        private string domainName;
        private string username;
        /// <summary>
        /// Stored and returned exactly as passed; null whenever a constructor without credentials
        /// was used.
        /// </summary>
        private string password;
        private Boolean useSsl;
        /// <summary>
        /// Only the domain-aware overloads that take a synchronizeGroupManages argument can make
        /// this true; the other overloads pass false or never assign it.
        /// </summary>
        private Boolean synchronizeGroupManages;
        private Boolean isAzureDomain;
        /// <summary>
        /// Nothing ties the Azure fields to isAzureDomain: the constructors store them as given,
        /// whatever that flag is.
        /// </summary>
        private Guid? azureClientId;
        private AzureIdentificationType? azureIdentificationType;
        private string azureIdentification;
        private string azureUserFilter;
        private string azureGroupFilter;
        private Boolean azureUsersOnly;
        private Guid? azureParentGroupId;

        /// <summary>
        /// Minimal domain-less form: forwards to the full domain-less constructor with SSL and
        /// Azure off, every Azure value null, azureUsersOnly false and no parent group; the (Guid?)
        /// and (AzureIdentificationType?) casts only give those nulls a type.
        /// </summary>
        public ADFilter(
            Int32 id,
            string ldap,
            string filter,
            string computerName,
            Boolean insert,
            Boolean update,
            Boolean delete,
            DateTime lastSyncAt)
            :
                this(
                    id,
                    ldap,
                    filter,
                    computerName,
                    insert,
                    update,
                    delete,
                    lastSyncAt,
                    false,
                    false,
                    (Guid?)null,
                    (AzureIdentificationType?)null,
                    null,
                    null,
                    null,
                    false,
                    null)
        {
        }

        /// <summary>
        /// Adds SSL and the Azure identification and filters, then forwards with azureUsersOnly
        /// false and no parent group id.
        /// </summary>
        public ADFilter(
            Int32 id,
            string ldap,
            string filter,
            string computerName,
            Boolean insert,
            Boolean update,
            Boolean delete,
            DateTime lastSyncAt,
            Boolean useSsl,
            Boolean isAzureDomain,
            Guid? azureClientId,
            AzureIdentificationType? azureIdentificationType,
            string azureIdentification,
            string azureUserFilter,
            string azureGroupFilter)
            :
                this(
                    id,
                    ldap,
                    filter,
                    computerName,
                    insert,
                    update,
                    delete,
                    lastSyncAt,
                    useSsl,
                    isAzureDomain,
                    azureClientId,
                    azureIdentificationType,
                    azureIdentification,
                    azureUserFilter,
                    azureGroupFilter,
                    false,
                    null)
        {
        }

        /// <summary>
        /// Both full constructors must be kept in step: a field added here also has to be assigned
        /// in the domain-aware full constructor, or instances built through that chain will leave
        /// it at its default.
        /// </summary>
        public ADFilter(
            Int32 id,
            string ldap,
            string filter,
            string computerName,
            Boolean insert,
            Boolean update,
            Boolean delete,
            DateTime lastSyncAt,
            Boolean useSsl,
            Boolean isAzureDomain,
            Guid? azureClientId,
            AzureIdentificationType? azureIdentificationType,
            string azureIdentification,
            string azureUserFilter,
            string azureGroupFilter,
            Boolean azureUsersOnly,
            Guid? azureParentGroupId)
        {
            this.id = id;
            this.ldap = ldap;
            this.filter = filter;
            this.computerName = computerName;
            this.insert = insert;
            this.update = update;
            this.delete = delete;
            this.lastSyncAt = lastSyncAt;
            // DefaultDomainId is static, so it is initialized before any instance constructor runs
            // even though it is declared at the end of the class.
            this.domainId = DefaultDomainId;
            this.domainName = null;
            this.username = null;
            this.password = null;
            this.useSsl = useSsl;
            this.isAzureDomain = isAzureDomain;
            this.azureClientId = azureClientId;
            this.azureIdentificationType = azureIdentificationType;
            this.azureIdentification = azureIdentification;
            this.azureUserFilter = azureUserFilter;
            this.azureGroupFilter = azureGroupFilter;
            this.azureUsersOnly = azureUsersOnly;
            this.azureParentGroupId = azureParentGroupId;
        }

        /// <summary>
        /// Domain-aware form with credentials but no SSL or Azure settings: forwards twenty
        /// arguments with useSsl, synchronizeGroupManages and isAzureDomain all false and every
        /// Azure value null, reaching the full constructor through the twenty-parameter overload.
        /// </summary>
        public ADFilter(
            Int32 id,
            string ldap,
            string filter,
            string computerName,
            Boolean insert,
            Boolean update,
            Boolean delete,
            DateTime lastSyncAt,
            Guid domainId,
            string domainName,
            string username,
            string password)
            :
                this(
                    id,
                    ldap,
                    filter,
                    computerName,
                    insert,
                    update,
                    delete,
                    lastSyncAt,
                    domainId,
                    domainName,
                    username,
                    password,
                    false,
                    false,
                    false,
                    (Guid?)null,
                    (AzureIdentificationType?)null,
                    null,
                    null,
                    null)
        {
        }

        /// <summary>
        /// Same parameters as the next overload minus synchronizeGroupManages; the false inserted
        /// after useSsl fills that slot, and because the neighbouring arguments are also booleans,
        /// an argument shifted by one place here would still compile and silently swap flags.
        /// </summary>
        public ADFilter(
            Int32 id,
            string ldap,
            string filter,
            string computerName,
            Boolean insert,
            Boolean update,
            Boolean delete,
            DateTime lastSyncAt,
            Guid domainId,
            string domainName,
            string username,
            string password,
            Boolean useSsl,
            Boolean isAzureDomain,
            Guid? azureClientId,
            AzureIdentificationType? azureIdentificationType,
            string azureIdentification,
            string azureUserFilter,
            string azureGroupFilter
            ) : this(
            id,
            ldap,
            filter,
            computerName,
            insert,
            update,
            delete,
            lastSyncAt,
            domainId,
            domainName,
            username,
            password,
            useSsl,
            false,
            isAzureDomain,
            azureClientId,
            azureIdentificationType,
            azureIdentification,
            azureUserFilter,
            azureGroupFilter)
        {
        }

        /// <summary>
        /// Forwards with azureUsersOnly false and no parent group id to the full domain-aware
        /// constructor.
        /// </summary>
        public ADFilter(
            Int32 id,
            string ldap,
            string filter,
            string computerName,
            Boolean insert,
            Boolean update,
            Boolean delete,
            DateTime lastSyncAt,
            Guid domainId,
            string domainName,
            string username,
            string password,
            Boolean useSsl,
            Boolean synchronizeGroupManages,
            Boolean isAzureDomain,
            Guid? azureClientId,
            AzureIdentificationType? azureIdentificationType,
            string azureIdentification,
            string azureUserFilter,
            string azureGroupFilter
            )
            : this(id,
                ldap,
                filter,
                computerName,
                insert,
                update,
                delete,
                lastSyncAt,
                domainId,
                domainName,
                username,
                password,
                useSsl,
                synchronizeGroupManages,
                isAzureDomain,
                azureClientId,
                azureIdentificationType,
                azureIdentification,
                azureUserFilter,
                azureGroupFilter,
                false,
                null)
        {
        }

        /// <summary>
        /// Full domain-aware constructor: stores every argument unchanged, including a
        /// caller-supplied domainId, which may differ from DefaultDomainId or be Guid.Empty.
        /// </summary>
        public ADFilter(
            Int32 id,
            string ldap,
            string filter,
            string computerName,
            Boolean insert,
            Boolean update,
            Boolean delete,
            DateTime lastSyncAt,
            Guid domainId,
            string domainName,
            string username,
            string password,
            Boolean useSsl,
            Boolean synchronizeGroupManages,
            Boolean isAzureDomain,
            Guid? azureClientId,
            AzureIdentificationType? azureIdentificationType,
            string azureIdentification,
            string azureUserFilter,
            string azureGroupFilter,
            Boolean azureUsersOnly,
            Guid? azureParentGroupId)
        {
            this.id = id;
            this.ldap = ldap;
            this.filter = filter;
            this.computerName = computerName;
            this.insert = insert;
            this.update = update;
            this.delete = delete;
            this.lastSyncAt = lastSyncAt;
            this.domainId = domainId;
            this.domainName = domainName;
            this.username = username;
            this.password = password;
            this.useSsl = useSsl;
            this.synchronizeGroupManages = synchronizeGroupManages;
            this.isAzureDomain = isAzureDomain;
            this.azureClientId = azureClientId;
            this.azureIdentificationType = azureIdentificationType;
            this.azureIdentification = azureIdentification;
            this.azureUserFilter = azureUserFilter;
            this.azureGroupFilter = azureGroupFilter;
            this.azureUsersOnly = azureUsersOnly;
            this.azureParentGroupId = azureParentGroupId;
        }

        public Int32 Id
        {
            get { return this.id; }
        }

        public string LDAP
        {
            get { return this.ldap; }
        }

        public string Filter
        {
            get { return this.filter; }
        }

        /// <summary>
        /// Marked obsolete, yet every constructor still takes and stores a computer name, so
        /// existing callers keep getting the value they passed.
        /// </summary>
        [Obsolete]
        public string ComputerName
        {
            get { return this.computerName; }
        }

        public Boolean Insert
        {
            get { return this.insert; }
        }

        public Boolean Update
        {
            get { return this.update; }
        }

        public Boolean Delete
        {
            get { return this.delete; }
        }

        public DateTime LastSyncAt
        {
            get { return this.lastSyncAt; }
        }

        /// <summary>
        /// Returns DefaultDomainId for instances built by the domain-less constructors, so this
        /// value alone cannot show whether a caller passed that same id explicitly.
        /// </summary>
        public Guid DomainId
        {
            get { return this.domainId; }
        }

        public string DomainName
        {
            get { return this.domainName; }
        }

        public string Username
        {
            get { return this.username; }
        }

        /// <summary>
        /// Returns the password as given to the constructor; null when a domain-less constructor
        /// was used.
        /// </summary>
        public String Password
        {
            get { return this.password; }
        }

        public Boolean UseSsl
        {
            get { return this.useSsl; }
        }

        public Boolean SynchronizeGroupManages
        {
            get { return this.synchronizeGroupManages; }
        }

        public Boolean IsAzureDomain
        {
            get { return this.isAzureDomain; }
        }

        public Guid? AzureClientId
        {
            get { return this.azureClientId; }
        }

        public AzureIdentificationType? AzureIdentificationType
        {
            get { return this.azureIdentificationType; }
        }

        public string AzureIdentification
        {
            get { return this.azureIdentification; }
        }

        public string AzureUserFilter
        {
            get { return this.azureUserFilter; }
        }

        public string AzureGroupFilter
        {
            get { return this.azureGroupFilter; }
        }

        public Boolean AzureUsersOnly
        {
            get { return this.azureUsersOnly; }
        }

        public Guid? AzureParentGroupId
        {
            get { return this.azureParentGroupId; }
        }

        /// <summary>
        /// Fixed identifier substituted as the domain id by the constructors without a domainId
        /// parameter; being static readonly, it is shared by all instances and set once for the
        /// type.
        /// </summary>
        public static readonly Guid DefaultDomainId = new Guid("52b4014b-6493-4d85-ba7a-761a91b4355a");
    }
}
