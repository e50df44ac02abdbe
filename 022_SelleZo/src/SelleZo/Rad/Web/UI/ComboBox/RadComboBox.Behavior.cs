using System.ComponentModel;
using System.Web.UI.WebControls;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>The combo box's client events, validation and drop-down settings the pages set.</summary>
    public partial class RadComboBox
    {
        /// <summary>The client function called when the input gets the focus.</summary>
        [DefaultValue("")]
        public virtual string OnClientFocus
        {
            get { return (string)ViewState["OnClientFocus"] ?? string.Empty; }
            set { ViewState["OnClientFocus"] = value; }
        }

        /// <summary>The client function called when the client object has loaded.</summary>
        [DefaultValue("")]
        public virtual string OnClientLoad
        {
            get { return (string)ViewState["OnClientLoad"] ?? string.Empty; }
            set { ViewState["OnClientLoad"] = value; }
        }

        /// <summary>The client function called when the typed text changes.</summary>
        [DefaultValue("")]
        public virtual string OnClientTextChange
        {
            get { return (string)ViewState["OnClientTextChange"] ?? string.Empty; }
            set { ViewState["OnClientTextChange"] = value; }
        }

        /// <summary>Whether a postback from the box validates the page first.</summary>
        [DefaultValue(false)]
        public virtual bool CausesValidation
        {
            get { return ViewState["CausesValidation"] != null && (bool)ViewState["CausesValidation"]; }
            set { ViewState["CausesValidation"] = value; }
        }

        /// <summary>The validation group its postback validates.</summary>
        [DefaultValue("")]
        public virtual string ValidationGroup
        {
            get { return (string)ViewState["ValidationGroup"] ?? string.Empty; }
            set { ViewState["ValidationGroup"] = value; }
        }

        /// <summary>The greatest height of the drop-down.</summary>
        public virtual Unit MaxHeight
        {
            get { return ViewState["MaxHeight"] == null ? Unit.Empty : (Unit)ViewState["MaxHeight"]; }
            set { ViewState["MaxHeight"] = value; }
        }

        /// <summary>Whether typed text matches items with their case.</summary>
        [DefaultValue(false)]
        public virtual bool IsCaseSensitive
        {
            get { return ViewState["IsCaseSensitive"] != null && (bool)ViewState["IsCaseSensitive"]; }
            set { ViewState["IsCaseSensitive"] = value; }
        }

        /// <summary>Whether the drop-down closes when the input loses the focus.</summary>
        [DefaultValue(true)]
        public virtual bool CloseDropDownOnBlur
        {
            get { return ViewState["CloseDropDownOnBlur"] == null || (bool)ViewState["CloseDropDownOnBlur"]; }
            set { ViewState["CloseDropDownOnBlur"] = value; }
        }
    }
}
