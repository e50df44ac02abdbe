/*
 * Loads dashboard themes from folders under a fixed virtual path, once, when the provider is
 * constructed. Each subfolder becomes a theme named after that folder. The JSON files in its
 * Visuals folder become skins, keyed by visual type and then by skin id. DataStreamTheme answers
 * skin lookups and falls back to the visual type's Default skin. Theme and type names are compared
 * ignoring case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelleZo.Sequence.Security;
using System.Web.Hosting;
using SelleZo.Sequence;
using System.IO;

namespace SelleZo.Sequence.DataStreams
{
    public interface IDataStreamThemeProvider
    {
        DataStreamTheme DefaultTheme { get; }

        DataStreamTheme GetDataStreamTheme(string themeName);
    }

    public sealed class DataStreamTheme
    {
        /// <summary>
        /// Maps visual type to skin id to raw JSON text. When built by
        /// FileSystemDataStreamThemeProvider, both levels ignore case.
        /// </summary>
        IDictionary<string, IDictionary<string, string>> visualSkins;

        internal DataStreamTheme(string name, IDictionary<string, IDictionary<string, string>> visualSkins)
        {
            this.Name = name;
            this.visualSkins = visualSkins;
        }

        public string Name { get; set; }

        /// <summary>
        /// A missing skin id falls back to Default; for example, asking Chart for an absent Dark
        /// skin returns Chart's Default text. A missing visual type throws KeyNotFoundException,
        /// and so does a type that has no Default skin.
        /// </summary>
        public string GetVisualSkin(string visualType, string skinId)
        {
            string value = null;
            if (!visualSkins[visualType].TryGetValue(skinId, out value))
            {
                return visualSkins[visualType]["Default"];
            }
            
            return value;
        }
    }

    sealed class FileSystemDataStreamThemeProvider : IDataStreamThemeProvider
    {
        static readonly string dataStreamThemesVirtualPath = @"~/Shared Resources/Components/DataStreams/Themes/";
        string path;
        Dictionary<string, DataStreamTheme> themes;
        
        public FileSystemDataStreamThemeProvider()
        {
            // The virtual path is mapped to a physical folder once for each provider.
            this.path = HostingEnvironment.MapPath(dataStreamThemesVirtualPath);
            this.themes = new Dictionary<string, DataStreamTheme>(StringComparer.OrdinalIgnoreCase);
            EnumerateThemes();
        }

        void EnumerateThemes()
        {
            // The file reads happen inside the scope returned by SecurityManager.RevertToSelf,
            // which is disposed once reading ends.
            using (SecurityManager.RevertToSelf())
            {
                DirectoryInfo themesDirectory = new DirectoryInfo(this.path);

                // With no themes folder the dictionary stays empty, and DefaultTheme then throws
                // KeyNotFoundException.
                if (!themesDirectory.Exists)
                {
                    return;
                }
                var themesSubDirectories = themesDirectory.GetDirectories();
                foreach (var themeDirectory in themesSubDirectories)
                {
                    var visuals = EnumerateVisualSkins(themeDirectory);
                    DataStreamTheme theme = new DataStreamTheme(themeDirectory.Name, visuals);
                    this.themes.Add(themeDirectory.Name, theme);
                }
            }
        }

        IDictionary<string, IDictionary<string, string>> EnumerateVisualSkins(DirectoryInfo themeDirectory)
        {
            // When the theme has no Visuals subfolder, it gets an empty skin map.
            var visualsDirectory = themeDirectory.GetDirectories("Visuals").FirstOrDefault();
            var visualSkins = new Dictionary<string, IDictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

            if (visualsDirectory != null)
            {
                foreach (var file in visualsDirectory.GetFiles("*.json"))
                {
                    string skinId = "Default";
                    // Names matched by *.json always contain a dot, so the visual type is the text
                    // before the first dot. Both Chart.json and Chart.Dark.json give Chart.
                    var visualType = file.Name.Substring(0, file.Name.IndexOf('.'));
                    if (!visualSkins.ContainsKey(visualType))
                    {
                        visualSkins.Add(visualType, new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase));
                    }

                    // The text after the type and its dot decides the skin id: json alone means
                    // Default, and Dark.json becomes Dark.
                    if (!file.Name.Substring(visualType.Length + 1).Equals("json", StringComparison.OrdinalIgnoreCase))
                    {
                        skinId = file.Name.Substring(visualType.Length + 1).Replace(".json", string.Empty);
                    }

                    using (var reader = file.OpenText())
                    {
                        // Add throws ArgumentException when two files map to the same type and
                        // skin, such as Chart.json next to Chart.Default.json.
                        visualSkins[visualType].Add(skinId, reader.ReadToEnd());
                    }
                }
            }
            return visualSkins;
        }

        DataStreamTheme IDataStreamThemeProvider.DefaultTheme
        {
            // Requires a theme folder named Default, matched in any case.
            get { return this.themes["Default"]; }
        }

        DataStreamTheme IDataStreamThemeProvider.GetDataStreamTheme(string themeName)
        {
            return this.themes[themeName];
        }
    }
}
