/*
 * Holds the skin manager's own settings: a collection of target controls parsed from inner markup,
 * and ViewState-backed switches for showing a skin chooser and for persisting the choice under a
 * key in a given mode.
 */
using System.ComponentModel;
using System.Web.UI;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>Sets the skin of the page's controls, optionally letting the user choose it.</summary>
    [ParseChildren(true)]
    [PersistChildren(false)]
    public class RadSkinManager : RadWebControl
    {
        /// <summary>
        /// Created once and readonly; with ParseChildren(true), the inner tags fill this collection
        /// instead of becoming child controls.
        /// </summary>
        private readonly TargetControlCollection targetControls = new TargetControlCollection();

        /// <summary>The controls given a skin of their own.</summary>
        [PersistenceMode(System.Web.UI.PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public TargetControlCollection TargetControls
        {
            get { return targetControls; }
        }

        public virtual bool ShowChooser
        {
            get { return GetViewStateValue("ShowChooser", false); }
            set { ViewState["ShowChooser"] = value; }
        }

        public virtual string PersistenceKey
        {
            get { return GetViewStateValue("PersistenceKey", string.Empty); }
            set { ViewState["PersistenceKey"] = value; }
        }

        /// <summary>
        /// Inside this class the name PersistenceMode refers to this property, which is why the
        /// attribute above TargetControls spells out System.Web.UI.PersistenceMode.
        /// </summary>
        public virtual RadSkinManagerPersistenceMode PersistenceMode
        {
            get { return GetViewStateValue("PersistenceMode", default(RadSkinManagerPersistenceMode)); }
            set { ViewState["PersistenceMode"] = value; }
        }
    }
}
