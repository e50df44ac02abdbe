/*
 * Builds and names the pieces of a new data stream at design time, and resolves authorization
 * policies from a configuration file. CreateDataStream assembles a stream with one default column
 * chart visual, one dashboard holding a tile for it, one "Default" entity-model data source and
 * one authorization policy. The naming helpers derive the next free name by scanning existing
 * names for a numeric tail and adding one. Policy lookups go through
 * DataStreamsAuthorizationConfiguration, which reads appSettings in
 * DataStreamsAuthorization.config to map a policy name to a type name.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using SelleZo.Sequence.Data.Modeling.Design;
using SelleZo.Sequence.DataStreams.ComponentModel;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Security;
using System.Configuration;
using System.Web.Hosting;

namespace SelleZo.Sequence.DataStreams.Design.Utils
{
    internal static class DataStreamDesignUtil
    {
        /// <summary>
        /// Both extra arguments are null, so the stream gets the "Default" container and a
        /// role-based policy.
        /// </summary>
        internal static DataStream CreateDataStream(string name, string alias, string description, IServiceProvider provider)
        {
            return CreateDataStream(name, alias, description, null, null, provider);
        }

        /// <summary>
        /// Order matters: the visual is created and added before the dashboard so that the tile can
        /// point at it, and each name is computed before its item is added. With no prior visuals
        /// or dashboards, the visual becomes "Column2DChart1" and the dashboard takes the stream's
        /// own name.
        /// </summary>
        internal static DataStream CreateDataStream(string name, string alias, string description, string container, string policy, IServiceProvider provider)
        {
            DataStream dataStream = new DataStream
            {
                Name = name,
                Alias = alias,
                Description = description,
                Container = container ?? "Default"
            };

            Visual defaultVisual = CreateDefaultVisual(dataStream);
            dataStream.Visuals.Add(defaultVisual);

            Dashboard defaultDashboard = CreateDefaultDashboard(dataStream, defaultVisual);
            dataStream.Dashboards.Add(defaultDashboard);

            EntityModelDataSource dataSource = CreateDefaultDataSource(provider);
            dataStream.DataSources.Add(dataSource);

            // A null policy name gets a role-based policy; otherwise the policy type is looked up by
            // name in the authorization config. A policy name with
            // no entry there throws, and an entry naming a type that cannot be loaded adds null to
            // the collection.
            AuthorizationPolicy authorizationPolicy = policy == null
                ? CreateDefaultAuthorizationPolicy(dataStream)
                : GetAuthorizationPolicy(name, policy);
            dataStream.AuthorizationPolicies.Add(authorizationPolicy);

            return dataStream;
        }

        /// <summary>
        /// Names the policy after the data stream; no other property is set here.
        /// </summary>
        private static AuthorizationPolicy CreateDefaultAuthorizationPolicy(DataStream dataStream)
        {
            RoleBasedAuthorizationPolicy roleBasedAuthorizationPolicy = new RoleBasedAuthorizationPolicy
            {
                Name = dataStream.Name,
            };

            return roleBasedAuthorizationPolicy;
        }

        /// <summary>
        /// The prefix is the type name minus a trailing "Visual" (compared ignoring case), or empty
        /// when the type is null or lacks that ending. The suffix is one more than the largest
        /// integer tail among visuals whose names start with the prefix, and a non-numeric tail
        /// counts as 0. For example, PieChartVisual with visuals "PieChart1", "PieChart3" and
        /// "PieChartX" gives "PieChart4". With an empty prefix, only all-digit names count.
        /// </summary>
        internal static string GetNewVisualName(DataStream dataStream, Type visualType)
        {
            string namePrefix = string.Empty;
            int nameSuffix = 0;

            if (visualType != null)
            {
                string typeName = visualType.Name;
                if (typeName.EndsWith(visualNameSuffix, StringComparison.InvariantCultureIgnoreCase))
                {
                    namePrefix = typeName.Substring(0, typeName.Length - visualNameSuffix.Length);
                }
            }

            // Guards Max, which throws on an empty sequence. With no visuals, the result is the
            // prefix followed by "1".
            if (dataStream.Visuals.Count > 0)
            {
                nameSuffix = dataStream.Visuals.Select(v =>
                {
                    if (!string.IsNullOrEmpty(v.Name) && v.Name.StartsWith(namePrefix, StringComparison.InvariantCultureIgnoreCase))
                    {
                        string visualNameSuffixValue = v.Name.Substring(namePrefix.Length);

                        int existingSuffix;
                        if (Int32.TryParse(visualNameSuffixValue, out existingSuffix))
                        {
                            return existingSuffix;
                        }
                    }

                    return 0;
                }).Max();
            }

            return namePrefix + (++nameSuffix).ToString(System.Globalization.CultureInfo.InstalledUICulture);
        }

        /// <summary>
        /// Copies SizeX and SizeY from the first VisualMetadataAttribute found on the type or its
        /// bases. A type without that attribute leaves the tile's size untouched.
        /// </summary>
        internal static void SetVisualDefaultSize(Tile tile, Type visualType)
        {
            VisualMetadataAttribute metadata = visualType.GetCustomAttributes(typeof(VisualMetadataAttribute), true)
                .Cast<VisualMetadataAttribute>()
                .FirstOrDefault();

            if (metadata != null)
            {
                tile.SizeX = metadata.SizeX;
                tile.SizeY = metadata.SizeY;
            }
        }

        /// <summary>
        /// The first dashboard takes the bare stream name. Later dashboards append one more than
        /// the highest numeric tail among names that start with it, matched ignoring case. For
        /// example, stream "Sales" with a dashboard named "Sales" gives "Sales1", because the empty
        /// tail fails to parse and counts as 0; the next call gives "Sales2".
        /// </summary>
        internal static string GetNewDashboardName(DataStream dataStream)
        {
            string dashboardNamePrefix = dataStream.Name;
            int dashboardNameSuffix = 0;

            if (dataStream.Dashboards.Count > 0)
            {
                dashboardNameSuffix = dataStream.Dashboards.Select(d =>
                {
                    if (!String.IsNullOrEmpty(d.Name) && d.Name.StartsWith(dashboardNamePrefix, StringComparison.InvariantCultureIgnoreCase))
                    {
                        string dashboardNameSuffixValue = d.Name.Substring(dashboardNamePrefix.Length);

                        int existingSuffix;
                        if (Int32.TryParse(dashboardNameSuffixValue, out existingSuffix))
                        {
                            return existingSuffix;
                        }
                    }

                    return 0;

                }).Max();

                return dashboardNamePrefix + (++dashboardNameSuffix).ToString(System.Globalization.CultureInfo.InstalledUICulture);
            }

            return dashboardNamePrefix;
        }

        /// <summary>
        /// Points the tile at existingVisualId unless that is Guid.Empty, in which case it uses the
        /// visual's own id. Order is the current tile count, so the tile falls last once the caller
        /// adds it; this method does not add it.
        /// </summary>
        internal static Tile CreateDashboardVisualTile(Dashboard dashboard, Visual visual, Guid existingVisualId)
        {
            Tile dashVisualTile = new Tile
            {
                Name = visual.Name,
                Visual = existingVisualId == Guid.Empty ? visual.Id : existingVisualId,
                Order = dashboard.Tiles.Count,
            };

            SetVisualDefaultSize(dashVisualTile, visual.GetType());

            return dashVisualTile;
        }

        /// <summary>
        /// Requires a Visual type with a public parameterless constructor. The name is computed
        /// from the stream's current visuals, but the visual is not added, so two calls made before
        /// adding get the same name.
        /// </summary>
        internal static Visual CreateVisual(DataStream dataStream, Type visualType)
        {
            if (!typeof(Visual).IsAssignableFrom(visualType))
            {
                throw new InvalidOperationException("The supplied type is not a valid Visual type");
            }

            Visual visual = (Visual)Activator.CreateInstance(visualType);

            // Always get new default name for the visual
            visual.Title = visual.Name = GetNewVisualName(dataStream, visualType);

            return visual;
        }

        /// <summary>
        /// Returns null when Type.GetType cannot resolve the configured type name. Otherwise it
        /// creates the type and names the policy after the stream.
        /// </summary>
        internal static AuthorizationPolicy GetAuthorizationPolicy(string datastreamName, string policyName)
        {
            Type policyType = Type.GetType(GetAuthorizationPolicyTypeName(policyName));
            AuthorizationPolicy authorizationPolicy = null;

            if (policyType != null)
            {
                authorizationPolicy = Activator.CreateInstance(policyType) as AuthorizationPolicy;
                authorizationPolicy.Name = datastreamName;
            }

            return authorizationPolicy;
        }

        /// <summary>
        /// Returns the class name of the first policy, or null for an empty collection; later
        /// policies are ignored.
        /// </summary>
        internal static string GetAuthorizationPolicyItemName(AuthorizationPolicyCollection authorizations)
        {
            string policy = null;

            if (authorizations.Count > 0)
            {
                policy = authorizations[0].GetType()?.Name;
            }

            return policy;
        }

        /// <summary>
        /// Opens the configuration file anew on each call and returns the appSettings value stored
        /// under the policy name.
        /// </summary>
        private static string GetAuthorizationPolicyTypeName(string policyName)
        {
            DataStreamsAuthorizationConfiguration config = new DataStreamsAuthorizationConfiguration();
            return config.AppSettingsConfig.Settings[policyName].Value;
        }

        /// <summary>
        /// True only when the entry for "OpsManagerRoleAuthorizationPolicy" names a type that
        /// Type.GetType can load. The entry itself must exist.
        /// </summary>
        internal static bool IsHotOperationsInstalled()
        {
            return Type.GetType(GetAuthorizationPolicyTypeName("OpsManagerRoleAuthorizationPolicy")) != null;
        }

        /// <summary>
        /// The default visual is a Column2DChartVisual, named the same way as any new visual of
        /// that type.
        /// </summary>
        private static Visual CreateDefaultVisual(DataStream dataStream)
        {
            Visual visual = new Column2DChartVisual();

            // Always get new default name for the visual
            visual.Name = visual.Title = GetNewVisualName(dataStream, visual.GetType());

            return visual;
        }

        private static EntityModelDataSource CreateDefaultDataSource(IServiceProvider provider)
        {
            EntityModelDataSource dataSource = new EntityModelDataSource();
            dataSource.Name = "Default";

            // New model
            DataStreamEntityDataModel model = new DataStreamEntityDataModel();

            // The factory writes XML for the new model, and that XML is stored back on the same
            // model as its fragment.
            DesigntimeEntityModelFactory factory = new DesigntimeEntityModelFactory(model, provider);

            StringBuilder entityModelXml = new StringBuilder();
            // The writer is disposed before the builder is read, so all buffered XML reaches the
            // builder.
            using (XmlWriter writer = XmlWriter.Create(entityModelXml))
            {
                factory.WriteTo(writer);
            }

            model.EntityModelFragment = entityModelXml.ToString();

            dataSource.DataModel = model;

            return dataSource;
        }

        /// <summary>
        /// The name is taken before the dashboard joins the stream. The tile's order comes from the
        /// dashboard's tile count before the tile is added.
        /// </summary>
        private static Dashboard CreateDefaultDashboard(DataStream dataStream, Visual newVisual)
        {
            Dashboard dashboard = new Dashboard
            {
                Name = GetNewDashboardName(dataStream),
            };

            Tile tile = CreateDashboardVisualTile(dashboard, newVisual, Guid.Empty);

            dashboard.Tiles.Add(tile);

            return dashboard;
        }

        private static string visualNameSuffix = "Visual";
    }

    /// <summary>
    /// Wraps the DataStreamsAuthorization.config file, which is loaded once when the object is
    /// constructed. AppSettingsConfig reads its appSettings section.
    /// </summary>
    public class DataStreamsAuthorizationConfiguration
    {
        private System.Configuration.Configuration config;

        public AppSettingsSection AppSettingsConfig
        {
            get
            {
                return config.AppSettings;
            }
        }

        public DataStreamsAuthorizationConfiguration()
        {
            config = LoadConfiguration();
        }

        /// <summary>
        /// Failures while mapping or opening the file are traced and rethrown, so construction
        /// fails rather than leaving config null.
        /// </summary>
        private static System.Configuration.Configuration LoadConfiguration()
        {
            System.Configuration.Configuration configuration = null;

            try
            {
                ExeConfigurationFileMap exeConfigurationFileMap = new ExeConfigurationFileMap
                {
                    ExeConfigFilename = GetConfigurationPhysicalPath(),
                };

                configuration = ConfigurationManager.OpenMappedExeConfiguration(exeConfigurationFileMap, ConfigurationUserLevel.None);
                configuration.NamespaceDeclared = true;
            }
            catch (Exception ex)
            {
                DiagnosticUtility.Runtime.TraceErrorData(ex);

                throw;
            }

            return configuration;
        }

        protected static string GetConfigurationPhysicalPath()
        {
            // Maps the virtual Config folder to a physical path and appends the file name.
            return HostingEnvironment.MapPath("~/Shared Resources/Components/DataStreams/Config/") + "DataStreamsAuthorization.config";
        }
    }
}
