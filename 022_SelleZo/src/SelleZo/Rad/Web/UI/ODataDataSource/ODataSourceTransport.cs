using System;
using System.ComponentModel;

namespace SelleZo.Rad.Web.UI.ODataSource
{
    /// <summary>The format an OData service answers in.</summary>
    public enum ODataSourceResponseType
    {
        JSON,
        JSONP
    }

    /// <summary>How an OData data source reaches its service.</summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ODataSourceTransport
    {
        private readonly ODataSourceReadSettings read = new ODataSourceReadSettings();

        /// <summary>The request that reads the records.</summary>
        public ODataSourceReadSettings Read
        {
            get { return read; }
        }
    }

    /// <summary>The address of the service's read requests and the format of its answers.</summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ODataSourceReadSettings
    {
        public Uri Url { get; set; }

        public ODataSourceResponseType DataType { get; set; }
    }
}
