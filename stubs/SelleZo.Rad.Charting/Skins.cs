// Stand-in for the charting library's skins and palettes (SelleZo.Rad.Charting.Styles.Skins,
// .Providers, SelleZo.Rad.Charting): the names of the built-in chart skins, the built-in palettes and a
// chart's own palettes, as 008's chart wizard and palette editor list them.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;

namespace SelleZo.Rad.Charting.Styles.Skins
{
    public static class ChartSkin
    {
        /// <summary>True for the "no skin" name (empty).</summary>
        public static bool IsEmpty(string skinName)
        {
            return string.IsNullOrEmpty(skinName);
        }
    }
}

namespace SelleZo.Rad.Charting.Providers
{
    /// <summary>The built-in chart skins, by name; the first entry is the empty name (no skin).</summary>
    public class ChartSkinsCollection
    {
        private static readonly string[] Names =
        {
            string.Empty, "Black", "BlackMetroTouch", "Bootstrap", "Glow", "Material", "Metro", "MetroTouch",
            "Office2007", "Office2010Black", "Office2010Blue", "Office2010Silver", "Outlook", "Silk", "Simple",
            "Sunset", "Telerik", "Vista", "Web20", "WebBlue", "Windows7", "Sequence8"
        };

        public List<string> GetNames()
        {
            return new List<string>(Names);
        }
    }
}

namespace SelleZo.Rad.Charting
{
    /// <summary>A named list of colours the series take in turn.</summary>
    public class Palette
    {
        public Palette()
        {
        }

        public Palette(string name, params Color[] colors)
        {
            Name = name;
            Colors.AddRange(colors);
        }

        public string Name { get; set; } = string.Empty;

        public List<Color> Colors { get; } = new List<Color>();

        public override string ToString()
        {
            return Name;
        }
    }

    public class CustomPalettesCollection : Collection<Palette>
    {
    }

    /// <summary>The built-in palettes.</summary>
    public static class PalettesCollection
    {
        public static readonly ReadOnlyCollection<Palette> Palettes = new ReadOnlyCollection<Palette>(new[]
        {
            new Palette("Default", Color.SteelBlue, Color.Orange, Color.ForestGreen, Color.Firebrick, Color.MediumPurple),
            new Palette("Pastel", Color.LightSkyBlue, Color.PeachPuff, Color.PaleGreen, Color.LightPink, Color.Thistle),
            new Palette("Gray", Color.DimGray, Color.Gray, Color.DarkGray, Color.Silver, Color.LightGray)
        });
    }
}
