/*
 * Copies users, groups and organizational containers from on-premises Active Directory (over LDAP)
 * and from Azure Active Directory (through the Graph client) into the database, in one of two
 * modes chosen by configuration on every call. In bulk mode, every object found under every filter
 * becomes a row in a helper DataTable. The tables are bulk-copied, optionally checked for
 * conflicts, and merged inside one transaction. In real-time mode, each LDAP search result goes
 * straight to the provider's Handle or Delete methods, and deletions are found either through a
 * provider delete query or through a tombstone search. Both modes raise the before event and write
 * Running first. On success they raise the after event, and they end by recording Stopped or
 * Failed and broadcasting a RefreshAll notification. The bulk fetch methods share one GUID
 * dictionary and one set of counters, passed by ref across filters.
 */
namespace SelleZo.Sequence.WindowsServices.ADSS.BuiltinThreads
{
    using Configuration;
    using Diagnostics;
    using Microsoft.Azure.ActiveDirectory.GraphClient;
    using Microsoft.Azure.ActiveDirectory.GraphClient.Extensions;
    using Microsoft.IdentityModel.Clients.ActiveDirectory;
    using Obs;
    using Providers;
    using Runtime;
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Data;
    using System.Data.Services.Client;
    using System.DirectoryServices;
    using System.Linq;
    using System.Reflection;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;
    using System.Transactions;
    using Utility;

    /// <summary>
    /// Active Directory Synchronizator.
    /// </summary>
    [CLSCompliant(false)]
    public class ADSyncronizator : IADSynchronizator, IADSynchronizatorEx
    {
        /// <summary>
        /// LDAP attribute name used in two ways. It is the name of the extra property merged into
        /// the group and organization property lists when a filter synchronizes group managers. It
        /// is also the column set to "0" when the filter does not.
        /// </summary>
        private const string ManagedBy = "managedBy";

        #region IADSynchronizator Members

        /// <summary>
        /// Raised at the start of every cycle in both modes, inside the try block. A handler that
        /// throws therefore fails the cycle.
        /// </summary>
        public event EventHandler BeforeSynchronizationCycleStarted;

        /// <summary>
        /// Raised only when a cycle gets through its try block without an exception. A failed cycle
        /// never raises it.
        /// </summary>
        public event EventHandler AfterSynchronizationCycleCompleted;

        /// <summary>
        /// Synchronizes this instance.
        /// </summary>
        /// <param name="engine">Workflow engine instance.</param>
        /// <param name="configDomain">The config domain.</param>
        /// <param name="computerName">Name of the computer.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <param name="serverPageTimeLimit">Server page time limit.</param>
        /// <param name="uniqueKey">Unique key.</param>
        /// <param name="apostrophe">Apostrophe.</param>
        public void Synchronize(
            IWorkflowEngine engine,
            string configDomain,
            string computerName,
            int pageSize,
            double serverPageTimeLimit,
            UniqueKeyProperty uniqueKey,
            string apostrophe)
        {
            // The setting is read on every call, so changing the mode takes effect from the next
            // cycle.
            if (BuiltinThreadsConfigurationSection.Config.ADSyncronization.UseBulkSynchronization)
            {
                // Only the bulk path reads Azure filters and accepts every UniqueKeyProperty
                // value, including Both.
                this.BulkSynchronize(
                    engine,
                    configDomain,
                    pageSize,
                    serverPageTimeLimit,
                    uniqueKey,
                    apostrophe);
            }
            else
            {
                // The real-time path cannot work with Both. It is rejected here, before any event
                // is raised or any service state is written.
                if (uniqueKey == UniqueKeyProperty.Both)
                {
                    throw new ArgumentException("The \"Both\" value of \"adUniqueKey\" is supported only in the bulk synchronization." +
                        "\r\nChange the value of \"adUniqueKey\" to \"objectGuid\" or to \"domainUserName\"," +
                        " or change the value of \"useBulkSynchronization\" to \"true\" in \"SelleZo.Sequence.WindowsServices.ADSS.exe.config\".");
                }

                // The private six-argument overload in the Real-Time region does the work for this
                // branch.
                this.Synchronize(engine, configDomain, pageSize, serverPageTimeLimit, uniqueKey, apostrophe);
            }
        }

        /// <summary>
        /// Bulk cycle. It collects every object from every filter into three in-memory tables,
        /// copies them to the database, and merges them in one transaction. The service state is
        /// written Running at the start and Stopped or Failed in the finally block.
        /// </summary>
        private void BulkSynchronize(
            IWorkflowEngine engine,
            string configDomain,
            int pageSize,
            double serverPageTimeLimit,
            UniqueKeyProperty uniqueKey,
            string apostrophe)
        {
            ADFilterCollection filters = new ADFilterCollection();
            // Holds the user, organization and group property definitions loaded from the
            // database. The fetch methods and the bulk copy split them by ClassType.
            List<ADProperty> adProperties = new List<ADProperty>(); // all properties (user + group + OU)
            // Acts as a set of object GUIDs shared by every filter in the cycle; the values are
            // always null. The first filter to reach an object imports it, and later filters skip
            // it.
            Dictionary<Guid, object> importedObjectGuids = new Dictionary<Guid, object>();
            // The three counters are passed by ref into the fetch methods. They feed only the
            // progress traces.
            int numOfUsersImported = 0; // counter for imported users
            int numOfOUsImported = 0; // counter for imported organizations
            int numOfGroupsImported = 0; // counter for imported groups

            // Get data provider to work with database
            IADSynchronizationServiceStateDataProvider serviceStateProvider = null;
            // Starts as Stopped. The catch block switches it to Failed, and the finally block
            // writes whichever value it ends with.
            ServiceState lastState = ServiceState.Stopped;
            var adSyncConfiguration = BuiltinThreadsConfigurationSection.Config.ADSyncronization;

            try
            {
                // If a handler throws here, the state provider has not been fetched yet, so the
                // finally block writes no state.
                this.OnBeforeSynchronizationCycleStarted();
                DiagnosticUtility.Runtime.TraceInformationData("SelleZo Sequence Active Directory Synchronization Service.\nSynchronization Started.");
                // Fetched before any other step so the finally block can record the outcome even
                // when a later step fails. If this call itself throws, the variable stays null and
                // nothing is written.
                serviceStateProvider = engine.GetDataProviderWithCheck<IADSynchronizationServiceStateDataProvider>();
                // Marks the service as running, with a UTC timestamp, for the length of the cycle.
                serviceStateProvider.UpdateState(ServiceState.Running, DateTimeOffset.UtcNow);

                // Create data provider instance.
                IADSynchronizationDataProvider provider = engine.GetDataProviderWithCheck<IADSynchronizationDataProvider>();

                // Fetch ADFilters and ADProperties from the database.
                provider.GetADFiltersAndProperties(filters, adProperties);
                // The database command timeout, in seconds, is reused as the TransactionScope
                // timeout. This keeps the merge transaction from expiring before the commands it
                // wraps are allowed to time out.
                TimeSpan commandTimeOut = TimeSpan.FromSeconds(SelleZo.Sequence.Utility.ConfigUtil.GetDatabase().CommandTimeout);

                // The same provider instance must also implement the bulk interface. If it does
                // not, the cast throws InvalidCastException, and the catch block fails the cycle.
                IADBulkSynchronizationDataProvider bulkProvider = (IADBulkSynchronizationDataProvider)provider;
                // Empties the helper tables before filling them, so rows left from a previous
                // cycle are not merged again.
                bulkProvider.ClearHelperTables();

                // Create User, Group and OU tables, which will became the input table for merging.
                DataSet ds = bulkProvider.GenerateHelperDataTables();

                DataTable users = ds.Tables["tblADUsers"];
                DataTable organizations = ds.Tables["tblADOrganization"];
                DataTable groups = ds.Tables["tblADGroups"];

                // Captured once before any filter runs. Every filter's LastSyncAt and the conflict
                // check therefore get the same start time, however long the fetching takes.
                DateTimeOffset syncStartedAt = DateTimeOffset.UtcNow;

                // Iterate filters and create User/OU/Group tables.
                foreach (ADFilter filter in filters)
                {
                    // For Azure filters, filter.LDAP holds the tenant id instead of an LDAP path.
                    if (filter.IsAzureDomain == false)
                    {
                        // Counters and the GUID set keep accumulating across filters, so the
                        // totals in the traces cover the whole cycle.
                        this.FetchObjectsFromOnPremiseActiveDirectoryBulk(
                            engine,
                            provider,
                            filter,
                            adProperties,
                            users,
                            organizations,
                            groups,
                            configDomain,
                            pageSize,
                            serverPageTimeLimit,
                            uniqueKey,
                            apostrophe,
                            importedObjectGuids,
                            ref numOfUsersImported,
                            ref numOfOUsImported,
                            ref numOfGroupsImported,
                            syncStartedAt);
                    }
                    else
                    {
                        this.FetchObjectsFromAzureActiveDirectoryBulk(
                            engine,
                            provider,
                            filter,
                            adProperties,
                            users,
                            organizations,
                            groups,
                            configDomain,
                            pageSize,
                            serverPageTimeLimit,
                            uniqueKey,
                            apostrophe,
                            importedObjectGuids,
                            ref numOfUsersImported,
                            ref numOfOUsImported,
                            ref numOfGroupsImported,
                            syncStartedAt);
                    }
                }

                // Copying and merging happen only with at least one filter and more than three
                // property definitions. Otherwise a warning is traced and the cycle still ends as
                // successful.
                if (filters.Count > 0 && adProperties.Count > 3)
                {
                    // Copy the data to the database.
                    bulkProvider.BulkCopyTable(users.TableName, users,
                        adProperties.Where(p => p.ClassType == ADClassType.User));
                    DiagnosticUtility.Runtime.TraceInformationData("SelleZo Sequence Active Directory " +
                        "Synchronization Service. Users are copied to the database for merging.");
                    // The organizations table is copied with the organization-class properties.
                    bulkProvider.BulkCopyTable(organizations.TableName, organizations,
                        adProperties.Where(p => p.ClassType == ADClassType.Organization));
                    DiagnosticUtility.Runtime.TraceInformationData("SelleZo Sequence Active Directory " +
                        "Synchronization Service. Domains and OUs are copied to the database for merging.");
                    // The groups table is copied with the organization-class property list, the
                    // same list the fetch methods used to fill group rows.
                    bulkProvider.BulkCopyTable(groups.TableName, groups,
                        adProperties.Where(p => p.ClassType == ADClassType.Organization));
                    DiagnosticUtility.Runtime.TraceInformationData("SelleZo Sequence Active Directory " +
                        "Synchronization Service. Groups are copied to the database for merging.");

                    // Conflict detection runs after the copy and before the transaction, against
                    // the freshly copied helper data. It uses the unique key and the cycle start
                    // time.
                    if (adSyncConfiguration.IgnoreConflictingDataFromAD)
                    {
                        // A positive return value only triggers the warning below. The count
                        // itself is not logged.
                        if (bulkProvider.FindConflictsBeforeMerging(uniqueKey, syncStartedAt) > 0)
                        {
                            DiagnosticUtility.Runtime.TraceData(
                                System.Diagnostics.TraceEventType.Warning,
                                "Conflicting objects were found and removed from the synchronization. Please check conflict tables to find more information.");
                        }
                    }

                    // Merge the data to core tables. Create new entries, update entries or mark entries as deleted.
                    using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Required, commandTimeOut))
                    {
                            // Employees are merged before organizations, both within the ambient
                            // transaction opened above. If either call throws, the scope is
                            // disposed without Complete and both merges roll back.
                            bulkProvider.MergeEmployees(uniqueKey);
                            bulkProvider.MergeOrganizations();
                        // Must be the last statement in the scope. Without it, Dispose rolls the
                        // merge back.
                        scope.Complete();
                    }

                    if (adSyncConfiguration.IgnoreConflictingDataFromAD)
                    {
                        // Trims stored conflict rows to the configured number of cycles, and only
                        // after a merge has committed.
                        bulkProvider.ClearOldConflictingRows(adSyncConfiguration.StoreConflictsForThisNumberOfCycles);
                    }
                }
                else
                {
                    DiagnosticUtility.Runtime.TraceData(
                        System.Diagnostics.TraceEventType.Warning,
                        "SelleZo Sequence Active Directory Synchronization Service.\nNo Active Directory filters or user properties were defined.\nPlease define at least one filter and define user properties.");
                }

