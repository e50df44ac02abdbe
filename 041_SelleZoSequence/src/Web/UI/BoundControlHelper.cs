/*
 * Finds a control by ID by searching the given control's naming containers from the nearest
 * outward; a page passed in is searched directly.
 */
using System.Web.UI;

namespace SelleZo.Sequence.Web.UI
{
	/// <summary>
	/// This class mimics the <b>System.Web.UI.Util</b> class.
	/// </summary>
	internal static class BoundControlHelper
	{
		internal static Control FindControl(Control control, string controlID)
		{
			Control namingContainer = control;
			Control foundControl = null;

			if (control != control.Page)
			{
				while (namingContainer != null)
				{
					namingContainer = namingContainer.NamingContainer;
					if (namingContainer != null)
					{
						foundControl = namingContainer.FindControl(controlID);
					}

					// Stops at the first match or at the page; a null naming container ends the
					// loop and null is returned.
					if ((foundControl != null) || (namingContainer == control.Page))
					{
						break;
					}
				}
			}
			else
			{
				return control.FindControl(controlID);
			}

			return foundControl;
		}
	}
}
