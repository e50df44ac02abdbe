namespace SelleZo.Rad.Web.UI.Skins
{
    /// <summary>
    /// Registers the themes under the control name "ListBox", with the list box control as the owning type.
    /// Each theme name pairs with "ListBox" to key one stylesheet lookup. The theme names use the
    /// same spelling as the other controls, so the theme a page chooses for other controls can also
    /// be applied to the list box.
    /// </summary>
    [EmbeddedSkin("ListBox", "Black", typeof(SelleZo.Rad.Web.UI.RadListBox))]
    [EmbeddedSkin("ListBox", "BlackMetroTouch", typeof(SelleZo.Rad.Web.UI.RadListBox))]
    [EmbeddedSkin("ListBox", "Bootstrap", typeof(SelleZo.Rad.Web.UI.RadListBox))]
    [EmbeddedSkin("ListBox", "Glow", typeof(SelleZo.Rad.Web.UI.RadListBox))]
    [EmbeddedSkin("ListBox", "Material", typeof(SelleZo.Rad.Web.UI.RadListBox))]
    [EmbeddedSkin("ListBox", "Metro", typeof(SelleZo.Rad.Web.UI.RadListBox))]
    [EmbeddedSkin("ListBox", "MetroTouch", typeof(SelleZo.Rad.Web.UI.RadListBox))]
	[EmbeddedSkin("ListBox", "Office2007", typeof(SelleZo.Rad.Web.UI.RadListBox))]
	[EmbeddedSkin("ListBox", "Office2010Black", typeof(SelleZo.Rad.Web.UI.RadListBox))]
    [EmbeddedSkin("ListBox", "Office2010Black", typeof(SelleZo.Rad.Web.UI.RadListBox))]
    [EmbeddedSkin("ListBox", "Office2010Blue", typeof(SelleZo.Rad.Web.UI.RadListBox))]
    [EmbeddedSkin("ListBox", "Office2010Silver", typeof(SelleZo.Rad.Web.UI.RadListBox))]
    [EmbeddedSkin("ListBox", "Outlook", typeof(SelleZo.Rad.Web.UI.RadListBox))]
    [EmbeddedSkin("ListBox", "Silk", typeof(SelleZo.Rad.Web.UI.RadListBox))]
    [EmbeddedSkin("ListBox", "Simple", typeof(SelleZo.Rad.Web.UI.RadListBox))]
    [EmbeddedSkin("ListBox", "Sunset", typeof(SelleZo.Rad.Web.UI.RadListBox))]
    [EmbeddedSkin("ListBox", "Telerik", typeof(SelleZo.Rad.Web.UI.RadListBox))]
    [EmbeddedSkin("ListBox", "Vista", typeof(SelleZo.Rad.Web.UI.RadListBox))]
    [EmbeddedSkin("ListBox", "Web20", typeof(SelleZo.Rad.Web.UI.RadListBox))]
    [EmbeddedSkin("ListBox", "WebBlue", typeof(SelleZo.Rad.Web.UI.RadListBox))]
    [EmbeddedSkin("ListBox", "Windows7", typeof(SelleZo.Rad.Web.UI.RadListBox))]
    [EmbeddedSkin("ListBox", "Sequence8", typeof(SelleZo.Rad.Web.UI.RadListBox))]
    public class RadListBox
    {
    }
}
