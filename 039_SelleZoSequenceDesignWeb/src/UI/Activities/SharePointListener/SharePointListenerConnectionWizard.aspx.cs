/*
 * Modal dialog page that edits one connection of a SharePoint 2007 listener activity. On the first
 * load it fills the web service paths from configuration and the list of free event types. It then
 * either decodes an existing connection, passed in the query as base64 binary-serialized options,
 * or starts a new one from a schema string. The image button looks the list up through the
 * metadata reader service, fills the three GUIDs and checks the list's schema against the one in
 * view state. OK serializes the edited options back to base64 and writes a script that returns
 * them as the dialog value and closes the dialog; Cancel only closes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Activities.SharePoint;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Design.Web.UI.Expressions;

namespace SelleZo.Sequence.Design.Web.UI.Activities.SharePointListener
{
	/// <summary>
	/// As an ActivityPage, Host.WorkflowElement gives the listener activity whose connection this
	/// dialog edits.
	/// </summary>
	public class SharePointListenerConnectionWizard : ActivityPage
	{
		protected WebControls.WizardForm WizardForm;
		protected WebControls.WizardTemplatedPage ConnectionStringPage;

		/// <summary>
		/// Kept in view state across postbacks; it holds the schema this connection must match and
		/// is compared against in OnImgGoButtonClick.
		/// </summary>
		protected string SourceSchema
		{
			get { return ViewState.Get<string>("SourceSchema"); }
			set { ViewState.Set("SourceSchema", value); }
		}
		
		/// <summary>
		/// The controls sit inside the templated wizard page, so each of these properties finds its
		/// control by ID on every read.
		/// </summary>
		private Label WorkflowNameLabel
		{
			get { return ConnectionStringPage.FindControl<Label>("WorkflowNameLabel"); }
		}
		
		private Label ActivityNameLabel
		{
			get { return ConnectionStringPage.FindControl<Label>("ActivityNameLabel"); }
		}
		
		private DropDownList WebServicePathDropDownList
		{
			get { return ConnectionStringPage.FindControl<DropDownList>("WebServicePathDropDownList"); }
		}
		
		private DropDownList ListEventsDropDownList
		{
			get { return ConnectionStringPage.FindControl<DropDownList>("ListEventsDropDownList"); }
		}

		private TextBox ListLocationTextBox
		{
			get { return ConnectionStringPage.FindControl<TextBox>("ListLocationTextBox"); }
		}

		private TextBox ConditionTextBox
		{
			get { return ConnectionStringPage.FindControl<TextBox>("ConditionTextBox"); }
		}

		private TextBox WebGuidTextBox
		{
			get { return ConnectionStringPage.FindControl<TextBox>("WebGuidTextBox"); }
		}

		private TextBox SourceGuidTextBox
		{
			get { return ConnectionStringPage.FindControl<TextBox>("SourceGuidTextBox"); }
		}

		private TextBox SiteGuidTextBox
		{
			get { return ConnectionStringPage.FindControl<TextBox>("SiteGuidTextBox"); }
		}
		
		private CheckBox EnabledCheckBox
		{
			get { return ConnectionStringPage.FindControl<CheckBox>("EnabledCheckBox"); }
		}
		
		private CheckBox SyncCheckBox
		{
			get { return ConnectionStringPage.FindControl<CheckBox>("SyncCheckBox"); }
		}
		
		private HiddenField RowIdHiddenField
		{
			get { return ConnectionStringPage.FindControl<HiddenField>("RowIdHiddenField"); }
		}

		private HiddenField ConditionHiddenField
		{
			get { return ConnectionStringPage.FindControl<HiddenField>("ConditionHiddenField"); }
		}
		
		private Button ConditionButton
		{
			get { return ConnectionStringPage.FindControl<Button>("ConditionButton"); }
		}

		protected override void OnLoad(EventArgs e)
		{
			// Event subscriptions don't survive postbacks, so the handlers are attached again on
			// every load.
			WizardForm.CancelButtonClick += OnCancelButtonClick;
			WizardForm.OkButtonClick += OnOkButtonClick;
			ConditionButton.Click += OnConditionButtonClick;
		}
		
		protected override void OnPreRender(EventArgs e)
		{
			var activity = (SelleZo.Sequence.Activities.SharePoint.SharePoint2007.SharePointListenerActivity)Host.WorkflowElement;
			// The lists and initial values are built only on the first request; after that, view
			// state carries them through postbacks.
			if (!Page.IsPostBack)
			{
				var config = SelleZo.Sequence.Activities.SharePoint.Utility.SharePointConfigUtil.GetSharePoint2007Config();
				// Rebuilt from this page's own query string, so IsNew and Object reflect what the
				// opener passed in.
				var options = new SharePointListenerConnectionWizardOptions(this, Request.Url.Query);
				foreach (SelleZo.Sequence.Activities.SharePoint.Configuration.PathElement webServicePathValue in config.WebServicePath)
				{
					WebServicePathDropDownList.Items.Add(new ListItem(webServicePathValue.Path, webServicePathValue.Path));
				}
				// Stays "-1" for a new connection; for an existing one it becomes the numeric
				// value of the loaded event type.
				string selectedValue = "-1";
				ListEventsDropDownList.Items.Clear();
				// Sorting by name lists the event types alphabetically rather than in enum order.
				var enumValues = Enum.GetNames(typeof (EventReceiverType));
				Array.Sort(enumValues);                
                // Event types already used by this activity's connections are left out of the
                // list, so each type appears in at most one connection of the activity.
                var activeEvents = new List<EventReceiverType>();
                foreach (var connection in activity.Connections)
                {
                    activeEvents.Add(connection.EventType);
                }

                if (!options.IsNew)
				{
				    // Here Object holds base64 text whose bytes are binary-serialized options.
				    // They are read back through ConnectionOptionsBinder, so only the types it
				    // recorded can bind.
				    byte[] rawData = Convert.FromBase64String((string)options.Object);
					using (var ms = new System.IO.MemoryStream(rawData))
					{
						var serializer = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
						serializer.Binder = new ConnectionOptionsBinder();
						var connectionOptions = (SharePointListenerConnectionOptions)serializer.Deserialize(ms);
						if (connectionOptions != null)
						{
							SourceSchema = connectionOptions.SourceSchema;
							WebServicePathDropDownList.SelectedValue = connectionOptions.WebServiceLocation;
							// Service path and list location are locked for an existing
							// connection; only its other settings can be changed.
							WebServicePathDropDownList.Enabled = false;
							ListLocationTextBox.Text = connectionOptions.ListLocation;
							ListLocationTextBox.Enabled = false;
							EnabledCheckBox.Checked = connectionOptions.Enabled;
							SyncCheckBox.Checked = connectionOptions.Synchronization;
							selectedValue = ((int)connectionOptions.EventType).ToString();
						    // The edited connection's own event type is removed from the
						    // exclusions, so it stays in the list and can remain selected.
						    activeEvents.Remove(connectionOptions.EventType);
						    ConditionTextBox.Text = connectionOptions.Condition == null ? string.Empty : connectionOptions.Condition.ToString();
							WebGuidTextBox.Text = connectionOptions.Web.ToString();
							SiteGuidTextBox.Text = connectionOptions.Site.ToString();
							SourceGuidTextBox.Text = connectionOptions.Source.ToString();
							// The row id travels in a hidden field, so OK rebuilds the options
							// with the same Id.
							RowIdHiddenField.Value = connectionOptions.Id.ToString();
						}						
					}
				}
				else
				{	
					// For a new connection, Object carries the schema text itself and the row id
					// starts as Guid.Empty.
					SourceSchema = (string)options.Object;
					RowIdHiddenField.Value = Guid.Empty.ToString();
				}

			    foreach (var enumValue in enumValues)
                {
                    // Each item's value is the enum's numeric form, which matches selectedValue
                    // here and the Int32.Parse in OnOkButtonClick.
                    var eventEnum = (EventReceiverType)Enum.Parse(typeof(EventReceiverType), enumValue);
					if (!activeEvents.Contains(eventEnum))
                    {
                        var item = new ListItem(enumValue, ((int) eventEnum).ToString());
                        ListEventsDropDownList.Items.Add(item);
                    }		
                }
                
                ListEventsDropDownList.SelectedValue = selectedValue;
			}
            
            // The condition dialog writes its result into ConditionTextBox on the client. The
            // callback also copies the value into ConditionHiddenField and returns false when no
            // value came back. CancelPostBack is false, so the button can still post and
            // OnConditionButtonClick reads the hidden field.
            var conditionOptions = new WorkflowExpressionWizardOptions(this, (Workflow)activity.Parent, activity)
            {
                CancelPostBack = false,
                PageTitle = "SharePoint Activity",
                WizardTitle = "Condition Expression",
                ExpressionFormat = SqExpressionFormat.Object,
                ClientValueControl = ConditionTextBox.ClientID,
                ExpressionType = TypeCode.Boolean,
                ClientCallback = "function(val) { if (val != undefined) { " + ConditionHiddenField.ClientID + ".value = val; return true; } else { return false; } }",
            };

            ConditionButton.OnClientClick = ClientScript.GetShowModalDialogReference(conditionOptions);
            
			base.OnPreRender(e);
		}

        protected void OnImgGoButtonClick(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            try
            {
                // The lookup uses the selected service path as the client's URL and the current
                // user's default credentials.
                var listLocation = ListLocationTextBox.Text;
                var webServiceLocation = WebServicePathDropDownList.SelectedValue;
                var spClient = new SelleZo.Sequence.Activities.SharePoint.SharePointMetadataReaderClient();
                spClient.Url = webServiceLocation;
                spClient.UseDefaultCredentials = true;

                var result = spClient.GetElementGuids(listLocation);
                // A source GUID whose text starts with "0000" is treated as a failed lookup. The
                // error shows the service's message and the three GUID boxes are cleared, so OK
                // cannot proceed.
                if (result.SourceGuid.ToString().StartsWith("0000"))
                {
                    GetService<IUIService>().ShowError("The object was not found.\n" + result.Msg);
                    WebGuidTextBox.Text = "";
                    SiteGuidTextBox.Text = "";
                    SourceGuidTextBox.Text = "";
                    return;
                }

                // The first successful lookup fixes the schema. Every later lookup must return the
                // same schema text or it is rejected and the GUIDs are cleared.
                if (SourceSchema != null && SourceSchema != string.Empty)
                {
                    if(SourceSchema != spClient.GetSchema(result.SourceGuid, result.WebGuid, result.SiteGuid))
                    {
                        GetService<IUIService>().ShowError("New connection schema does not match existing activity schema");
                        WebGuidTextBox.Text = "";
                        SiteGuidTextBox.Text = "";
                        SourceGuidTextBox.Text = "";
                        return;
                    }                    
                }
                else
                {
                    SourceSchema = spClient.GetSchema(result.SourceGuid, result.WebGuid, result.SiteGuid);
                }

                WebGuidTextBox.Text = result.WebGuid.ToString();
                SiteGuidTextBox.Text = result.SiteGuid.ToString();
                SourceGuidTextBox.Text = result.SourceGuid.ToString();
            }
            catch (System.Net.WebException wex)
            {
                // Only protocol errors are shown; a web exception with any other status shows
                // nothing.
                if (wex.Status == System.Net.WebExceptionStatus.ProtocolError)
                {
                    GetService<IUIService>().ShowError(wex.Message);
                }
            }
            catch (System.Exception ex)
            {
                // Any other failure is shown with its message, and the GUID boxes keep their
                // previous text.
                GetService<IUIService>().ShowError("Unable to perform operation: " + ex.Message);
            }
        }       

		/// <summary>
		/// Writes a bare page whose script closes the dialog, then ends the response so the normal
		/// page is not rendered.
		/// </summary>
		private void OnCancelButtonClick(object sender, EventArgs e)
		{
			Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
			Response.Write("top.closeDialog(window)\n");
			Response.Write("\n//-->\n</script></head><body></body></html>");
			Response.End();
		}

		protected void OnOkButtonClick(object sender, EventArgs e)
		{
			Guid webGuid;
			// Only the source GUID is tested below; the web and site GUIDs are stored as parsed.
			SelleZo.Sequence.Utility.GuidUtil.TryParse(WebGuidTextBox.Text, out webGuid);
			Guid siteGuid;
			SelleZo.Sequence.Utility.GuidUtil.TryParse(SiteGuidTextBox.Text, out siteGuid);
			Guid sourceGuid;
			SelleZo.Sequence.Utility.GuidUtil.TryParse(SourceGuidTextBox.Text, out sourceGuid);

			if (sourceGuid != Guid.Empty)
			{
				// EventType is parsed from the list's numeric item value, and Id reuses the row id
				// from the hidden field, which is Guid.Empty for a new connection.
				var options = new SharePointListenerConnectionOptions
				{
					SourceSchema = SourceSchema,
					WebServiceLocation = WebServicePathDropDownList.SelectedValue,
					ListLocation = ListLocationTextBox.Text,
					EventType = (EventReceiverType)Int32.Parse(ListEventsDropDownList.SelectedValue),
					Enabled = EnabledCheckBox.Checked,
					Synchronization = SyncCheckBox.Checked,
					Condition = ConditionTextBox.Text,
					Source = sourceGuid,
					Web = webGuid,
					Site = siteGuid,
					Id = new Guid(RowIdHiddenField.Value)
				};

				// Serialized and base64-encoded into the same form this page decodes when it is
				// opened for an existing connection.
				string serializedObject = string.Empty;
				using (var ms = new System.IO.MemoryStream())
				{
					var serializer = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
					serializer.Serialize(ms, options);
					ms.Flush();
					ms.Position = 0;
					serializedObject = Convert.ToBase64String(ms.ToArray());
				}
				Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
				Response.Write("window.returnValue=");
				// The base64 text goes into window.returnValue before the dialog is closed, and
				// Response.End stops the page there.
				Response.Write(SelleZo.Sequence.Web.Utility.JsUtil.EncloseJsValueString(serializedObject));
				Response.Write("\n");
				Response.Write("top.closeDialog(window)\n");
				Response.Write("\n//-->\n</script></head><body></body></html>");
				Response.End();
				return;
			}
			// Reached only when the source GUID is empty, for example before any successful
			// lookup; the dialog stays open.
			GetService<IUIService>().ShowError("Site Guid, Web Guid and Source Guid are required");
		}

        protected void OnConditionButtonClick(object sender, EventArgs e)
        {
            // The hidden field is filled by the dialog callback; an empty value leaves the text
            // box unchanged.
            var newValue = ConditionHiddenField.Value;
            if (!string.IsNullOrEmpty(newValue))
            {
                try
                {
                    ConditionTextBox.Text = newValue;
                }
                catch
                {
                    throw;
                }
            }
        }

		/// <summary>
		/// Binds only the types this page writes a connection's options with (its condition is an
		/// expression with a property bag), read back once from a sample; any other type is refused.
		/// </summary>
		internal sealed class ConnectionOptionsBinder : System.Runtime.Serialization.SerializationBinder
		{
			/// <summary>
			/// Filled once by the static constructor, then only read; it is shared by every binder
			/// instance.
			/// </summary>
			private static readonly HashSet<string> AllowedTypes = new HashSet<string>();
			/// <summary>
			/// True only for the instance used while the sample is being recorded.
			/// </summary>
			private bool recording;

			static ConnectionOptionsBinder()
			{
				// A sample options object is serialized and read back with a recording binder, so
				// every type and assembly name the formatter asks to bind is added to AllowedTypes
				// before any real data is read.
				using (var ms = new System.IO.MemoryStream())
				{
					var serializer = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
					serializer.Serialize(ms, new SharePointListenerConnectionOptions { Condition = string.Empty });
					ms.Position = 0;
					serializer.Binder = new ConnectionOptionsBinder { recording = true };
					serializer.Deserialize(ms);
				}
			}

			public override Type BindToType(string assemblyName, string typeName)
			{
				// Keys join the type name and the assembly name, so the same type name from a
				// different assembly is refused.
				if (recording)
					AllowedTypes.Add(typeName + ", " + assemblyName);
				else if (!AllowedTypes.Contains(typeName + ", " + assemblyName))
					throw new System.Runtime.Serialization.SerializationException("Type not allowed: " + typeName);
				// Null leaves the type to the formatter's own binding.
				return null;
			}
		}
	}
}
