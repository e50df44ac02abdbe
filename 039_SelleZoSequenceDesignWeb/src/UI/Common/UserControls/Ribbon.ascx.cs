/*
 * Styles the ribbon header from two app settings: an environment label text and an optional color.
 * When the color is set, it is converted to a #RRGGBB value that tints the label and draws the
 * header's bottom border. Without a color the label is white and the header's attributes are left
 * as they are.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Resources;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using SelleZo.Sequence.Design.Utils;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web.Security;

namespace SelleZo.Sequence.Design.Web.UI.Common.UserControls
{
	public class Ribbon 
		: SequenceUserControl
	{
		protected override void OnPreRender(System.EventArgs e)
		{
			base.OnPreRender(e);
			DesignUtils.RegisterStyleSheet(Page, "dteRibbon", "~/Web/UI/Resources/Styles/Shell/dteRibbon.css");

			var divEnvironment = this.FindControl<HtmlGenericControl>("RibbonEnvironment");
			var divRibbonHeader = this.FindControl<HtmlGenericControl>("RibbonHeader");
			
			if (divEnvironment != null)
			{
				var environmentText = ConfigUtil.GetAppVariablesValue("Administration.Ribbon.EnvironmentText", null);
				var environmentColor = AntiXss.CssEncode(ConfigUtil.GetAppVariablesValue("Administration.Ribbon.EnvironmentColor", null));
				var color = "#fff";

				if (!string.IsNullOrWhiteSpace(environmentColor))
				{
					color = ConvertColor(environmentColor);
					divRibbonHeader.Attributes["Class"] = "RibbonHeader Environment";
					divRibbonHeader.Attributes.CssStyle["border-bottom-color"] = color;
				}

				divEnvironment.InnerText = environmentText;
				divEnvironment.Attributes.CssStyle["color"] = color;
			}
		}

		/// <summary>
		/// Accepts either a hex number or a known color name. For example, "FF8000" parses to
		/// 0xFF8000 and gives "#FF8000", while "Red" resolves by name to "#FF0000". The alpha byte
		/// is dropped, and an unknown name yields "#000000".
		/// </summary>
		private string ConvertColor(string color)
		{
			Color _color;
			var intValue = 0;

			if (Int32.TryParse(color, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out intValue))
			{
				_color = Color.FromArgb(intValue);
			}
			else
			{
				_color = Color.FromName(color);
			}

			return "#" + _color.R.ToString("X2") + _color.G.ToString("X2") + _color.B.ToString("X2"); 
		}
	}
}
