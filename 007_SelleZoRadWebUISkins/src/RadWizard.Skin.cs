namespace SelleZo.Rad.Web.UI.Skins
{
    // Each attribute registers one skin under the "Wizard" key for the RadWizard control type in
    // SelleZo.Rad.Web.UI. The 21 names are the same set used by the tree list, tree map, tree view
    // and window files. This class has no members and exists only to carry the attributes.
    [EmbeddedSkin("Wizard", "Black", typeof(SelleZo.Rad.Web.UI.RadWizard))]
    [EmbeddedSkin("Wizard", "BlackMetroTouch", typeof(SelleZo.Rad.Web.UI.RadWizard))]
    [EmbeddedSkin("Wizard", "Bootstrap", typeof(SelleZo.Rad.Web.UI.RadWizard))]
    [EmbeddedSkin("Wizard", "Glow", typeof(SelleZo.Rad.Web.UI.RadWizard))]
    [EmbeddedSkin("Wizard", "Material", typeof(SelleZo.Rad.Web.UI.RadWizard))]
    [EmbeddedSkin("Wizard", "Metro", typeof(SelleZo.Rad.Web.UI.RadWizard))]
    [EmbeddedSkin("Wizard", "MetroTouch", typeof(SelleZo.Rad.Web.UI.RadWizard))]
    [EmbeddedSkin("Wizard", "Office2007", typeof(SelleZo.Rad.Web.UI.RadWizard))]
    [EmbeddedSkin("Wizard", "Office2010Black", typeof(SelleZo.Rad.Web.UI.RadWizard))]
    [EmbeddedSkin("Wizard", "Office2010Blue", typeof(SelleZo.Rad.Web.UI.RadWizard))]
    [EmbeddedSkin("Wizard", "Office2010Silver", typeof(SelleZo.Rad.Web.UI.RadWizard))]
    [EmbeddedSkin("Wizard", "Outlook", typeof(SelleZo.Rad.Web.UI.RadWizard))]
    [EmbeddedSkin("Wizard", "Silk", typeof(SelleZo.Rad.Web.UI.RadWizard))]
    [EmbeddedSkin("Wizard", "Simple", typeof(SelleZo.Rad.Web.UI.RadWizard))]
    [EmbeddedSkin("Wizard", "Sunset", typeof(SelleZo.Rad.Web.UI.RadWizard))]
    [EmbeddedSkin("Wizard", "Telerik", typeof(SelleZo.Rad.Web.UI.RadWizard))]
    [EmbeddedSkin("Wizard", "Vista", typeof(SelleZo.Rad.Web.UI.RadWizard))]
    [EmbeddedSkin("Wizard", "Web20", typeof(SelleZo.Rad.Web.UI.RadWizard))]
    [EmbeddedSkin("Wizard", "WebBlue", typeof(SelleZo.Rad.Web.UI.RadWizard))]
    [EmbeddedSkin("Wizard", "Windows7", typeof(SelleZo.Rad.Web.UI.RadWizard))]
    [EmbeddedSkin("Wizard", "Sequence8", typeof(SelleZo.Rad.Web.UI.RadWizard))]
    public class RadWizard
    {
    }
}
