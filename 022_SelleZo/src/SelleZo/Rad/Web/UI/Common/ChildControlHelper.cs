using System.Web.UI;

namespace SelleZo.Rad.Web.UI
{
    internal static class ChildControlHelper
    {
        /// <summary>
        /// Finds a control by ID in the naming containers from the start control up to the page,
        /// skipping the branch already searched.
        /// </summary>
        public static Control FindControlRecursive(Control start, string id, Control skip)
        {
            for (Control container = start; container != null; container = container.NamingContainer)
            {
                Control found = container.FindControl(id);
                if (found != null && found != skip)
                {
                    return found;
                }
                if (container.NamingContainer == container)
                {
                    break;
                }
            }
            return null;
        }
    }
}