                // Reached only on the success path, after the merge or after the warning about
                // missing filters or properties.
                this.OnAfterSynchronizationCycleCompleted();
                DiagnosticUtility.Runtime.TraceInformationData("SelleZo Sequence Active Directory Synchronization Service.\nSynchronization Ended.");
                lastState = ServiceState.Stopped;
            }
            catch (Exception ex)
            {
                string errorMessage = null;
                // The bulk provider is requested again because the local variable is scoped to the
                // try block. This lets a SQL timeout get a more specific message.
                IADBulkSynchronizationDataProvider bulkDataProvider = engine.GetDataProviderWithCheck<IADBulkSynchronizationDataProvider>();
                if (bulkDataProvider != null && bulkDataProvider.CheckedIfSqlTimeoutException(ex))
                {
                    // The timeout message tells the operator to raise the database commandTimeout
                    // and, for limits above ten minutes, the machine-wide transaction timeout. The
                    // original exception message is appended.
                    errorMessage = "SelleZo Sequence Active Directory Synchronization Service.\r\nTimeout expired." +
                        "\r\nThe timeout period elapsed prior to completion of the operation or the server is not responding." +
                        "\r\nPlease increase the value of the commandTimeout attribute in the database element in SelleZo.Sequence.WindowsServices.ADSS.exe.config." +
                        "\r\nIf the value of the timeout limit is greater the 10 minutes, you also need to configure the transaction timeout in machine.config." +
                        "\r\nThis link will help you to do this: https://blogs.example/how-to-change-system-transactions-timeout/.\r\n"
                        + ex.Message;
                }
                else
                {
                    errorMessage = "SelleZo Sequence Active Directory Synchronization Service.\n" + ex.Message + "\n" + ex.StackTrace;
                }

                DiagnosticUtility.Runtime.TraceErrorData(errorMessage);
                // Picked up by the finally block, so a failed cycle is recorded even when the
                // exception is swallowed.
                lastState = ServiceState.Failed;

                // Only when configured to stop is the exception rethrown. The finally block still
                // writes Failed, and NotifyChanged at the end of the method is skipped. Otherwise
                // the failure is swallowed and the cycle returns normally.
                if (adSyncConfiguration.StopServiceAfterFailure)
                {
                    throw ex;
                }
            }
            finally
            {
                // Update status to DB.
                if (serviceStateProvider != null)
                {
                    // Runs on success and on failure, replacing the Running state written at the
                    // start.
                    serviceStateProvider.UpdateState(lastState, DateTimeOffset.UtcNow);
                }
            }

