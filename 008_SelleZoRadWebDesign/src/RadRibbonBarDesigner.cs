/*
 * Design-time designer for RadRibbonBar. Initialize keeps the control, ActionLists adds the ribbon
 * action list to the base lists, and GetDesignTimeHtml draws a bordered one-cell table showing the
 * control's type name and ID in place of the ribbon itself.
 */
using System.ComponentModel.Design;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.Design;

using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
  public class RadRibbonBarDesigner : ControlDesigner 
  {
    private RadRibbonBar _ribbonBar;

    public RadRibbonBarDesigner()
    { }

    public override void Initialize( System.ComponentModel.IComponent component )
    {
      // Stored before base.Initialize so GetDesignTimeHtml always has the control to read.
      _ribbonBar = ( RadRibbonBar )component;
      base.Initialize( component );
    }

    public override DesignerActionListCollection ActionLists
    {
      get
      {
        DesignerActionListCollection actionLists = new DesignerActionListCollection();
        actionLists.AddRange( base.ActionLists );
        // A new action list is made on each read, bound to this designer.
        actionLists.Add( new RadRibbonBarActionList( this ) );
        return actionLists;
      }
    }

    public override string GetDesignTimeHtml()
    {
      // Type name becomes the bold title and the ID the subtitle.
      return GetContainerDesignTimeHtml( _ribbonBar.GetType().Name, _ribbonBar.ID, null, null );
    }

    public static string GetContainerDesignTimeHtml( string title, string subtitle, string content, string contentAttributes )
    {
      string contentAttributesTxt = string.Empty;
      string titleTxt = title;
      // For subtitle "RadRibbonBar1" this gives " - RadRibbonBar1"; a null or empty ID adds
      // nothing, leaving only the bold title.
      string subtitleTxt = !string.IsNullOrEmpty( subtitle ) ? string.Format( CultureInfo.InvariantCulture, " - {0}", subtitle ) : string.Empty;

      string contentTxt = string.Empty;

      // Invariant culture keeps the markup the same whatever the design machine's locale.
      return string.Format( CultureInfo.InvariantCulture,
                "<table style=\"border:1px solid #CCCCCC;\" cellspacing=\"0\" cellpadding=\"0\">\r\n" +
                "<tr>\r\n" +
                "<td nowrap style=\"font:messagebox;background-color:#ffffff;color:#444444;{0}background-position:bottom;background-repeat:repeat-x;padding:4px;\"><strong>{1}</strong>{2}</td>\r\n" +
                "</tr>{3}\r\n" +
                "</table>",
                contentAttributesTxt, titleTxt, subtitleTxt, contentTxt );
    }
  }
}
