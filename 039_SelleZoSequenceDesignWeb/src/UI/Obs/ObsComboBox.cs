/*
 * Extends the combo box with other defaults: the ClassicWizard skin, the Contains filter, load on
 * demand, 10 items per request and a more-results box. Each item shows a name and an optional
 * description. A description hidden input, rendered next to the client state field, is filled by
 * client script when an item is chosen and is posted back, where SelectedDescription reads it.
 * Another script clears the combo when the typed text matches no item, because custom text is
 * allowed.
 */
#region Using Directives

using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Forms.Web.UI.Controls;
using System;
using System.ComponentModel;
using System.Web.Script.Serialization;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using Label = SelleZo.Sequence.Forms.Web.UI.Controls.Label;

#endregion Using Directives

namespace SelleZo.Sequence.Design.Web.UI.Obs
{
    using Linq = SelleZo.Sequence.Linq; // found before the SelleZo.Sequence.Design.Linq namespace

    public class ObsComboBox : ComboBox
    {
        [DefaultValue(false)]
        public override bool EnableEmbeddedSkins
        {
            get
            {
                // A missing ViewState entry under the property's name counts as not set and yields
                // this class's default; any stored value defers to the base getter. The same
                // pattern is used in each override below.
                if (ViewState["EnableEmbeddedSkins"] == null)
                    return false;

                return base.EnableEmbeddedSkins;
            }
            set { base.EnableEmbeddedSkins = value; }
        }

        [DefaultValue("ClassicWizard")]
        public override string Skin
        {
            get
            {
                if (ViewState["Skin"] == null)
                    return "ClassicWizard";

                return base.Skin;
            }
            set { base.Skin = value; }
        }

        [DefaultValue(RadComboBoxFilter.Contains)]
        public override RadComboBoxFilter Filter
        {
            get
            {
                if (ViewState["Filter"] == null)
                    return RadComboBoxFilter.Contains;

                return base.Filter;
            }
            set { base.Filter = value; }
        }

        [DefaultValue(true)]
        public override bool HighlightTemplatedItems
        {
            get
            {
                if (ViewState["HighlightTemplatedItems"] == null)
                    return true;

                return base.HighlightTemplatedItems;
            }
            set { base.HighlightTemplatedItems = value; }
        }

        [DefaultValue(true)]
        public override bool EnableAutomaticLoadOnDemand
        {
            get
            {
                if (ViewState["EnableAutomaticLoadOnDemand"] == null)
                    return true;

                return base.EnableAutomaticLoadOnDemand;
            }
            set { base.EnableAutomaticLoadOnDemand = value; }
        }

        [DefaultValue(true)]
        public override bool EnableLoadOnDemand
        {
            get
            {
                if (ViewState["EnableLoadOnDemand"] == null)
                    return true;

                return base.EnableLoadOnDemand;
            }
            set { base.EnableLoadOnDemand = value; }
        }

        [DefaultValue(10)]
        public override int ItemsPerRequest
        {
            get
            {
                if (ViewState["ItemsPerRequest"] == null)
                    return 10;

                return base.ItemsPerRequest;
            }
            set { base.ItemsPerRequest = value; }
        }

        [DefaultValue(true)]
        public override bool ShowMoreResultsBox
        {
            get
            {
                if (ViewState["ShowMoreResultsBox"] == null)
                    return true;

                return base.ShowMoreResultsBox;
            }
            set { base.ShowMoreResultsBox = value; }
        }

        [DefaultValue("")]
        [Category("Data")]
        public virtual string DataDescriptionField
        {
            // Unset means an empty string, and in that case the item template hides the
            // description label.
            get { return (string)ViewState["DataDescriptionField"] ?? String.Empty; }
            set { ViewState["DataDescriptionField"] = value; }
        }

        public string SelectedDescription
        {
            // The value is read from the posted hidden input rendered in RenderClientStateField.
            // It is null when nothing of that name was posted, as on a first GET.
            get {return Page.Request[ClientID + "_SelectedItemDescription"];}
        }

        protected override void OnInit(EventArgs e)
        {
            // These settings are assigned during Init, after declared markup attributes have been
            // applied, so they replace any values set in markup.
            ItemTemplate = new ObsComboBoxTemplate();
            MarkFirstMatch = false;
            AllowCustomText = true;

            base.OnInit(e);
        }

        public override void RenderClientStateField(HtmlTextWriter writer)
        {
            base.RenderClientStateField(writer);

            // Its id and name end in "_SelectedItemDescription", which both SelectedDescription
            // and the client selection handler match.
            var descriptionHiddenFieldClientId = ClientID + "_SelectedItemDescription";

            writer.AddAttribute(HtmlTextWriterAttribute.Id, descriptionHiddenFieldClientId);
            writer.AddAttribute(HtmlTextWriterAttribute.Name, descriptionHiddenFieldClientId);
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "hidden");
            // The value is filled from the posted value, so the chosen description round-trips
            // across postbacks.
            writer.AddAttribute(HtmlTextWriterAttribute.Value, this.SelectedDescription);
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
        }

