/*
 * Keeps a process-wide, case-insensitive map from invariant names to visualizer service provider
 * factories, and every read and write takes the same lock. Register replaces any existing entry.
 * LoadConfiguration only adds names that are not yet registered, so factories registered by code
 * win over configured ones.
 */
using System;
using System.Collections.Generic;
using System.Configuration;

namespace SelleZo.Sequence.DebuggerVisualizers
{
    /// <summary>
    /// The visualizer service provider factories by invariant name. A factory is registered by code,
    /// or in the application's appSettings as "DebuggerVisualizers.Factory.&lt;name&gt;" = its
    /// assembly-qualified type (a key chosen here), read by <see cref="WebVisualizerHost.EnsureConfiguration"/>.
    /// </summary>
    public static class VisualizerServiceProviderFactories
    {
        internal const string AppSettingsPrefix = "DebuggerVisualizers.Factory.";

        private static readonly Dictionary<string, IVisualizerServiceProviderFactory> factories =
            new Dictionary<string, IVisualizerServiceProviderFactory>(StringComparer.OrdinalIgnoreCase);

        public static void Register(string invariantName, IVisualizerServiceProviderFactory factory)
        {
            lock (factories)
            {
                // The last registration for a name wins, and names that differ only in case share
                // one entry.
                factories[invariantName] = factory;
            }
        }

        public static IVisualizerServiceProviderFactory GetFactory(string invariantName)
        {
            // A null or empty name resolves to no factory instead of throwing.
            if (string.IsNullOrEmpty(invariantName))
                return null;

            lock (factories)
            {
                IVisualizerServiceProviderFactory factory;
                return factories.TryGetValue(invariantName, out factory) ? factory : null;
            }
        }

        internal static void LoadConfiguration()
        {
            foreach (string key in ConfigurationManager.AppSettings.AllKeys)
            {
                if (key.StartsWith(AppSettingsPrefix, StringComparison.OrdinalIgnoreCase))
                {
                    // For example, key "DebuggerVisualizers.Factory.Sql" gives name "Sql"; the
                    // prefix match ignores case.
                    string name = key.Substring(AppSettingsPrefix.Length);
                    if (GetFactory(name) == null)
                    {
                        // A type name that can't be resolved throws here because throwOnError is
                        // true. A type that doesn't implement the interface fails at the cast.
                        Type type = Type.GetType(ConfigurationManager.AppSettings[key], true);
                        Register(name, (IVisualizerServiceProviderFactory)Activator.CreateInstance(type));
                    }
                }
            }
        }
    }
}
