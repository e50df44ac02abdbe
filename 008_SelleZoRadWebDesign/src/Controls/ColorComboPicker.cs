using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// A combo box of the gauge wizard that picks a color: the list holds the named web colors and
    /// a color can be typed in HTML form. <see cref="Color"/> is the chosen color as HTML text
    /// ("" for none).
    /// </summary>
    public class ColorComboPicker : ComboBox
    {
        /// <summary>The control whose color is picked (set by the wizard page).</summary>
        public IComponent component;

        public ColorComboPicker()
        {
            DropDownStyle = ComboBoxStyle.DropDown;
            foreach (KnownColor known in Enum.GetValues(typeof(KnownColor)))
            {
                Color color = System.Drawing.Color.FromKnownColor(known);
                if (!color.IsSystemColor)
                {
                    Items.Add(color.Name);
                }
            }
        }

        [DefaultValue("")]
        public string Color
        {
            get { return Text ?? string.Empty; }
            set { Text = value ?? string.Empty; }
        }
    }
}
