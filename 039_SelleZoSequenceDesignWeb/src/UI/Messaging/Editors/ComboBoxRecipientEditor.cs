/*
 * Wraps an ObsComboBox as a recipient editor. CreateChildControls builds the combo box and a
 * required-field validator. Every public property and event forwards straight to the combo box,
 * and each calls EnsureChildControls first. SetRecipient restores what the browser posted,
 * preferring the combo's JSON client state and falling back to the raw input text. At pre-render a
 * page-wide client script is registered, and the validator names it as its focus function, so a
 * failed check focuses this combo and blurs the other combos. Subclasses supply the data source
 * and the mapping to a recipient.
 */
using System;

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using System.Diagnostics.CodeAnalysis;
using System.Security.Permissions;

using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Obs;
using SelleZo.Sequence.Forms.Web.UI.Controls;
using SelleZo.Sequence.Messaging;
using System.Web.Script.Serialization;

namespace SelleZo.Sequence.Design.Web.UI.Messaging.Editors
{
    public abstract class ComboBoxRecipientEditor : RecipientEditor
    {
        /// <summary>
        /// Created in CreateChildControls. Members reach it only after EnsureChildControls, except
        /// DataBind, which checks for null, and TrySetSelectedValue, which assumes the combo box
        /// already exists.
        /// </summary>
        private ObsComboBox comboBox;

        #region ComboBox Properties

        /// <summary>
        /// Each property and event in this region forwards to the combo box after
        /// EnsureChildControls, so a value set from markup or from a subclass's CreateChildControls
        /// lands on the real control rather than on a null field.
        /// </summary>
        public object DataSource
        {
            get
            {
                EnsureChildControls();
                return comboBox.DataSource;
            }
            set
            {
                EnsureChildControls();
                comboBox.DataSource = value;
            }
        }

        public bool IsCaseSensitive
        {
            get
            {
                EnsureChildControls();
                return comboBox.IsCaseSensitive;
            }
            set
            {
                EnsureChildControls();
                comboBox.IsCaseSensitive = value;
            }
        }

        public string DataSourceID
        {
            get
            {
                EnsureChildControls();
                return comboBox.DataSourceID;
            }
            set
            {
                EnsureChildControls();
                comboBox.DataSourceID = value;
            }
        }

        public string DataValueField
        {
            get
            {
                EnsureChildControls();
                return comboBox.DataValueField;
            }
            set
            {
                EnsureChildControls();
                comboBox.DataValueField = value;
            }
        }

        public string DataTextField
        {
            get
            {
                EnsureChildControls();
                return comboBox.DataTextField;
            }
            set
            {
                EnsureChildControls();
                comboBox.DataTextField = value;
            }
        }

        public string DataDescriptionField
        {
            get
            {
                EnsureChildControls();
                return comboBox.DataDescriptionField;
            }
            set
            {
                EnsureChildControls();
                comboBox.DataDescriptionField = value;
            }
        }

        public string SelectedValue
        {
            get
            {
                EnsureChildControls();
                return comboBox.SelectedValue;
            }
            set
            {
                EnsureChildControls();
                comboBox.SelectedValue = value;
            }
        }

        public string Text
        {
            get
            {
                EnsureChildControls();
                return comboBox.Text;
            }
            set
            {
                EnsureChildControls();
                comboBox.Text = value;
            }
        }

        public string EmptyMessage
        {
            get
            {
                EnsureChildControls();
                return comboBox.EmptyMessage;
            }
            set
            {
                EnsureChildControls();
                comboBox.EmptyMessage = value;
            }
        }

        /// <summary>
        /// Read-only: callers add or remove items on the returned collection itself.
        /// </summary>
        public RadComboBoxItemCollection Items
        {
            get
            {
                EnsureChildControls();
                return comboBox.Items;
            }
        }

        public bool EnableAutomaticLoadOnDemand
        {
            get
            {
                EnsureChildControls();
                return comboBox.EnableAutomaticLoadOnDemand;
            }
            set
            {
                EnsureChildControls();
                comboBox.EnableAutomaticLoadOnDemand = value;
            }
        }

        public bool EnableLoadOnDemand
        {
            get
            {
                EnsureChildControls();
                return comboBox.EnableLoadOnDemand;
            }
            set
            {
                EnsureChildControls();
                comboBox.EnableLoadOnDemand = value;
            }
        }

        public bool ShowMoreResultsBox
        {
            get
            {
                EnsureChildControls();
                return comboBox.ShowMoreResultsBox;
            }
            set
            {
                EnsureChildControls();
                comboBox.ShowMoreResultsBox = value;
            }
        }

        public int ItemsPerRequest
        {
            get
            {
                EnsureChildControls();
                return comboBox.ItemsPerRequest;
            }
            set
            {
                EnsureChildControls();
                comboBox.ItemsPerRequest = value;
            }
        }

        /// <summary>
        /// Handlers are attached to the combo box itself and are kept in its event list, not in
        /// this control's.
        /// </summary>
        public event RadComboBoxItemEventHandler ItemDataBound
        {
            add
            {
                EnsureChildControls();
                comboBox.ItemDataBound += value;
            }
            remove
            {
                EnsureChildControls();
                comboBox.ItemDataBound -= value;
            }
        }

