/*
 * Extends the grid web part with a per-user switch that controls whether users may filter the
 * grid. The switch is copied onto the FilterableGridControl after all grid settings are applied.
 */
using System;
using System.Web.UI.WebControls.WebParts;
using System.Web.Script.Serialization;

using SelleZo.Sequence.Controls;
using SelleZo.Sequence.Flowtime.Controls;

namespace SelleZo.Sequence.Flowtime.SharePoint
{
    public abstract class FilterableGridWebPart<T> : GridWebPart<T> where T:FilterableGridControl
    {
        /// <summary>
        /// Defaults to true. User scope lets each person keep their own value.
        /// </summary>
        private bool filterable = true;
        [WebBrowsable(false)]
        [Personalizable(PersonalizationScope.User)]
        public bool UserFilterable
        {
            get { return this.filterable; }
            set { this.filterable = value; }
        }
        
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            if (Control != null)
            {
                Control.UserFilterable = this.UserFilterable;
            }
        }
    }
}
