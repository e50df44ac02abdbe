namespace SelleZo.Rad.Web.UI
{
    /// <summary>A control whose data a RadFilter can filter.</summary>
    public interface IRadFilterableContainer
    {
    }

    /// <summary>A control whose texts come from its Localization.</summary>
    public interface ILocalizableControl
    {
    }
}
