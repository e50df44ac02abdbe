/*
 * Base class for the panels that edit the source of one dimension. It keeps the edited Dimension
 * both as an object and as its Id, and saves only the Id in view state; on a later request the
 * getter finds the object again in the dashboard's Dimensions. Child controls are built through
 * CreateChildControls, then CreateControlHierarchy, then the abstract
 * CreateDimensionValueControls. Assigning a non-null Dimension first ensures those controls exist
 * and then calls Initialize, so subclasses can fill them.
 */
#region Using Directives

using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;

using SelleZo.Sequence.Design;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;

using SelleZo.Sequence.Extensions;
using SelleZo.Sequence.Web.HtmlControls;
using SelleZo.Sequence.Web;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Data;

#endregion

namespace SelleZo.Sequence.Analytics.Design
{
    /// <summary>
    /// Base class that provides the controls to choose a source, whether it belongs to the input or an external source
    /// </summary>
    public abstract class DimensionTypeSourceEditor : ComponentDesignerView<Dashboard>, INamingContainer
    {
        public event EventHandler<EventArgs> DimensionPropertyChanged;
        IDashboardState dashboardState;
        protected Dashboard Dashboard
        {
            get
            {
                if (dashboardState == null)
                {
                    dashboardState = GetService<IDashboardState>();
                }
                return dashboardState.Dashboard;
            }
        }

        protected abstract void CreateDimensionValueControls();

        Dimension dimension = null;
        Guid dimensionId;
        
        internal Dimension Dimension
        {
            get
            {
                // Example: after a postback the object is null but the restored Id is set, so the
                // dimension is looked up again; Single throws if no dimension has that Id.
                if (dimension == null && dimensionId != Guid.Empty)
                {
                    dimension = Dashboard.Dimensions.Single(d => d.Id == dimensionId);
                }

                return dimension;
            }
            set
            {
                this.dimension = value;
                // A null value also clears the Id, so the getter then returns null instead of
                // looking anything up.
                this.dimensionId = value != null ? value.Id : Guid.Empty;

                EnsureChildControls();
                if (value != null)
                {
                    Initialize();
                }
            }
        }

        protected virtual void Initialize() 
        { 
        }

        protected override void CreateChildControls()
        {
            CreateControlHierarchy();
        }

        protected virtual void CreateControlHierarchy()
        {
            CreateDimensionValueControls();
        }

        protected virtual void OnDimensionPropertyChanged()
        {
            if (DimensionPropertyChanged != null)
            {
                DimensionPropertyChanged(this, EventArgs.Empty);
            }
        }

        protected override object SaveViewState()
        {
            var state = base.SaveViewState();
            // View state is a two-entry array holding the base state and the dimension Id;
            // LoadViewState reads the entries back in that order.
            return new object[] { state, dimensionId };
        }

        protected override void LoadViewState(object savedState)
        {
            if (savedState != null)
            {
                object[] state = (object[])savedState;
                if (state[0] != null)
                {
                    base.LoadViewState(state[0]);
                }
                if (state[1] != null)
                {
                    this.dimensionId = (Guid)state[1];
                }
            }
        }

        /// <summary>
        /// Sealed and empty, because the subclasses write changes directly to the Dimension object
        /// rather than copying values here.
        /// </summary>
        public sealed override void SaveTo(Dashboard component)
        {
        }
    }
}
