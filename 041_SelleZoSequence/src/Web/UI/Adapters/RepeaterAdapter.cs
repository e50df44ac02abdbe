/*
 * Adapts a Repeater, which has no modes or data keys. It exposes DataSourceID and DataSource. When
 * an ID is set, it also exposes the data source control that BoundControlHelper.FindControl
 * locates.
 */
namespace SelleZo.Sequence.Web.UI.Adapters
{
    using System.Web.UI;
    using System.Web.UI.WebControls;

    internal class RepeaterAdapter : BoundControlAdapter<Repeater>
    {
        public RepeaterAdapter(Repeater control)
            : base(control)
        {
        }

        public override string DataSourceId
        {
            get { return this.Control.DataSourceID; }
        }

        public override object DataSource
        {
            get { return this.Control.DataSource; }
        }

        /// <summary>
        /// Returns null when no DataSourceID is set, without searching.
        /// </summary>
        public override object DataSourceObject
        {
            get
            {
                var dataSourceId = this.DataSourceId;
                if (!string.IsNullOrEmpty(dataSourceId))
                {
                    return BoundControlHelper.FindControl(this.Control, dataSourceId);
                }

                return null;
            }
        }

        /// <summary>
        /// A new empty array is returned on each call.
        /// </summary>
        public override string[] DataKeyNames
        {
            get { return new string[0]; }
        }
    }
}
