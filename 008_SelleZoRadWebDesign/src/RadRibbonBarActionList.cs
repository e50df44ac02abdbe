/*
 * Supplies the RadRibbonBar smart-tag panel, putting two property items ahead of the base list's
 * items. The properties read straight from the control, and their setters go through the control's
 * property descriptors, so the design host sees each change as a normal property edit.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Web.UI.Design;

namespace SelleZo.Rad.Web.Design
{
  internal class RadRibbonBarActionList : RadWebControlDesignerActionList 
  {
    private RadRibbonBarDesigner _designer;
    
    public RadRibbonBarActionList( RadRibbonBarDesigner designer ) : base( designer, designer.Component )
    {
      _designer = designer;
    }

    public override DesignerActionItemCollection GetSortedActionItems()
    {
      // Builds a new collection on each call, so it always reflects the current base items.
      return ActionItems;
    }

    protected override string ProductName
    {
      get
      {
        return "RibbonBar";
      }
    }

    #region ActionItems

    protected DesignerActionItemCollection ActionItems
    {
      get
      {
        DesignerActionItemCollection items = new DesignerActionItemCollection();
        
        // Each item binds by name to a public property of this class, so these strings must match
        // EnableQuickAccessToolbar and SelectedTabIndex below.
        items.Add( new DesignerActionPropertyItem( "EnableQuickAccessToolbar", "EnableQuickAccessToolbar" ) );
        items.Add( new DesignerActionPropertyItem( "SelectedTabIndex", "SelectedTabIndex" ) );

        // Base items are appended after the ribbon-specific ones, which keeps the two ribbon
        // properties at the top.
        CopyActionItemsTo( base.GetSortedActionItems(), items );
        return items;
      }
    }

    public bool EnableQuickAccessToolbar
    {
      get
      {
        return RibbonBar.EnableQuickAccessToolbar;
      }
      set
      {
        TypeDescriptor.GetProperties( RibbonBar )[ "EnableQuickAccessToolbar" ].SetValue( RibbonBar, value );
      }
    }

    public int SelectedTabIndex
    {
      get
      {
        return RibbonBar.SelectedTabIndex;
      }
      set
      {
        TypeDescriptor.GetProperties( RibbonBar )[ "SelectedTabIndex" ].SetValue( RibbonBar, value );
      }
    }
    #endregion

   public UI.RadRibbonBar RibbonBar
    {
      get
      {
        // Throws if the designed component is not a RadRibbonBar.
        return ( UI.RadRibbonBar )Component;
      }
    }

  }
}