        protected override string SaveClientState()
        {
            // The client state JSON carries only value, text, enabled flag and empty message.
            var clientState = new RadComboBoxClientState
            {
                Value = SelectedValue,
                Text = Text,
                Enabled = Enabled,
                EmptyMessage = EmptyMessage
    	    };

            var serializer = new JavaScriptSerializer();
            return serializer.Serialize(clientState);
        }

        protected override void OnPreRender(EventArgs args)
        {
            base.OnPreRender(args);

            OnClientSelectedIndexChanged = "OnObsComboBoxClientSelectedIndexChanged";
            OnClientBlur = "OnComboBoxClientBlur";

            // Registration is keyed on the page type and a fixed name, so with several of these
            // combo boxes on one page each script is emitted once.
            ScriptManager.RegisterStartupScript(
                Page,
                Page.GetType(),
                "OnObsComboBoxClientSelectedIndexChanged",
                @"
function OnObsComboBoxClientSelectedIndexChanged(sender, eventArgs)
{
    var item = eventArgs.get_item();
    var selectedItemDescription = $(""#"" + sender.get_id()).find(""input[id$='SelectedItemDescription']"")

    if (item != null)
    {
        var element = item.get_element();
        
        $(selectedItemDescription).val($(element).children(""span[id$='DescriptionLabel']"").text());
    }
}

function OnComboBoxClientBlur(sender, eventArgs)
{
    var textInTheCombo = sender.get_text();
    var item = sender.findItemByText(textInTheCombo);    

    if (item == null)
    {
        ObsComboBoxClearSelection(sender, eventArgs);
    }
}
",
                true);

            ScriptManager.RegisterStartupScript(
                Page,
                Page.GetType(),
                "ObsComboBoxClearSelection",
    @"
    function ObsComboBoxClearSelection(sender, eventArgs)
    {        
        sender.clearSelection();
        sender.clearItems();
        sender.set_text("""");
    }
    ",
                true);
        }

        private class ObsComboBoxTemplate : ITemplate
        {
            public void InstantiateIn(Control container)
            {
                // The container is the combo item being built; its Owner gives access to the
                // configured data fields.
                var owner = (ObsComboBox)((RadComboBoxItem)container).Owner;

                var nameLabel = new Label
                {
                    RegisterWithScriptManager = false,
                    ID = "NameLabel",
                    HtmlEncode = true,
                };

                nameLabel.DataBinding += NameLabel_DataBinding;
                container.Controls.Add(nameLabel);

                // The label renders as a span with an id ending in DescriptionLabel, which is the
                // element the client selection handler copies into the hidden input.
                var descriptionLabel = new Label
                {
                    RegisterWithScriptManager = false,
                    ID = "DescriptionLabel",
                    HtmlEncode = true,
                };
                container.Controls.Add(descriptionLabel);

                // The description label binds only when a description field is configured;
                // otherwise it stays in the item hidden so the structure is the same.
                if (!string.IsNullOrWhiteSpace(owner.DataDescriptionField))
                {
                    descriptionLabel.DataBinding += DescriptionLabel_DataBinding;
                }
                else
                {
                    descriptionLabel.Visible = false;
                }
            }

            private void NameLabel_DataBinding(object sender, EventArgs e)
            {
                var textLabel = (Label)sender;
                var radComboBoxItem = (RadComboBoxItem)textLabel.BindingContainer;
                var owner = (ObsComboBox)radComboBoxItem.Owner;

                // IDataRow items are read by field name; other items go through DataBinder.Eval,
                // and only when DataTextField is set, otherwise the label stays empty.
                var dataRow = radComboBoxItem.DataItem as Linq.IDataRow;
                if (dataRow != null)
                {
                    textLabel.Text = dataRow.Field<string>(owner.DataTextField);
                    return;
                }

                if (!string.IsNullOrEmpty(owner.DataTextField))
                {
                    textLabel.Text = (String)DataBinder.Eval(radComboBoxItem.DataItem, owner.DataTextField);
                }
            }

            private void DescriptionLabel_DataBinding(object sender, EventArgs e)
            {
                var descriptionLabel = (Label)sender;
                var radComboBoxItem = (RadComboBoxItem)descriptionLabel.BindingContainer;
                var owner = (ObsComboBox)radComboBoxItem.Owner;

                // The same two-way lookup as the name label, but without an empty-field check,
                // because this handler is attached only when DataDescriptionField is not blank.
                var dataRow = radComboBoxItem.DataItem as Linq.IDataRow;
                if (dataRow != null)
                {
                    descriptionLabel.Text = dataRow.Field<string>(owner.DataDescriptionField);
                    return;
                }

                descriptionLabel.Text = (String)DataBinder.Eval(radComboBoxItem.DataItem, owner.DataDescriptionField);
            }
        }
    }
}