        public event RadComboBoxItemsRequestedEventHandler ItemsRequested
        {
            add
            {
                EnsureChildControls();
                comboBox.ItemsRequested += value;
            }
            remove
            {
                EnsureChildControls();
                comboBox.ItemsRequested -= value;
            }
        }

        public event RadComboBoxSelectedIndexChangedEventHandler SelectedIndexChanged
        {
            add
            {
                EnsureChildControls();
                comboBox.SelectedIndexChanged += value;
            }
            remove
            {
                EnsureChildControls();
                comboBox.SelectedIndexChanged -= value;
            }
        }

        #endregion

        /// <summary>
        /// Routes the client focus handler to the combo box.
        /// </summary>
        public override string OnClientFocus
        {
            get
            {
                EnsureChildControls();
                return this.comboBox.OnClientFocus;
            }
            set
            {
                EnsureChildControls();
                this.comboBox.OnClientFocus = value;
            }
        }

        /// <summary>
        /// Subclasses call this base first and then set combo properties, which forward to the
        /// field assigned here.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // CausesValidation is off, so picking an item does not validate the page on postback.
            comboBox = new ObsComboBox
            {
                ID = "RecipientComboBox",
                Width = Unit.Percentage(100),
                CausesValidation = false
            };

            // ControlToValidate must match the combo box ID above. ClientSetFocusFunction names
            // the script registered in OnPreRender, so on a failed check that function picks the
            // element to focus. Display None keeps the message out of the inline layout.
            AdvancedRequiredFieldValidator requiredValidator = new AdvancedRequiredFieldValidator()
            {
                ID = "ComboBoxRequiredFieldValidator",
                ControlToValidate = "RecipientComboBox",
                SetFocusOnError = true,
                ErrorMessage = "Recipient is required.",
                Display = ValidatorDisplay.None,
                ClientSetFocusFunction = "SetFocusOnComboBoxOnError"
            };

            Controls.Add(comboBox);
            Controls.Add(requiredValidator);
        }

        /// <summary>
        /// The null check covers DataBind running before the child controls exist; in that case
        /// only the base binds.
        /// </summary>
        public override void DataBind()
        {
            base.DataBind();
            if (comboBox != null)
                comboBox.DataBind();
        }

        /// <summary>
        /// Ignores the recipient and restores the combo from the posted form, so a page redisplayed
        /// after a failed check keeps the user's choice. GroupRecipientEditor falls back to this
        /// when it has no stored name to select.
        /// </summary>
        public override void SetRecipient(Recipient recipient)
        {
            EnsureChildControls();
            // The client state travels in a hidden field named from the ClientID plus
            // "_ClientState"; the typed text travels under the UniqueID.
            string state = this.Page.Request.Form[comboBox.ClientID + "_ClientState"];
            string value = this.Page.Request.Form[comboBox.UniqueID];

            // Client state wins, because its JSON carries both the selected value and the text. If
            // deserializing throws, the exception is swallowed and the combo keeps its current
            // value and text.
            if (!string.IsNullOrEmpty(state))
            {
                var serializer = new JavaScriptSerializer();
                try
                {
                    var clientState = serializer.Deserialize<RadComboBoxClientState>(state);
                    comboBox.SelectedValue = clientState.Value;
                    comboBox.Text = clientState.Text;
                }
                catch { /* Do not do anything */ }
            }
            // If there was an error posted back and the selected value
            // is changed then we should restore the posted values
            else if (value != null)
            {
                // Without client state only the typed text can be restored, and the selected value
                // is left as it is. An empty posted string still applies, since only null is
                // skipped.
                comboBox.Text = value;
            }
        }

        /// <summary>
        /// Page type and key together identify the script, so several combo editors on one page
        /// register it only once.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // On the client, the script finds the combo being validated and blurs the input of
            // every other element with the RadComboBox class. It then hands this combo's input to
            // the validator as ControlToBeFocused.
            string comboBoxBlurScript = "function SetFocusOnComboBoxOnError(sender, args)"
                + "\r\n{\r\n    var comboBox = $find(args.ControlToValidate);"
                + "\r\n    var input = comboBox.get_inputDomElement();    "
                + "\r\n\r\n    $(\".RadComboBox\").not(\"[id='\" + comboBox.get_id() + \"']\").each(function ()"
                + "\r\n    {        "
                + "\r\n        var focusedComboBox = $find(this.id);        "
                + "\r\n\r\n        var input = focusedComboBox.get_inputDomElement();"
                + "\r\n        input.blur();"
                + "\r\n    });"
                + "\r\n\r\n    args.ControlToBeFocused = input;\r\n}";

            ScriptManager.RegisterStartupScript(Page, typeof(Page), "SetFocusOnComboBoxOnError", comboBoxBlurScript, true);
        }

        /// <summary>
        /// Needs a ScriptManager on the page, because GetCurrent returns null without one.
        /// </summary>
        public override void Focus()
        {
            base.Focus();
            ScriptManager.GetCurrent(Page).SetFocus(comboBox);
        }

        /// <summary>
        /// Does not call EnsureChildControls, so the combo box must already have been created.
        /// </summary>
        public bool TrySetSelectedValue(string value)
        {
            return comboBox.TrySetSelectedValue(value);
        }
    }
}
