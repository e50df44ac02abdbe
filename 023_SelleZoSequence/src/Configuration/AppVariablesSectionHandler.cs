/*
 * Exposes key/value variables read from a data set that the system data manager returns for a
 * fixed identifier, and caches them in a dictionary. Every read (the indexer, Keys and
 * TryGetValue) first calls RefreshCache. RefreshCache fetches the current data set and rebuilds
 * the dictionary only when that object differs by reference from the cached one, or when no
 * dictionary exists yet. The constructor resolves the data manager from the running workflow
 * engine and fills the cache once. Create hands this same instance back to the configuration
 * system.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Xml;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Configuration
{
    /// <summary>
    /// Provides access to application variables.
    /// </summary>
    public sealed class AppVariablesSectionHandler : IConfigurationSectionHandler
    {
        /// <summary>
        /// Fixed identifier passed to GetData to fetch the variables data set on every read.
        /// </summary>
        private static readonly System.Guid appSettingsGuid = System.Guid.Parse("2CA478F0-A7F9-46AD-858B-DA6D0C9F22EF");

        private readonly SystemDataManager systemDataManager;

        private Dictionary<string, string> keyValues;
        private DataSet appSettingsDataSet;

        /// <summary>
        /// Only one thread at a time may replace the cached data set and dictionary.
        /// </summary>
        private readonly object syncRoot;

        /// <summary>
        /// Gets a specific variable by its key.
        /// </summary>
        /// <param name="key">The variable name.</param>
        /// <returns>The value of the specified variable.</returns>
        public string this[string key]
        {
            get
            {
                RefreshCache();
                // An absent key throws KeyNotFoundException; TryGetValue probes without throwing.
                return keyValues[key];
            }
        }

        /// <summary>
        /// Lists all avaliable variables.
        /// </summary>
        public IEnumerable<string> Keys
        {
            get
            {
                RefreshCache();
                return keyValues.Keys;
            }
        }

        public AppVariablesSectionHandler()
        {
            systemDataManager = WorkflowEngineExtensions.GetServiceWithCheck<IWorkflowDefinitionService>(WorkflowRuntime.Engine).DataManager;
            syncRoot = new object();
            RefreshCache();
        }

        /// <summary>
        /// Tries to get a variable.
        /// </summary>
        /// <param name="key">The variable name.</param>
        /// <param name="value">The variable value (if successful).</param>
        /// <returns>True if successful, otherwise. False.</returns>
        public bool TryGetValue(string key, out string value)
        {
            RefreshCache();
            return keyValues.TryGetValue(key, out value);
        }

        public object Create(object parent, object configContext, XmlNode section)
        {
            return this;
        }

        private void RefreshCache()
        {
            var setSettings = systemDataManager.GetData(appSettingsGuid);

            // The first check runs without the lock, so unchanged data costs no locking. The
            // repeated check inside skips the rebuild if another thread already stored this same
            // data set.
            if (ShouldRefreshCache(setSettings))
            {
                lock (syncRoot)
                {
                    if (ShouldRefreshCache(setSettings))
                    {
                        appSettingsDataSet = setSettings;

                        var dictKeyValues = new Dictionary<string, string>();

                        // Only the first table is read; a null data set or one with no tables
                        // leaves an empty dictionary.
                        var table = appSettingsDataSet?.Tables.Cast<DataTable>().FirstOrDefault();
                        if (table != null)
                        {
                            foreach (DataRow row in table.Rows)
                            {
                                var key = row["fldKey"] as string;
                                var value = row["fldValue"] as string;
                                // Indexer assignment lets a repeated key keep the last row's value
                                // instead of throwing. A cell that is not a string becomes null
                                // through the as-cast.
                                dictKeyValues[key] = value;
                            }
                        }

                        // The finished dictionary is swapped in whole, so readers see either the
                        // old map or the new one, never a half-filled one.
                        keyValues = dictKeyValues;
                    }
                }
            }
        }

        private bool ShouldRefreshCache(DataSet currentDataSet)
        {
            // Change is detected by object identity only, so a data set changed in place and
            // returned again is not reloaded.
            return !ReferenceEquals(currentDataSet, appSettingsDataSet) || keyValues == null;
        }
    }
}
