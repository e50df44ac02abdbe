namespace SelleZo.Rad.Web.UI
{
    /// <summary>The control a drop-down column edits its value with.</summary>
    public enum GridDropDownColumnControlType
    {
        RadComboBox,
        DropDownList
    }
}