            // Sent after every cycle that does not rethrow, including failed ones, so listeners
            // reload their data.
            this.NotifyChanged(ObsChangeAction.RefreshAll, 0);
        }

        /// <summary>
        /// Bulk LDAP fetch for one filter. It binds to the filter's path, runs a full paged search
        /// with no change-date restriction, and adds one row per newly seen object GUID to the
        /// users, organizations or groups table. FillDataRow fills each row. Any per-object error
        /// aborts the filter and is rethrown, so the whole bulk cycle fails. LastSyncAt is written
        /// only after the full result set is processed.
        /// </summary>
        private void FetchObjectsFromOnPremiseActiveDirectoryBulk(
            IWorkflowEngine engine,
            IADSynchronizationDataProvider provider,
            ADFilter filter,
            List<ADProperty> properties,
            DataTable users,
            DataTable organizations,
            DataTable groups,
            string configDomain,
            int pageSize,
            double serverPageTimeLimit,
            UniqueKeyProperty uniqueKey,
            string apostrophe,
            Dictionary<Guid, object> importedObjectGuids,
            ref int numOfUsersImported,
            ref int numOfOUsImported,
            ref int numOfGroupsImported,
            DateTimeOffset lastSyncAt)
        {
            DirectoryEntry entry = null;
            DirectorySearcher searcher = null;
            string domainName = null;
            // Extra property for the managedBy attribute, built once per filter. It is added to
            // the organization and group property lists only when the filter synchronizes group
            // managers.
            var groupManagerProperty = new ADProperty(ManagedBy, ADClassType.Organization, false, "DN", "nvarchar(500)");

            try
            {
                // Create the Active Directory Entry
                if (string.IsNullOrEmpty(filter.Username) && string.IsNullOrEmpty(filter.Password))
                {
                    // With no stored user name and no password, the entry binds with the process's
                    // own credentials.
                    entry = new DirectoryEntry(string.Format("LDAP://{0}", filter.LDAP));
                }
                else
                {
                    // The stored password is decrypted just before binding and passed straight to
                    // the DirectoryEntry.
                    entry = new DirectoryEntry(string.Format("LDAP://{0}", filter.LDAP),
                        filter.Username, Security.Cryptography.Decrypt(filter.Password));
                }

                if (filter.UseSsl)
                {
                    // Assigning Encryption replaces the entry's authentication flags rather than
                    // adding to them.
                    entry.AuthenticationType = AuthenticationTypes.Encryption;
                }

                DiagnosticUtility.Runtime.TraceInformationData(string.Format("Active Directory entry object has been created.\nThe LDAP path is \"{0}\".", entry.Path));

                // Create the Active Directory Searcher
                searcher = new DirectorySearcher(entry);
                // The filter text is used as stored, with no whenChanged clause, so every bulk
                // cycle sees a full snapshot.
                searcher.Filter = filter.Filter;
                // A non-zero page size turns on paged searching, so result sets larger than the
                // server's size limit are still returned in full.
                searcher.PageSize = pageSize;
                // Results are not cached on the client, which keeps memory flat while the result
                // set is enumerated once.
                searcher.CacheResults = false;
                searcher.ServerPageTimeLimit = TimeSpan.FromSeconds(serverPageTimeLimit);

                // Log creation results
                DiagnosticUtility.Runtime.TraceInformationData(
                    string.Format(
                        "Active Directory searcher object has been created.\nThe filer is \"{0}\", the page size is {1},the server page time limit is {2}",
                        searcher.Filter,
                        searcher.PageSize,
                        searcher.ServerPageTimeLimit.TotalSeconds));

                // Domain name precedence: the filter's domain, then the configured domain, then a
                // walk up the directory tree when the result is an empty string.
                if (!string.IsNullOrEmpty(filter.DomainName))
                {
                    domainName = filter.DomainName;
                }
                else
                {
                    domainName = configDomain;
                }

                // When DomainName is not configured, get the domain's name by accessing through the Distinguised Name.
                if (domainName == string.Empty)
                {
                    // Only an exact empty string triggers the walk. A null configured domain stays
                    // null and goes into fldGroup as is.
                    domainName = this.GetDomainName(entry);
                }

                DiagnosticUtility.Runtime.TraceInformationData("Domain name was retrieved.");

                DataRow row = null;
                IADBulkSynchronizationDataProvider bulkProvider = (IADBulkSynchronizationDataProvider)provider;

                DiagnosticUtility.Runtime.TraceInformationData("SelleZo Sequence Active Directory Synchronization Service.\ndrFilter.fldDelete = " + filter.Delete.ToString() + ".");

                foreach (SearchResult result in searcher.FindAll())
                {
                    try
                    {
                        // Binding to the entry is needed to read SchemaClassName and the attribute
                        // values used below.
                        DirectoryEntry deResult = result.GetDirectoryEntry();
                        var adType = ADClassType.Organization;

                        // The GUID is recorded before the class switch. Objects skipped below,
                        // such as users without names or classes outside the switch, also count as
                        // seen, and no later filter imports them.
                        if (!importedObjectGuids.ContainsKey(deResult.Guid))
                        {
                            importedObjectGuids.Add(deResult.Guid, null);
                            switch (deResult.SchemaClassName)
                            {
                                case "user":
                                    // Only users with a non-blank surname and a non-blank given
                                    // name get a row. Whitespace-only values are treated as blank
                                    // because of Trim.
                                    if (deResult.Properties["sn"].Value != null && deResult.Properties["sn"].Value.ToString().Trim() != string.Empty &&
                                        deResult.Properties["givenName"].Value != null && deResult.Properties["givenName"].Value.ToString().Trim() != string.Empty)
                                    {
                                        row = users.NewRow();
                                        // fldGroup carries the domain name resolved above, and
                                        // fldAdFilterId ties the row to the filter that produced
                                        // it.
                                        row["fldGroup"] = domainName;
                                        row["fldAdFilterId"] = filter.Id;
                                        adType = ADClassType.User;
                                        // The row is added to the table before FillDataRow fills
                                        // it. If filling throws, the partly filled row stays in
                                        // the table, but the exception also ends the filter and
                                        // the cycle.
                                        users.Rows.Add(row);
                                        // The lambda captures adType, which was set to User on the
                                        // previous line. FillDataRow enumerates the sequence right
                                        // away, so it sees that value.
                                        bulkProvider.FillDataRow(row, properties.Where(p => p.ClassType == adType), deResult);
                                        numOfUsersImported++;
                                    }

                                    break;
                                // Domains, containers and organizational units all go to the
                                // organizations table.
                                case "domainDNS":
                                case "container":
                                case "organizationalUnit":
                                    row = organizations.NewRow();
                                    row["fldAdFilterId"] = filter.Id;
                                    adType = ADClassType.Organization;
                                    IEnumerable<ADProperty> organizationProperties = properties.Where(p => p.ClassType == adType);

                                    if (filter.SynchronizeGroupManages)
                                    {
                                        // Union appends the managedBy property only for filters
                                        // that synchronize group managers.
                                        organizationProperties = organizationProperties.Union(new[] { groupManagerProperty });
                                    }
                                    else
                                    {
                                        // Without manager synchronization, the managedBy column
                                        // gets the literal "0" instead of an LDAP value.
                                        row[ManagedBy] = "0";
                                    }

                                    organizations.Rows.Add(row);
                                    bulkProvider.FillDataRow(row, organizationProperties, deResult);
                                    numOfOUsImported++;
                                    break;
                                // Groups use the organization-class property list, plus managedBy
                                // when the filter asks for it.
                                case "group":
                                    row = groups.NewRow();
                                    row["fldAdFilterId"] = filter.Id;
                                    adType = ADClassType.Organization;
                                    IEnumerable<ADProperty> groupProperties = properties.Where(p => p.ClassType == adType);

                                    if (filter.SynchronizeGroupManages)
                                    {
                                        groupProperties = groupProperties.Union(new[] { groupManagerProperty });
                                    }
                                    else
                                    {
                                        row["managedBy"] = "0";
                                    }

                                    groups.Rows.Add(row);
                                    bulkProvider.FillDataRow(row, groupProperties, deResult);
                                    numOfGroupsImported++;
                                    break;

                                // Other classes get no row, but their GUIDs were already recorded
                                // above.
                                default:
                                    break;
                            }

                            // Traced for every newly seen GUID, whether or not a row was added.
                            DiagnosticUtility.Runtime.TraceInformationData("SelleZo Sequence Active Directory Synchronization Service." +
                                         "\r\nNumber of user imported till now: " + numOfUsersImported +
                                         ".\r\nNumber of groups imported till now: " + numOfGroupsImported +
                                         ".\r\nNumber of domains, containers and OUs imported till now: " + numOfOUsImported + ".");
                        }

                    }
                    catch (Exception exchange)
                    {
                        string errorMessage = "SelleZo Sequence Active Directory Synchronization Service.\n" + exchange.Message + "\n" + exchange.StackTrace;
                        DiagnosticUtility.Runtime.TraceErrorData(errorMessage);
                        // Per-object failures are logged and rethrown. This ends the result loop,
                        // and the outer catch logs the failure again.
                        throw exchange;
                    }
                }

                //update filter.LastSyncAt column
                provider.UpdateLastSyncAt(filter.Id, lastSyncAt.UtcDateTime);
            }
            catch (Exception ex)
            {
                string errorMessage = "SelleZo Sequence Active Directory Synchronization Service.\n" + ex.Message + "\n" + ex.StackTrace;
                DiagnosticUtility.Runtime.TraceErrorData(errorMessage);
                // Rethrown to BulkSynchronize, which fails the whole cycle. This filter's
                // LastSyncAt is not updated.
                throw ex;
            }
            finally
            {
                if (searcher != null)
                {
                    // Runs on every exit from the method, whether it succeeded or threw.
                    searcher.Dispose();
                }

                if (entry != null)
                {
                    // Closing the root entry releases the LDAP connection opened when it was
                    // bound.
                    entry.Close();
                }
            }
        }

        /// <summary>
        /// Bulk Azure fetch for one filter. filter.LDAP holds the tenant id. The tenant becomes one
        /// organization row, added once per cycle. Then either the group tree under
        /// AzureParentGroupId is walked, or all groups and all users in the tenant are read,
        /// narrowed by the filter's OData expressions when set. Graph calls block on .Result, so
        /// failures arrive as AggregateException and are logged and rethrown.
        /// </summary>
        private void FetchObjectsFromAzureActiveDirectoryBulk(
            IWorkflowEngine engine,
            IADSynchronizationDataProvider provider,
            ADFilter filter,
            List<ADProperty> properties,
            DataTable users,
            DataTable organizations,
            DataTable groups,
            string configDomain,
            int pageSize,
            double serverPageTimeLimit,
            UniqueKeyProperty uniqueKey,
            string apostrophe,
            Dictionary<Guid, object> importedObjectGuids,
            ref int numOfUsersImported,
            ref int numOfOUsImported,
            ref int numOfGroupsImported,
            DateTimeOffset lastSyncAt)
        {
            string domain = null;

            try
            {
                // Unlike the LDAP path, there is no directory walk here. An empty filter domain
                // and an empty configured domain leave the domain empty.
                if (!string.IsNullOrEmpty(filter.DomainName))
                {
                    domain = filter.DomainName;
                }
                else
                {
                    domain = configDomain;
                }

                DiagnosticUtility.Runtime.TraceInformationData("Domain name was retrieved.");
                DataRow row = null;
                // filter.LDAP must be a GUID string. Anything else throws FormatException and
                // fails the cycle.
                Guid tenantId = new Guid(filter.LDAP);
                IAzureADBulkSynchronizationDataProvider azureProvider = (IAzureADBulkSynchronizationDataProvider)provider;

                DiagnosticUtility.Runtime.TraceInformationData(
                    string.Format(
                        "Active Directory client object has been created.\nThe domain is \"{0}\".",
                        domain));

                // AzureClientId and AzureIdentificationType must both be set on Azure filters. A
                // null value throws at .Value. The client is new for each filter, so query changes
                // made on it later do not carry over to other filters.
                var activeDirectoryClient = GetActiveDirectoryClientAsApplication(
                    filter.LDAP,
                    filter.AzureClientId.Value.ToString("D"),
                    filter.AzureIdentificationType.Value,
                    filter.AzureIdentification);

                // Several filters can point at the same tenant, but only the first adds the tenant
                // row.
                if (!importedObjectGuids.ContainsKey(tenantId))
                {
                    // Asks Graph for the tenant whose ObjectId matches the filter, ignoring case,
                    // and blocks for the first page. A missing tenant yields null and no row.
                    var tenantObject = activeDirectoryClient.TenantDetails.Where(
                        t => t.ObjectId.Equals(filter.LDAP, StringComparison.OrdinalIgnoreCase)).ExecuteAsync()
                        .Result.CurrentPage.FirstOrDefault();

                    if (tenantObject != null)
                    {
                        // The id is taken again from the returned object and becomes the key
                        // stored in the GUID set.
                        tenantId = new Guid(tenantObject.ObjectId);
                        importedObjectGuids.Add(tenantId, null);
                        row = organizations.NewRow();
                        row["fldAdFilterId"] = filter.Id;
                        var adType = ADClassType.Organization;
                        organizations.Rows.Add(row);
                        // The tenant row is filled with the organization-class properties. There
                        // is no managedBy handling for it.
                        azureProvider.FillDataRow(row, properties.Where(p => p.ClassType == adType), tenantId, tenantObject);
                        numOfOUsImported++;

                        DiagnosticUtility.Runtime.TraceInformationData("SelleZo Sequence Active Directory Synchronization Service." +
                            "\r\n                            Number of user imported till now: " + numOfUsersImported +
                            ".\r\n                            Number of groups imported till now: " + numOfGroupsImported +
                            ".\r\n                            Number of domains, containers and OUs imported till now: " + numOfOUsImported + ".");
                    }
                }

                // With a parent group set, only that group's members, read recursively, are
                // imported, together with the group itself unless the filter is users-only.
                if (filter.AzureParentGroupId.HasValue)
                {
                    this.FetchAzureActiveDirectoryObjects(
                        activeDirectoryClient,
                        tenantId,
                        domain,
                        filter,
                        properties,
                        groups,
                        users,
                        importedObjectGuids,
                        azureProvider,
                        ref numOfUsersImported,
                        ref numOfGroupsImported,
                        numOfOUsImported);
                }
                else
                {
                    // Flat mode: the property list is split once by class and handed to the two
                    // fetchers.
                    var groupProperties = properties.Where(p => p.ClassType == ADClassType.Organization);
                    var userProperties = properties.Where(p => p.ClassType == ADClassType.User);

                    // Groups are fetched before users. Only the counter a fetcher changes is
                    // passed by ref; the others go by value and feed only its traces.
                    this.FetchAzureActiveDirectoryGroups(
                        activeDirectoryClient,
                        tenantId,
                        filter,
                        groupProperties,
                        groups,
                        importedObjectGuids,
                        azureProvider,
                        numOfUsersImported,
                        ref numOfGroupsImported,
                        numOfOUsImported);

                    this.FetchAzureActiveDirectoryUsers(
                        activeDirectoryClient,
                        tenantId,
                        domain,
                        filter,
                        userProperties,
                        users,
                        importedObjectGuids,
                        azureProvider,
                        ref numOfUsersImported,
                        numOfGroupsImported,
                        numOfOUsImported);
                }

                //update filter.LastSyncAt column
                provider.UpdateLastSyncAt(filter.Id, lastSyncAt.UtcDateTime);
            }
            catch (AggregateException ex)
            {
                // The inner messages are joined with no separator. The plain throw below keeps the
                // original stack trace.
                StringBuilder builder = new StringBuilder();

                foreach (var innerEx in ex.InnerExceptions)
                {
                    builder.Append(innerEx.Message);
                }

                string errorMessage = "SelleZo Sequence Active Directory Synchronization Service.\n" + builder.ToString() + "\n" + ex.StackTrace;
                DiagnosticUtility.Runtime.TraceErrorData(errorMessage);
                throw;
            }
            catch (Exception ex)
            {
                string errorMessage = "SelleZo Sequence Active Directory Synchronization Service.\n" + ex.Message + "\n" + ex.StackTrace;
                DiagnosticUtility.Runtime.TraceErrorData(errorMessage);
                // Rethrown to BulkSynchronize, so an Azure failure fails the whole cycle.
                throw ex;
            }
        }

        /// <summary>
        /// Group-tree mode. It loads the configured root group and walks its members recursively,
        /// collecting the root's direct members into a pipe-separated string. Unless the filter is
        /// users-only, it then adds the root group's row with that string. It throws when no
        /// fetcher for the root group is obtained.
        /// </summary>
        private void FetchAzureActiveDirectoryObjects(
                ActiveDirectoryClient activeDirectoryClient,
                Guid tenantId,
                string domain,
                ADFilter filter,
                List<ADProperty> properties,
                DataTable groups,
                DataTable users,
                Dictionary<Guid, object> importedObjectGuids,
                IAzureADBulkSynchronizationDataProvider provider,
                ref int numOfUsersImported,
                ref int numOfGroupsImported,
                int numOfOUsImported)
        {
            // A Nullable<Guid> with a value formats like the Guid itself, in hyphenated "D" form,
            // which is what GetByObjectId receives.
            IGroupFetcher rootGroup = activeDirectoryClient.Groups.GetByObjectId(filter.AzureParentGroupId.ToString());

            if (rootGroup != null)
            {
                var groupProperties = properties.Where(p => p.ClassType == ADClassType.Organization);
                var userProperties = properties.Where(p => p.ClassType == ADClassType.User);
                // Filled by the recursive walk with the root's direct user and group members. It
                // becomes the root row's member column.
                var parentMembersBuilder = new StringBuilder();
                // Blocks until the root group object is loaded. A failed request surfaces as
                // AggregateException and reaches the caller's catch.
                IGroup rootGroupObject = rootGroup.ExecuteAsync().Result;

                // Enumerate group members recursively
                this.FetchAzureActiveDirectoryObjectsRecursive(
                    rootGroupObject,
                    tenantId,
                    domain,
                    filter,
                    properties,
                    groups,
                    users,
                    importedObjectGuids,
                    provider,
                    ref numOfUsersImported,
                    ref numOfGroupsImported,
                    numOfOUsImported,
                    parentMembersBuilder);

                // Include the parent group as well, if required.
                if (!filter.AzureUsersOnly)
                {
                    // The root row is added after the walk, so its member string is complete.
                    // Passing the prebuilt string avoids a second member query.
                    this.FetchAzureActiveDirectoryGroup(
                        rootGroupObject,
                        filter.Id,
                        tenantId,
                        groupProperties,
                        groups,
                        importedObjectGuids,
                        provider,
                        parentMembersBuilder.ToString(),
                        numOfUsersImported,
                        ref numOfGroupsImported,
                        numOfOUsImported);
                }

                return;
            }
            else
            {
                // Raised only when GetByObjectId returns null. The caller logs it and fails the
                // cycle.
                var ex = new Exception(string.Format("There is no existing group in the current Active Directory with ID {0}.", filter.AzureParentGroupId));
                throw ex;
            }
        }

        /// <summary>
        /// Walks one group's membership page by page. Nested groups, except the configured root,
        /// are walked first and then imported, or only marked as seen when the filter is
        /// users-only. Users are handed to FetchAzureActiveDirectoryUser. Every user or group
        /// member is appended to parentMembersBuilder as "objectId, tenantId" followed by "|". A
        /// group enters the GUID set only after its own members have been walked.
        /// </summary>
        private void FetchAzureActiveDirectoryObjectsRecursive(
            IGroup groupObject,
            Guid tenantId,
            string domain,
            ADFilter filter,
            List<ADProperty> properties,
            DataTable groups,
            DataTable users,
            Dictionary<Guid, object> importedObjectGuids,
            IAzureADBulkSynchronizationDataProvider provider,
            ref int numOfUsersImported,
            ref int numOfGroupsImported,
            int numOfOUsImported,
            StringBuilder parentMembersBuilder)
        {
            // The group's object id must parse as a GUID. It is the key checked against the shared
            // GUID set.
            Guid parentId = new Guid(groupObject.ObjectId);

            // An already imported group is not walked again and leaves parentMembersBuilder
            // untouched. Its parent still lists it, because the caller appends the member id on
            // its own.
            if (!importedObjectGuids.ContainsKey(parentId))
            {
                // Process the group membership.
                var result = ((IGroupFetcher)groupObject).Members.ExecuteAsync().Result;
                // Nested groups are imported with the organization-class properties, and users
                // with the user-class properties.
                var groupProperties = properties.Where(p => p.ClassType == ADClassType.Organization);
                var userProperties = properties.Where(p => p.ClassType == ADClassType.User);

                // The first page was fetched above. Each pass handles one page and then loads the
                // next while more pages exist.
                do
                {
                    foreach (var directoryObject in result.CurrentPage)
                    {
                        Guid groupId = new Guid(directoryObject.ObjectId);

                        // The root group is excluded by id. A membership loop back to the root
                        // therefore does not restart the walk from the top.
                        if (directoryObject.ObjectType == "Group" && groupId != filter.AzureParentGroupId)
                        {
                            // Each nested group gets its own builder, so its member string holds
                            // only its own direct members.
                            var subMembers = new StringBuilder();
                            this.FetchAzureActiveDirectoryObjectsRecursive(
                                (IGroup)directoryObject,
                                tenantId,
                                domain,
                                filter,
                                properties,
                                groups,
                                users,
                                importedObjectGuids,
                                provider,
                                ref numOfUsersImported,
                                ref numOfGroupsImported,
                                numOfOUsImported,
                                subMembers);

                            // Include the parent group as well, if required.
                            if (!filter.AzureUsersOnly)
                            {
                                // Uses the overload that takes a ready member string, so the
                                // group's membership is not requested a second time.
                                this.FetchAzureActiveDirectoryGroup(
                                    (IGroup)directoryObject,
                                    filter.Id,
                                    tenantId,
                                    groupProperties,
                                    groups,
                                    importedObjectGuids,
                                    provider,
                                    subMembers.ToString(),
                                    numOfUsersImported,
                                    ref numOfGroupsImported,
                                    numOfOUsImported);
                            }
                            else
                            {
                                // In users-only mode the group gets no row, but it is marked as
                                // seen through the indexer, which does not throw on an existing
                                // key. Later encounters then skip the walk.
                                importedObjectGuids[groupId] = null;
                            }
                        }

                        if (directoryObject.ObjectType == "User")
                        {
                            // Duplicate users and users missing a given name or surname are
                            // filtered out inside FetchAzureActiveDirectoryUser.
                            this.FetchAzureActiveDirectoryUser(
                                (IUser)directoryObject,
                                filter.Id,
                                tenantId,
                                domain,
                                userProperties,
                                users,
                                importedObjectGuids,
                                provider,
                                ref numOfUsersImported,
                                numOfGroupsImported,
                                numOfOUsImported);
                        }

                        // Other object types, such as devices or contacts, are not listed. Users
                        // and groups are listed even when they were skipped or already imported.
                        if (directoryObject.ObjectType == "Group" || directoryObject.ObjectType == "User")
                        {
                            // Example: members u1 and g1 in tenant t produce "u1, t|g1, t|", and
                            // the trailing pipe is removed after the last page.
                            parentMembersBuilder.AppendFormat("{0}|", string.Format("{0}, {1}", directoryObject.ObjectId, tenantId));
                        }
                    }

                    // Get more result if available.
                    result = result.MorePagesAvailable ? result.GetNextPageAsync().Result : null;
                } while (result != null);

                // Eliminates the last redundant "|"
                if (parentMembersBuilder.Length > 0)
                {
                    // Drops only the final "|" appended after the last member. An empty builder is
                    // left as is.
                    parentMembersBuilder.Remove(parentMembersBuilder.Length - 1, 1);
                }
            }
        }

        /// <summary>
        /// Flat group import. It optionally narrows the Groups query with the filter's OData
        /// expression, then pages through every returned group. It adds a row for each group not
        /// yet seen, whose member string is fetched separately.
        /// </summary>
        private void FetchAzureActiveDirectoryGroups(
            ActiveDirectoryClient activeDirectoryClient,
            Guid tenantId,
            ADFilter filter,
            IEnumerable<ADProperty> properties,
            DataTable groups,
            Dictionary<Guid, object> importedObjectGuids,
            IAzureADBulkSynchronizationDataProvider provider,
            int numOfUsersImported,
            ref int numOfGroupsImported,
            int numOfOUsImported)
        {
            if (!string.IsNullOrEmpty(filter.AzureGroupFilter))
            {
                // Takes the underlying data service query behind the client's Groups collection so
                // its request URI can be replaced.
                DataServiceQuery query = ((IReadOnlyQueryableSetBase)activeDirectoryClient.Groups).Query;
                // RequestUri is set through reflection on the query's runtime type. If no matching
                // public property is found, propertyInfo is null, and SetValue throws a
                // NullReferenceException.
                PropertyInfo propertyInfo = query.GetType().GetProperty(
                    "RequestUri",
                    BindingFlags.Public | BindingFlags.SetProperty | BindingFlags.Instance);

                UriBuilder newUri = new UriBuilder(((IReadOnlyQueryableSetBase)activeDirectoryClient.Groups).Query.RequestUri);
                // Replaces any existing query string with a single $filter parameter whose value
                // is the URL-encoded filter text.
                newUri.Query = "$filter=" + System.Web.HttpUtility.UrlEncode(filter.AzureGroupFilter);

                // Changes the query of this filter's client, so the ExecuteAsync below sends the
                // filtered request.
                propertyInfo.SetValue(query, newUri.Uri);
            }

            // Blocks for the first page. Failures surface as AggregateException and reach the
            // caller's catch.
            var result = activeDirectoryClient.Groups.ExecuteAsync().Result;

            // Filter properties used for group objects
            var groupProperties = properties.Where(p => p.ClassType == ADClassType.Organization);

            // Each pass handles one page, then loads the next while MorePagesAvailable is true.
            do
            {
                foreach (var directoryObject in result.CurrentPage)
                {
                    // The ten-argument overload checks the GUID set first, so members are
                    // requested only for groups that will actually get a row.
                    this.FetchAzureActiveDirectoryGroup(
                        directoryObject,
                        filter.Id,
                        tenantId,
                        groupProperties,
                        groups,
                        importedObjectGuids,
                        provider,
                        numOfUsersImported,
                        ref numOfGroupsImported,
                        numOfOUsImported);
                }

                // Blocks for the next page. A null result ends the loop.
                result = result.MorePagesAvailable ? result.GetNextPageAsync().Result : null;
            } while (result != null);
        }

        /// <summary>
        /// Skips groups already imported before paying for a member query. Otherwise it fetches the
        /// member string and delegates to the overload that writes the row.
        /// </summary>
        private void FetchAzureActiveDirectoryGroup(
            IGroup groupObject,
            int filterId,
            Guid tenantId,
            IEnumerable<ADProperty> properties,
            DataTable groups,
            Dictionary<Guid, object> importedObjectGuids,
            IAzureADBulkSynchronizationDataProvider provider,
            int numOfUsersImported,
            ref int numOfGroupsImported,
            int numOfOUsImported)
        {
            Guid groupId = new Guid(groupObject.ObjectId);

            if (!importedObjectGuids.ContainsKey(groupId))
            {
                // Returns an empty or partial string instead of throwing when the member request
                // fails, so the group row is still created.
                var members = this.FetchAzureActiveDirectoryGroupMembers(groupObject, tenantId);
                this.FetchAzureActiveDirectoryGroup(
                    groupObject,
                    filterId,
                    tenantId,
                    properties,
                    groups,
                    importedObjectGuids,
                    provider,
                    members,
                    numOfUsersImported,
                    ref numOfGroupsImported,
                    numOfOUsImported);
            }
        }

        /// <summary>
        /// Adds one row to the groups table for a group not yet in the GUID set. It stores the
        /// given member string and increments the group counter passed by ref.
        /// </summary>
        private void FetchAzureActiveDirectoryGroup(
            IGroup groupObject,
            int filterId,
            Guid tenantId,
            IEnumerable<ADProperty> properties,
            DataTable groups,
            Dictionary<Guid, object> importedObjectGuids,
            IAzureADBulkSynchronizationDataProvider provider,
            string members,
            int numOfUsersImported,
            ref int numOfGroupsImported,
            int numOfOUsImported)
        {
            Guid groupId = new Guid(groupObject.ObjectId);

            // The check is repeated here because the recursive walk calls this overload directly.
            if (!importedObjectGuids.ContainsKey(groupId))
            {
                importedObjectGuids.Add(groupId, null);
                DataRow row = groups.NewRow();
                row["fldAdFilterId"] = filterId;
                // The member column holds the pipe-separated "objectId, tenantId" list built by
                // the caller.
                row["member"] = members;
                // The row is added to the table before FillDataRow fills the remaining columns
                // from the Graph object.
                groups.Rows.Add(row);
                provider.FillDataRow(row, properties, tenantId, groupObject);
                numOfGroupsImported++;

                DiagnosticUtility.Runtime.TraceInformationData("SelleZo Sequence Active Directory Synchronization Service." +
                    "\r\n                    Number of user imported till now: " + numOfUsersImported +
                    ".\r\n                    Number of groups imported till now: " + numOfGroupsImported +
                    ".\r\n                    Number of domains, containers and OUs imported till now: " + numOfOUsImported + ".");
            }
        }

        /// <summary>
        /// Builds a group's member string. Each user or group member contributes "objectId,
        /// tenantId", and entries are joined with "|", across all pages. If a request fails, the
        /// error is logged with a permission hint and the string gathered so far is returned. That
        /// string is empty when the first request fails, and keeps its trailing pipe when a later
        /// page fails.
        /// </summary>
        private string FetchAzureActiveDirectoryGroupMembers(IGroup groupObject, Guid tenantId)
        {
            // The cast assumes the IGroup instance is also a fetcher, as the Graph client's group
            // objects are. Otherwise it throws InvalidCastException, which is not caught here.
            IGroupFetcher groupFetcher = (IGroupFetcher)groupObject;
            StringBuilder builder = new StringBuilder();

            try
            {
                var result = groupFetcher.Members.ExecuteAsync().Result;

                do
                {
                    foreach (var directoryObject in result.CurrentPage)
                    {
                        if (directoryObject.ObjectType == "User" || directoryObject.ObjectType == "Group")
                        {
                            // Example: a user with ObjectId a in tenant t adds "a, t|". Members of
                            // other object types add nothing.
                            builder.AppendFormat("{0}|", string.Format("{0}, {1}", directoryObject.ObjectId, tenantId));
                        }
                    }

                    // Get more result if available.
                    result = result.MorePagesAvailable ? result.GetNextPageAsync().Result : null;
                } while (result != null);

                // Eliminates the last redundant "|"
                if (builder.Length > 0)
                {
                    // Reached only when every page was read, so a string built without errors
                    // never ends with "|".
                    builder.Remove(builder.Length - 1, 1);
                }
            }
            catch (AggregateException ex)
            {
                // Gathers the inner exception messages for the log entry. The exception is not
                // rethrown.
                StringBuilder innerMessages = new StringBuilder();

                foreach (var innerEx in ex.InnerExceptions)
                {
                    innerMessages.Append(innerEx.Message);
                }

                string errorMessage = string.Format(
                    "SelleZo Sequence Active Directory Synchronization Service." +
                    "\r\nFailed to retrieve members of the group '{0}'." +
                    "\r\nCheck if you granted \"Read all groups (Group.Read.All)\" application permission to ADSS." +
                    "\r\nNote: \"Read all groups (Group.Read.All)\" permission requires administrator consent." +
                    "\r\n{1}\r\n{2}",
                    groupObject.DisplayName,
                    innerMessages.ToString(),
                    ex.StackTrace);

                // Logged and not rethrown. The calling import continues and the group keeps
                // whatever members were read.
                DiagnosticUtility.Runtime.TraceErrorData(errorMessage);
            }

            return builder.ToString();
        }

        /// <summary>
        /// Flat user import. It optionally narrows the Users query with the filter's OData
        /// expression through the same reflection step as the group import, then pages through all
        /// results. Each user goes to FetchAzureActiveDirectoryUser.
        /// </summary>
        private void FetchAzureActiveDirectoryUsers(
            ActiveDirectoryClient activeDirectoryClient,
            Guid tenantId,
            string domain,
            ADFilter filter,
            IEnumerable<ADProperty> properties,
            DataTable users,
            Dictionary<Guid, object> importedObjectGuids,
            IAzureADBulkSynchronizationDataProvider provider,
            ref int numOfUsersImported,
            int numOfGroupsImported,
            int numOfOUsImported)
        {
            // An empty user filter leaves the query unchanged, so every user in the tenant is
            // requested.
            if (!string.IsNullOrEmpty(filter.AzureUserFilter))
            {
                DataServiceQuery query = ((IReadOnlyQueryableSetBase)activeDirectoryClient.Users).Query;
                PropertyInfo propertyInfo = query.GetType().GetProperty(
                    "RequestUri",
                    BindingFlags.Public | BindingFlags.SetProperty | BindingFlags.Instance);

                UriBuilder newUri = new UriBuilder(((IReadOnlyQueryableSetBase)activeDirectoryClient.Users).Query.RequestUri);
                newUri.Query = "$filter=" + System.Web.HttpUtility.UrlEncode(filter.AzureUserFilter);

                // Mutates only this filter's client instance. Other filters build their own
                // clients.
                propertyInfo.SetValue(query, newUri.Uri);
            }

            // Blocks for the first page. Failures surface as AggregateException and reach the
            // caller's catch.
            var result = activeDirectoryClient.Users.ExecuteAsync().Result;

            do
            {
                foreach (var directoryObject in result.CurrentPage)
                {
                    // The group and OU counters are passed by value and used only in this user's
                    // progress trace.
                    this.FetchAzureActiveDirectoryUser(
                        directoryObject,
                        filter.Id,
                        tenantId,
                        domain,
                        properties,
                        users,
                        importedObjectGuids,
                        provider,
                        ref numOfUsersImported,
                        numOfGroupsImported,
                        numOfOUsImported);
                }

                // Blocks for the next page. A null result ends the loop.
                result = result.MorePagesAvailable ? result.GetNextPageAsync().Result : null;
            } while (result != null);
        }

        /// <summary>
        /// Adds a user row only when the GUID is new and both the given name and the surname are
        /// non-empty. Users who fail the name check are not recorded in the GUID set, unlike on the
        /// LDAP bulk path. Because the test is IsNullOrEmpty without Trim, whitespace-only names
        /// pass here.
        /// </summary>
        private void FetchAzureActiveDirectoryUser(
            IUser userObject,
            int filterId,
            Guid tenantId,
            string domain,
            IEnumerable<ADProperty> properties,
            DataTable users,
            Dictionary<Guid, object> importedObjectGuids,
            IAzureADBulkSynchronizationDataProvider provider,
            ref int numOfUsersImported,
            int numOfGroupsImported,
            int numOfOUsImported)
        {
            Guid userId = new Guid(userObject.ObjectId);

            if (!importedObjectGuids.ContainsKey(userId) &&
                !string.IsNullOrEmpty(userObject.GivenName) && !string.IsNullOrEmpty(userObject.Surname))
            {
                importedObjectGuids.Add(userId, null);
                DataRow row = users.NewRow();
                row["fldAdFilterId"] = filterId;
                // fldGroup gets the filter or configured domain, which may be empty for Azure
                // filters.
                row["fldGroup"] = domain;
                // The row is added before FillDataRow fills it from the Graph user object.
                users.Rows.Add(row);
                provider.FillDataRow(row, properties, tenantId, userObject);
                numOfUsersImported++;

                DiagnosticUtility.Runtime.TraceInformationData("SelleZo Sequence Active Directory Synchronization Service." +
                    "\r\n                                    Number of user imported till now: " + numOfUsersImported +
                    ".\r\n                                    Number of groups imported till now: " + numOfGroupsImported +
                    ".\r\n                                    Number of domains, containers and OUs imported till now: " + numOfOUsImported + ".");
            }
        }

        #endregion

        #region Real-Time

        /// <summary>
        /// Real-time cycle. It handles only on-premises filters, and hands each changed object
        /// straight to the provider. After all filters it runs one bulk group-membership update if
        /// any group was touched. Per-filter errors are logged inside the fetch method, so one
        /// failing filter does not stop the others.
        /// </summary>
        private void Synchronize(
            IWorkflowEngine engine,
            string configDomain,
            int pageSize,
            double serverPageTimeLimit,
            UniqueKeyProperty uniqueKey,
            string apostrophe)
        {
            ADFilterCollection filters = new ADFilterCollection();
            List<ADProperty> properties = new List<ADProperty>();
            // Set by ref in the fetch and tombstone methods whenever a group is handled or
            // deleted. It triggers the membership update at the end.
            bool groupWasHandled = false;
            var adSyncConfiguration = BuiltinThreadsConfigurationSection.Config.ADSyncronization;
            // Read once per cycle and passed down. It decides between whenChanged-filtered
            // searches with tombstone deletes and full scans with a delete query.
            bool useTombstonesToDetectDeletedObjects = adSyncConfiguration.UseTombstonesToDetectDeletedObjects;

            // The counters are shared by all filters in the cycle. A RefreshAll notification goes
            // out each time the handled count reaches a multiple of 300.
            int counter = 0;
            int oldCounter = 0;

            // Get data provider to work with database
            IADSynchronizationServiceStateDataProvider serviceStateProvider = null;
            // Starts as Stopped. The catch block switches it to Failed, and the finally block
            // writes whichever value it ends with.
            ServiceState lastState = ServiceState.Stopped;

            try
            {
                // If a handler throws here, the state provider has not been fetched yet, so no
                // state is written.
                this.OnBeforeSynchronizationCycleStarted();
                DiagnosticUtility.Runtime.TraceInformationData("SelleZo Sequence Active Directory Synchronization Service.\nSynchronization Started.");
                serviceStateProvider = engine.GetDataProviderWithCheck<IADSynchronizationServiceStateDataProvider>();
                serviceStateProvider.UpdateState(ServiceState.Running, DateTimeOffset.UtcNow);

                // Create data provider instance.
                IADSynchronizationDataProvider provider = engine.GetDataProviderWithCheck<IADSynchronizationDataProvider>();

                // Fetch ADFilters and ADProperties from the database.
                provider.GetADFiltersAndProperties(filters, properties);

                // Providers that support the extended interface are told which deletion mode this
                // cycle uses before any filter is handled.
                if (provider is IADSynchronizationDataProviderEx)
                {
                    ((IADSynchronizationDataProviderEx)provider).UseTombstonesToDetectDeletedObjects = useTombstonesToDetectDeletedObjects;
                }

                // The bulk helper tables and the group membership helper are both emptied before
                // the first filter is handled.
                IADBulkSynchronizationDataProvider bulkProvider = (IADBulkSynchronizationDataProvider)provider;
                bulkProvider.ClearHelperTables();
                provider.ClearGroupMembershipHelper();

                // Iterate filters and synchronize.
                foreach (ADFilter filter in filters)
                {
                    // Azure filters are skipped entirely in real-time mode.
                    if (filter.IsAzureDomain == false)
                    {
                        this.FetchObjectsFromOnPremiseActiveDirectory(
                            engine,
                            provider,
                            filter,
                            properties,
                            configDomain,
                            pageSize,
                            serverPageTimeLimit,
                            uniqueKey,
                            apostrophe,
                            useTombstonesToDetectDeletedObjects,
                            ref counter,
                            ref oldCounter,
                            ref groupWasHandled);
                    }
                }

                // The membership update runs once per cycle, after every filter, rather than once
                // for each handled group.
                if (groupWasHandled)
                {
                    // Update group membership
                    provider.HandleBulkGroupMembershipUpdate();
                }

                // Reached only when nothing in the try block threw.
                this.OnAfterSynchronizationCycleCompleted();
                DiagnosticUtility.Runtime.TraceInformationData("SelleZo Sequence Active Directory Synchronization Service.\nSynchronization Ended.");
                lastState = ServiceState.Stopped;
            }
            catch (Exception ex)
            {
                // Most per-filter errors are already caught further down. What reaches here comes
                // from setup, the events, or the membership update.
                string errorMessage = "SelleZo Sequence Active Directory Synchronization Service.\n" + ex.Message + "\n" + ex.StackTrace;
                DiagnosticUtility.Runtime.TraceErrorData(errorMessage);
                lastState = ServiceState.Failed;

                // Only when configured to stop is the exception rethrown. The finally block still
                // writes Failed, and the notification below is skipped.
                if (adSyncConfiguration.StopServiceAfterFailure)
                {
                    throw ex;
                }
            }
            finally
            {
                // Update status to DB.
                if (serviceStateProvider != null)
                {
                    serviceStateProvider.UpdateState(lastState, DateTimeOffset.UtcNow);
                }
            }

            // Sent after every cycle that does not rethrow, including failed ones.
            this.NotifyChanged(ObsChangeAction.RefreshAll, 0);
        }

        /// <summary>
        /// Handles the users, groups and organizational units that have been updated.
        /// </summary>
        /// <param name="provider">The provider.</param>
        /// <param name="properties">The properties.</param>
        /// <param name="filter">The filter to be handled.</param>
        /// <param name="configDomain">The config domain.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <param name="serverPageTimeLimit">Server page time limit.</param>
        /// <param name="uniqueKey">Unique key.</param>
        private void FetchObjectsFromOnPremiseActiveDirectory(
            IWorkflowEngine engine,
            IADSynchronizationDataProvider provider,
            ADFilter filter,
            List<ADProperty> properties,
            string configDomain,
            int pageSize,
            double serverPageTimeLimit,
            UniqueKeyProperty uniqueKey,
            string apostrophe,
            bool useTombstonesToDetectDeletedObjects,
            ref int counter,
            ref int oldCounter,
            ref bool groupWasHandled)
        {
            DirectoryEntry entry = null;
            DirectorySearcher searcher = null;
            string domainName = null;

            // A filter with insert, update and delete all turned off is skipped without
            // connecting. Its LastSyncAt is left unchanged.
            if (!filter.Insert
                && !filter.Update
                && !filter.Delete)
            {
                return;
            }

            try
            {
                // Create the Active Directory Entry
                if (string.IsNullOrEmpty(filter.Username) && string.IsNullOrEmpty(filter.Password))
                {
                    // With no stored user name and no password, the entry binds with the process's
                    // own credentials.
                    entry = new DirectoryEntry(string.Format("LDAP://{0}", filter.LDAP));
                }
                else
                {
                    // The stored password is decrypted just before binding.
                    entry = new DirectoryEntry(string.Format("LDAP://{0}", filter.LDAP),
                        filter.Username, Security.Cryptography.Decrypt(filter.Password));
                }

                if (filter.UseSsl)
                {
                    // Assigning Encryption replaces the entry's authentication flags rather than
                    // adding to them.
                    entry.AuthenticationType = AuthenticationTypes.Encryption;
                }

                DiagnosticUtility.Runtime.TraceInformationData(string.Format("Active Directory entry object has been created.\nThe LDAP path is \"{0}\".", entry.Path));

                // Create the Active Directory Searcher
                searcher = new DirectorySearcher(entry);
                // The stored filter is the starting point. The step below may narrow it.
                searcher.Filter = filter.Filter;
                searcher.PageSize = pageSize;
                searcher.CacheResults = false;
                searcher.ServerPageTimeLimit = TimeSpan.FromSeconds(serverPageTimeLimit);

                // Unless deletes are found by a full scan (Delete on and tombstones off), the
                // search is narrowed to objects changed since LastSyncAt, with groups always
                // included. The timestamp is written with a two-digit year, and the Z is a literal
                // character in the format. In the full-scan case, every matching object is
                // returned each cycle.
                if (!filter.Delete | useTombstonesToDetectDeletedObjects)
                {
                    searcher.Filter = string.Format("(&{0}(|(whenChanged>={1:yyMMddHHmmssZ})(objectClass=group)))", searcher.Filter, filter.LastSyncAt);
                }

                // Log creation results
                DiagnosticUtility.Runtime.TraceInformationData(
                    string.Format(
                        "Active Directory searcher object has been created.\nThe filer is \"{0}\", the page size is {1},the server page time limit is {2}",
                        searcher.Filter,
                        searcher.PageSize,
                        searcher.ServerPageTimeLimit.TotalSeconds));

                // Domain name precedence: the filter's domain, then the configured domain, then a
                // walk up the directory tree when the result is an empty string.
                if (!string.IsNullOrEmpty(filter.DomainName))
                {
                    domainName = filter.DomainName;
                }
                else
                {
                    domainName = configDomain;
                }

                // When DomainName is not configured, get the domain's name by accessing through the Distinguised Name.
                if (domainName == string.Empty)
                {
                    // Only an exact empty string triggers the walk. A null configured domain stays
                    // null.
                    domainName = this.GetDomainName(entry);
                }

                DiagnosticUtility.Runtime.TraceInformationData("Domain name was retrieved.");

                // Captured before the search and stored as LastSyncAt at the end. Objects changed
                // while the search runs therefore fall within the next cycle's whenChanged window.
                DateTime actionStarted = DateTime.UtcNow;
                // Set by any per-object failure. It keeps the delete query from running on an
                // incomplete pass.
                bool wasException = false;

                DiagnosticUtility.Runtime.TraceInformationData("SelleZo Sequence Active Directory Synchronization Service.\ndrFilter.fldDelete = " + filter.Delete.ToString() + ".");

                foreach (SearchResult result in searcher.FindAll())
                {
                    try
                    {
                        DirectoryEntry deResult = result.GetDirectoryEntry();

                        // There is no cross-filter GUID check in this mode. An object matched by
                        // two filters is handled by both.
                        switch (deResult.SchemaClassName)
                        {
                            case "user":
                                if (deResult.Properties["sn"].Value != null && deResult.Properties["sn"].Value.ToString().Trim() != string.Empty &&
                                    deResult.Properties["givenName"].Value != null && deResult.Properties["givenName"].Value.ToString().Trim() != string.Empty)
                                {
                                    // Users without a non-blank surname and given name are
                                    // ignored, as in the bulk path.
                                    provider.HandleUser(properties, deResult, filter, domainName, uniqueKey, apostrophe);
                                    // oldCounter takes the previous value and counter advances by
                                    // one. Right after a handled object, oldCounter is less than
                                    // counter.
                                    oldCounter = counter++;
                                }

                                break;
                            case "group":
                                provider.HandleGroup(properties, deResult, filter, uniqueKey, apostrophe);
                                // Recorded so the cycle runs the group membership update once
                                // every filter is done.
                                groupWasHandled = true;
                                oldCounter = counter++;
                                break;
                            case "domainDNS":
                            case "container":
                            case "organizationalUnit":
                                provider.HandleOrganization(properties, deResult, filter, uniqueKey, apostrophe);
                                oldCounter = counter++;
                                break;
                            default:
                                break;
                        }

                        // Example: handling the 300th object leaves oldCounter at 299 and counter
                        // at 300, so a RefreshAll notification goes out.
                        if (oldCounter < counter && counter % 300 == 0)
                        {
                            this.NotifyChanged(ObsChangeAction.RefreshAll, 0);
                        }
                    }
                    catch (Exception exchange)
                    {
                        string errorMessage = "SelleZo Sequence Active Directory Synchronization Service.\n" + exchange.Message + "\n" + exchange.StackTrace;
                        DiagnosticUtility.Runtime.TraceErrorData(errorMessage);
                        // The error is logged and the loop moves on to the next result. The flag
                        // only changes what happens to deletions afterwards.
                        wasException = true;
                    }
                }

                // To detect deleted objects with tombstones requires additional processing.
                // The previous logic covers the case when the tombstone mechanizm was not enabled.
                if (!useTombstonesToDetectDeletedObjects && filter.Delete)
                {
                    // The delete query runs only after a pass where every object was handled
                    // without an exception. Otherwise the filter's temporary tables are dropped
                    // and deletions wait for a later cycle.
                    if (!wasException)
                    {
                        provider.ExecuteDeleteQuery(filter.Id, uniqueKey);
                        DiagnosticUtility.Runtime.TraceInformationData("Succeeded to synchronize the deleted objects.");
                    }
                    else
                    {
                        provider.DeleteTemporaryTables(filter.Id);
                    }
                }
                else if (useTombstonesToDetectDeletedObjects && filter.Delete)
                {
                    // Tombstone mode searches the deleted objects separately. groupWasHandled goes
                    // by ref so that deleted groups also trigger the membership update.
                    this.SynchonizeTombstones(
                        engine,
                        filter,
                        domainName,
                        pageSize,
                        serverPageTimeLimit,
                        uniqueKey,
                        ref groupWasHandled);

                    DiagnosticUtility.Runtime.TraceInformationData("Succeeded to synchronize the deleted objects.");
                }

                // Written even if some objects failed, because per-object errors are swallowed
                // above. Only an outer failure skips it.
                provider.UpdateLastSyncAt(filter.Id, actionStarted);
            }
            catch (Exception ex)
            {
                // Logged and not rethrown, so the next filter is still processed and the cycle can
                // still end as Stopped.
                string errorMessage = "SelleZo Sequence Active Directory Synchronization Service.\n" + ex.Message + "\n" + ex.StackTrace;
                DiagnosticUtility.Runtime.TraceErrorData(errorMessage);
            }
            finally
            {
                // Dispose of the search results.
                if (searcher != null)
                {
                    searcher.Dispose();
                }

                // Close the entry object to shut down the LDAP connection that this establishes.
                if (entry != null)
                {
                    entry.Close();
                }
            }
        }

        #endregion

        /// <summary>
        /// Find the domain name in which the given <c>DirectoryEntry</c> object resides.
        /// </summary>
        /// <param name="de">The <c>DirectoryEntry</c> object to query.</param>
        /// <returns>The domain name in which the specified object resides.</returns>
        private string GetDomainName(DirectoryEntry de)
        {
            // Determine whether the current directory entry is null.
            if (de == null)
            {
                // A null entry ends the walk with an empty name.
                return string.Empty;
            }

            // Determine whether the current directory entry is of the
            // class "domainDns". If so, get the LDAP name for this domain.
            if (de.SchemaClassName == "domainDNS")
            {
                // The walk stops at the first domainDNS object on the way up and returns that
                // object's name attribute.
                return (string)de.Properties["name"].Value;
            }

            // Determine whether the parent exists - if not, return an empty string.
            if (de.Parent == null)
            {
                return string.Empty;
            }

            // If this object has a parent, recursively perform the search on the parent object.
            return GetDomainName(de.Parent);
        }

        /// <summary>
        /// Handlers run synchronously on the sync thread, inside the caller's try block.
        /// </summary>
        private void OnBeforeSynchronizationCycleStarted()
        {
            if (this.BeforeSynchronizationCycleStarted != null)
            {
                this.BeforeSynchronizationCycleStarted(this, new EventArgs());
            }
        }

        /// <summary>
        /// Handlers run synchronously. An exception from them lands in the caller's catch block and
        /// marks the cycle Failed.
        /// </summary>
        private void OnAfterSynchronizationCycleCompleted()
        {
            if (this.AfterSynchronizationCycleCompleted != null)
            {
                this.AfterSynchronizationCycleCompleted(this, new EventArgs());
            }
        }

        /// <summary>
        /// Synchonizes the tombstones.
        /// </summary>
        /// <param name="engine">Workflow engine instance.</param>
        /// <param name="filter">The filter to be handled.</param>
        /// <param name="domain">The current domain.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <param name="serverPageTimeLimit">Server page time limit.</param>
        /// <param name="uniqueKey">Unique key.</param>
        private void SynchonizeTombstones(
            IWorkflowEngine engine,
            ADFilter filter,
            string domain,
            int pageSize,
            double serverPageTimeLimit,
            UniqueKeyProperty uniqueKey,
            ref bool groupWasHandled)
        {
            DirectoryEntry entry = null;
            DirectorySearcher searcher = null;

            try
            {
                // ---------- Create the Active Directory Entry.
                int idx = filter.LDAP.LastIndexOf('/');

                string ldapHostOrDomain = null;
                string searchRoot = null;

                // Without a slash, the value is either a DN or a bare host name. A DC component
                // tells them apart.
                if (idx == -1)
                {
                    // Matches "DC", optional whitespace, "=", optional whitespace, and uses the
                    // first match in the value.
                    Regex regex = new Regex("DC[\\s]*=[\\s]*");
                    Match match = regex.Match(filter.LDAP);

                    if (!match.Success)
                    {
                        ldapHostOrDomain = filter.LDAP;
                        searchRoot = string.Empty;
                    }
                    else
                    {
                        idx = match.Index;
                        // Example: "OU=Staff,DC=example,DC=com" binds to "DC=example,DC=com", and
                        // the whole value, with spaces trimmed, becomes searchRoot.
                        ldapHostOrDomain = filter.LDAP.Substring(idx, filter.LDAP.Length - idx);
                        searchRoot = this.TrimDN(filter.LDAP);
                    }
                }
                else
                {
                    // Example: "server/OU=Staff, DC=example,DC=com" binds to "server", and
                    // searchRoot becomes "OU=Staff,DC=example,DC=com".
                    ldapHostOrDomain = filter.LDAP.Substring(0, idx);
                    searchRoot = this.TrimDN(filter.LDAP.Substring(idx + 1, filter.LDAP.Length - ldapHostOrDomain.Length - 1));
                }

                if (string.IsNullOrEmpty(filter.Username) && string.IsNullOrEmpty(filter.Password))
                {
                    // With no stored user name and no password, the entry binds with the process's
                    // own credentials.
                    entry = new DirectoryEntry(string.Format("LDAP://{0}", ldapHostOrDomain));
                }
                else
                {
                    entry = new DirectoryEntry(string.Format("LDAP://{0}", ldapHostOrDomain),
                        filter.Username, Security.Cryptography.Decrypt(filter.Password));
                }

                if (filter.UseSsl)
                {
                    // Assigning Encryption replaces the entry's authentication flags rather than
                    // adding to them.
                    entry.AuthenticationType = AuthenticationTypes.Encryption;
                }

                DiagnosticUtility.Runtime.TraceInformationData(string.Format(
                    "Active Directory entry object has been created.\nThe LDAP path is \"{0}\", searchRoot is \"{1}\".", entry.Path, searchRoot));

                // ---------- Create the Active Directory Searcher
                searcher = new DirectorySearcher(entry);
                // Keeps only deleted objects that match the stored filter and changed since
                // LastSyncAt. The timestamp format is the same as in the real-time search.
                searcher.Filter = string.Format("(&({0})(isDeleted=TRUE)(whenChanged>={1:yyMMddHHmmssZ}))", filter.Filter, filter.LastSyncAt);
                searcher.PageSize = pageSize;
                searcher.CacheResults = false;
                searcher.ServerPageTimeLimit = TimeSpan.FromSeconds(serverPageTimeLimit);
                // Without this flag, the directory search does not return deleted objects at all.
                searcher.Tombstone = true;

                // Log creation results
                DiagnosticUtility.Runtime.TraceInformationData(
                    string.Format(
                        "Active Directory searcher object has been created.\nThe filer is \"{0}\", the page size is {1},the server page time limit is {2}",
                        searcher.Filter,
                        searcher.PageSize,
                        searcher.ServerPageTimeLimit.TotalSeconds));

                // ---------- Get data provider to work with database
                var provider = engine.GetDataProviderWithCheck<IADSynchronizationDataProviderEx>();

                // ---------- Iterate filters and synchronize.
                int counter = 0;
                // These counters are local to the tombstone pass. They throttle notifications
                // separately from the main real-time counters.
                int oldCounter = 0;

                foreach (SearchResult result in searcher.FindAll())
                {
                    try
                    {
                        // objectGuid comes back as raw bytes and is turned into the GUID that the
                        // provider's delete calls key on.
                        Guid objectGuid = new Guid((byte[])result.Properties["objectGuid"][0]);
                        var values = result.Properties["objectClass"];
                        // The last objectClass value is taken as the object's most specific class,
                        // such as "user" for a deleted account.
                        string objectClass = (string)values[values.Count - 1];
                        string lastKnownParent = (string)result.Properties["lastKnownParent"][0];      // DN of lastKnownParent, may be the DN of deleted object.
                        string objectDN = (string)result.Properties["distinguishedName"][0];

                        DiagnosticUtility.Runtime.TraceInformationData(string.Format(
                            "Active Directory searcher object has been created.\nDeleting {0} object with objectGuid \"{1:N}\" and lastKnownParent {2}", objectClass, objectGuid, lastKnownParent));

                        switch (objectClass)
                        {
                            case "user":
                                // Only the objectGuid key deletes users by GUID. Any other key
                                // deletes by domain and sAMAccountName.
                                if (uniqueKey == UniqueKeyProperty.objectGuid)
                                {
                                    provider.DeleteUser(objectGuid, filter.Id);
                                }
                                else
                                {
                                    // If the tombstone has no sAMAccountName, the indexer throws.
                                    // The object is then logged and skipped by the per-object
                                    // catch.
                                    string accountName = (string)result.Properties["sAMAccountName"][0];
                                    provider.DeleteUser(domain, accountName, filter.Id);
                                }

                                oldCounter = counter++;
                                break;
                            case "group":
                                provider.DeleteGroup(objectGuid, filter.Id);
                                // A deleted group also triggers the membership update that the
                                // caller runs at the end of the cycle.
                                groupWasHandled = true;
                                oldCounter = counter++;
                                break;
                            case "domainDNS":
                            case "container":
                            case "organizationalUnit":
                                provider.DeleteOrganizationUnit(objectGuid, filter.Id);
                                oldCounter = counter++;
                                break;
                            default:
                                break;
                        }

                        // Same throttle as in the main search: a RefreshAll at every multiple of
                        // 300 deletions.
                        if (oldCounter < counter && counter % 300 == 0)
                        {
                            this.NotifyChanged(ObsChangeAction.RefreshAll, 0);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure on one tombstone is logged, and the remaining results are
                        // still processed.
                        string errorMessage = "SelleZo Sequence Active Directory Synchronization Service.\n" + ex.Message + "\n" + ex.StackTrace;
                        DiagnosticUtility.Runtime.TraceErrorData(errorMessage);
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged and not rethrown. The caller then logs success and updates LastSyncAt for
                // the filter.
                string errorMessage = "SelleZo Sequence Active Directory Synchronization Service.\n" + ex.Message + "\n" + ex.StackTrace;
                DiagnosticUtility.Runtime.TraceErrorData(errorMessage);
            }
            finally
            {
                // Dispose of the search results.
                if (searcher != null)
                {
                    searcher.Dispose();
                }

                // Close the entry object to shut down the LDAP connection that this establishes.
                if (entry != null)
                {
                    entry.Close();
                }
            }
        }

        private void NotifyChanged(ObsChangeAction action, int memberId)
        {
            try
            {
                // The notification service comes from the global runtime engine, not from the
                // engine passed to Synchronize. If none is registered, nothing is sent.
                INotificationService notificationService = WorkflowRuntime.Engine.GetService<INotificationService>();

                if (notificationService != null)
                {
                    // Every caller in this class sends RefreshAll with member id 0.
                    ObsChangeNotificationMessage message = new ObsChangeNotificationMessage(action, memberId);
                    notificationService.Notify(message);
                }
            }
            catch (Exception ex)
            {
                // Notification failures are logged and swallowed, so they never fail a
                // synchronization cycle.
                string errorMessage = "SelleZo Sequence Active Directory Synchronization Service.\n" + ex.Message + "\n" + ex.StackTrace;
                DiagnosticUtility.Runtime.TraceErrorData(errorMessage);
            }
        }

        private string TrimDN(string dn)
        {
            // Removes whitespace around each comma and equals sign and leaves everything else as
            // is. Example: " OU = Staff , DC= example" becomes "OU=Staff,DC=example".
            string[] pairs = dn.Split(',');

            for (int i = 0; i < pairs.Length; i++)
            {
                pairs[i] = pairs[i].Trim();
                string[] tokens = pairs[i].Split('=');

                for (int j = 0; j < tokens.Length; j++)
                {
                    tokens[j] = tokens[j].Trim();
                }

                // Splitting and rejoining on the same character keeps every separator, including
                // any that appear inside values.
                pairs[i] = string.Join("=", tokens);
            }

            return string.Join(",", pairs);
        }

        /// <summary>
        /// Gets an acquired token and return Auth header.
        /// </summary>
        public static async Task<string> AcquireTokenAsyncForApplication(string tenantId, string clientId, AzureIdentificationType identificationType, string identification)
        {
            // Token callback for the Graph client: it awaits GetTokenForApplication with the same
            // four values.
            return await GetTokenForApplication(tenantId, clientId, identificationType, identification);
        }

        /// <summary>
        /// Gets the active directory client as application.
        /// </summary>
        public static ActiveDirectoryClient GetActiveDirectoryClientAsApplication(string tenantId, string clientId, AzureIdentificationType identificationType, string identification)
        {
            // The tenant id is resolved against the configured Graph base URI as a relative URI.
            // The base needs a trailing slash, or its last path segment is replaced by the tenant
            // id. The client calls the token delegate when it needs a token for a request.
            return new ActiveDirectoryClient(
                new Uri(new Uri(ConfigurationManager.AppSettings["SelleZo.Sequence.WindowsServices.ADSS.AzureSettings.graphApiBaseUri"]), tenantId),
                async () => await AcquireTokenAsyncForApplication(tenantId, clientId, identificationType, identification),
                null);
        }

        /// <summary>
        /// Gets the token for application.
        /// </summary>
        public static async Task<string> GetTokenForApplication(string tenantId, string clientId, AzureIdentificationType identificationType, string identification)
        {
            // Both settings are read on every token request. A missing authentication base URI is
            // null, and EndsWith then throws.
            string authenticationBaseUri = ConfigurationManager.AppSettings["SelleZo.Sequence.WindowsServices.ADSS.AzureSettings.authenticationBaseUri"];
            string graphApiBaseUri = ConfigurationManager.AppSettings["SelleZo.Sequence.WindowsServices.ADSS.AzureSettings.graphApiBaseUri"];

            string authContext;

            // The authority is always base, then one slash, then tenant. "base/" followed by "t"
            // and "base" followed by "t" both give "base/t".
            if (authenticationBaseUri.EndsWith("/"))
            {
                authContext = authenticationBaseUri + tenantId;
            }
            else
            {
                authContext = authenticationBaseUri + "/" + tenantId;
            }

            // The second argument turns off authority validation for this context.
            AuthenticationContext authenticationContext = new AuthenticationContext(authContext, false);
            AuthenticationResult authenticationResult = null;

            // Thumbprint mode loads the certificate from the current user's personal store, that
            // is, the account the service runs under.
            if (identificationType == AzureIdentificationType.CertificateThumbprint)
            {
                X509Certificate2 certificate = null;

                // Thumbprint
                X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
                try
                {
                    store.Open(OpenFlags.ReadOnly);

                    // Passing false to Find also accepts certificates that are not currently
                    // valid. With no match, the [0] indexer throws, after the finally block has
                    // closed the store.
                    certificate = store.Certificates.Find(X509FindType.FindByThumbprint, identification, false)[0];
                }
                finally
                {
                    store.Close();
                }

                ClientAssertionCertificate credential = new ClientAssertionCertificate(clientId, certificate);
                // The token is requested for the Graph base URI as the resource, with the
                // certificate as the client assertion.
                authenticationResult = await authenticationContext.AcquireTokenAsync(graphApiBaseUri, credential);
            }
            else if (identificationType == AzureIdentificationType.ClientSecretKey)
            {
                // Secret mode sends the stored identification string as the client secret.
                ClientCredential credential = new ClientCredential(clientId, identification);

                // Application Secret
                authenticationResult = await authenticationContext.AcquireTokenAsync(graphApiBaseUri, credential);
            }

            // With any identification type other than these two, authenticationResult stays null
            // and this line throws.
            return authenticationResult.AccessToken;
        }
    }
}
