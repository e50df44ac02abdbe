namespace SelleZo.Rad.Web.UI
{
    /// <summary>Which parts of an organisational chart are loaded when expanded.</summary>
    public enum OrgChartLoadOnDemand
    {
    }
}
