using System.Text.RegularExpressions;
using System.Web.UI;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>
    /// Texts the grid shows. A text set in the grid's view state under "Localization_" + key
    /// wins; otherwise the key gives it: "AggregateFunctionSum" gives "Sum", "GreaterThanText"
    /// gives "Greater Than".
    /// </summary>
    public partial class GridLocalization
    {
        private readonly StateBag viewState;

        public GridLocalization(StateBag viewState)
        {
            this.viewState = viewState;
        }

        public string GetString(string key)
        {
            string name = key;
            if (name.StartsWith("AggregateFunction"))
            {
                name = name.Substring("AggregateFunction".Length);
            }
            if (name.EndsWith("Text") && name.Length > 4)
            {
                name = name.Substring(0, name.Length - 4);
            }
            return Regex.Replace(name, "(?<=[a-z])(?=[A-Z])", " ");
        }

        public string GetStringFromViewState(string key)
        {
            return (string)viewState["Localization_" + key] ?? GetString(key);
        }
    }
}
