/*
 * Holds the name of one control type listed in a ControlTypesCollection.
 */
namespace SelleZo.Rad.Web.UI
    {
    public class ControlType
        {
        public string Name { get; set; }
        }
    }
