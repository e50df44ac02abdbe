/*
 * Holds at most one view control at a time as a named region, reached only through the explicit
 * IRegion members. The optional contentId gives each added view a fixed ID.
 */
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Client.UI;

namespace SelleZo.Sequence.Client.Web.UI.Controls
{
    public class SingleViewRegionControl : PlaceHolder, IRegion
    {
        private string contentId;
        
        private string name;

        public SingleViewRegionControl(string name)
        {
            this.name = name;
        }
        
        public SingleViewRegionControl(string name, string contentId)
        {
            this.name = name;
            this.contentId = contentId;
        }

        string IRegion.Name
        {
            get
            {
                return name;
            }
        }

        /// <summary>
        /// Clearing first means that adding replaces the current view. A null view leaves the
        /// region empty, and a view that is not a Control throws InvalidCastException.
        /// </summary>
        void IRegion.Add(object view)
        {
            this.Controls.Clear();

            Control control = (Control)view;

            if (control != null)
            {
                if (!string.IsNullOrEmpty(contentId))
                {
                    control.ID = contentId;
                }

                this.Controls.Add(control);
            }
        }

        void IRegion.Remove(object view)
        {
            this.Controls.Remove((Control)view);
        }

        void IRegion.Clear()
        {
            this.Controls.Clear();
        }
    }
}
