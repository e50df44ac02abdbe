namespace SelleZo.Rad.Web.Design
{
    /// <summary>A smart-tag action list of a control bound to an OData source, naming that source's ID.</summary>
    public interface IODataActionList
    {
        string ODataSourceID { get; set; }
    }
}
