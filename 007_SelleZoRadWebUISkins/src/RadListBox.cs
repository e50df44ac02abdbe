namespace SelleZo.Rad.Web.UI.Skins
{
    /// <summary>
    /// Registers the themes under the control name "ListBox", with this class as the owning type.
    /// Each theme name pairs with "ListBox" to key one stylesheet lookup. The theme names use the
    /// same spelling as the other controls, so the theme a page chooses for other controls can also
    /// be applied to the list box.
    /// </summary>
    [EmbeddedSkin("ListBox", "Black", typeof(RadListBox))]
    [EmbeddedSkin("ListBox", "BlackMetroTouch", typeof(RadListBox))]
    [EmbeddedSkin("ListBox", "Bootstrap", typeof(RadListBox))]
    [EmbeddedSkin("ListBox", "Glow", typeof(RadListBox))]
    [EmbeddedSkin("ListBox", "Material", typeof(RadListBox))]
    [EmbeddedSkin("ListBox", "Metro", typeof(RadListBox))]
    [EmbeddedSkin("ListBox", "MetroTouch", typeof(RadListBox))]
	[EmbeddedSkin("ListBox", "Office2007", typeof(RadListBox))]
	[EmbeddedSkin("ListBox", "Office2010Black", typeof(RadListBox))]
    [EmbeddedSkin("ListBox", "Office2010Black", typeof(RadListBox))]
    [EmbeddedSkin("ListBox", "Office2010Blue", typeof(RadListBox))]
    [EmbeddedSkin("ListBox", "Office2010Silver", typeof(RadListBox))]
    [EmbeddedSkin("ListBox", "Outlook", typeof(RadListBox))]
    [EmbeddedSkin("ListBox", "Silk", typeof(RadListBox))]
    [EmbeddedSkin("ListBox", "Simple", typeof(RadListBox))]
    [EmbeddedSkin("ListBox", "Sunset", typeof(RadListBox))]
    [EmbeddedSkin("ListBox", "Telerik", typeof(RadListBox))]
    [EmbeddedSkin("ListBox", "Vista", typeof(RadListBox))]
    [EmbeddedSkin("ListBox", "Web20", typeof(RadListBox))]
    [EmbeddedSkin("ListBox", "WebBlue", typeof(RadListBox))]
    [EmbeddedSkin("ListBox", "Windows7", typeof(RadListBox))]
    [EmbeddedSkin("ListBox", "Sequence8", typeof(RadListBox))]
    public class RadListBox
    {
    }
}
