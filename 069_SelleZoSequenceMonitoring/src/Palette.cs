using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace SelleZo.Sequence.Monitoring
{
    /// <summary>
    /// A named list of the colours charts draw their series in. <see cref="ColorList"/> holds the
    /// colours as hexadecimal RGB values separated by commas (e.g. "FF0000,00FF00").
    /// </summary>
    [Serializable]
    public class Palette
    {
        /// <summary>
        /// The colours every chart falls back to after those of its own palette (chosen here:
        /// the code names none).
        /// </summary>
        public static readonly Palette Default = new Palette(Guid.Empty, "Default", string.Empty,
            "1F77B4,FF7F0E,2CA02C,D62728,9467BD,8C564B,E377C2,7F7F7F,BCBD22,17BECF");

        public Palette()
            : this(Guid.NewGuid(), string.Empty, string.Empty, string.Empty)
        {
        }

        public Palette(Guid id, string name, string description, string colorList)
        {
            Id = id;
            Name = name;
            Description = description;
            ColorList = colorList;
        }

        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string ColorList { get; set; }

        public List<Color> GetColors()
        {
            return (ColorList ?? string.Empty)
                .Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(c => ColorTranslator.FromHtml("#" + c.Trim().TrimStart('#')))
                .ToList();
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
