/*
 * Shows the selected workflow element in a server-side property grid inside the designer page and
 * pushes some edits back to the client diagram. CreateChildControls sets the sort order, wires the
 * grid's events and subscribes to Page.LoadComplete, where the ScriptManager's async postback
 * error handler is attached. On the first value change an edit context is requested from the
 * designer host and kept until Dispose. Each completed change is submitted through that context,
 * and changes to a fixed set of properties emit a script call to the parent window's diagram.
 */
using SelleZo.Sequence.Design.Services;
using SelleZo.Sequence.Design.Web;
using System;
using System.ComponentModel;
using SelleZo.Sequence.AppStudio.DesignerOption;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.ComponentModel;
using System.Drawing;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Serialization;
using System.Web.UI;
using SelleZo.Sequence.Design.Web.UI.WebControls;

namespace SelleZo.Sequence.AppStudio
{
	public class WorkflowPropertiesGrid : WorkflowElementDesignerView<WorkflowElement>
	{
		/// <summary>
		/// Null until the first change to a property that is not a diagram-element descriptor; it
		/// is reused for later changes and disposed with the control.
		/// </summary>
		private WorkflowEditContext ctx;
		private WorkflowDesignerOptions options;
		protected PropertyGrid PropertyGridControl;

		public WorkflowPropertiesGrid()
		{
		}

	    public PropertyGridSort PropertySort
	    {
	        get
	        {
	            // Both accessors force CreateChildControls first, so PropertyGridControl exists
	            // before it is read or set.
	            this.EnsureChildControls();
                return this.PropertyGridControl.PropertySort;
	        }
	        set
	        {
	            this.EnsureChildControls();
	            this.PropertyGridControl.PropertySort = value;
	        }
	    }

	    public bool IsReadOnly
	    {
	        get
	        {
	            this.EnsureChildControls();
	            return this.PropertyGridControl.IsReadOnly;
	        }
	        set
	        {
	            this.EnsureChildControls();
	            this.PropertyGridControl.IsReadOnly = value;
	        }
	    }

		private WorkflowDesignerOptions Options
		{
			get
			{
				// Resolved once from the designer options service; the cast yields null when the
				// designer's options are of another type.
				if (this.options == null)
				{
					var optionsService = GetService<IDesignerOptionServiceWrapper>();
					var serviceBase = optionsService.GetWorkflowDesigner();
					this.options = serviceBase.DesignerOptions as WorkflowDesignerOptions;
				}

				return this.options;
			}
		}

		public override void Dispose()
		{
			if (this.ctx != null)
			{
				this.ctx.Dispose();
			}
			base.Dispose();
		}

        protected override void CreateChildControls()
		{
			base.CreateChildControls();

			var designerHost = GetService<IWorkflowElementDesignerHost>();
			if (designerHost != null)
			{
			    WorkflowElement workflowElement = designerHost.WorkflowElement;
			    // The workflow itself is sorted alphabetically within categories; any other
			    // element uses categorized order.
			    this.PropertySort = workflowElement is Workflow
			        ? PropertyGridSort.CategorizedAlphabetical
			        : PropertyGridSort.Categorized;
			}

            this.PropertyGridControl.RetrieveSelectedObject += this.OnRetrieveSelectedObject;
            this.PropertyGridControl.PropertyValueChanging += this.OnPropertyValueChanging;
            this.PropertyGridControl.PropertyValueChanged += this.OnPropertyValueChanged;
            this.PropertyGridControl.FilterProperties += this.OnFilterProperties;

            // The handler removes itself after its first call, so the ScriptManager hookup happens
            // once.
            this.Page.LoadComplete += OnPageLoadComplete;
		}

	    private void OnFilterProperties(object sender, PropertyGridFilterEventArgs e)
	    {
	        if (!this.Options.UseAdvancedUserInterface)
	        {
	            // Walks backward so RemoveAt does not shift properties not yet checked; in the
	            // basic interface a property stays only when its BasicUIBrowsable attribute allows
	            // it.
	            for (int i = e.Properties.Count - 1; i >= 0; i--)
	            {
	                var attribute = (BasicUIBrowsableAttribute)e.Properties[i].Attributes[typeof(BasicUIBrowsableAttribute)];
	                if (!attribute.Browsable)
	                {
	                    e.Properties.RemoveAt(i);
	                }
	            }
	        }
	    }

	    private void OnPageLoadComplete(object sender, EventArgs e)
	    {
	        this.Page.LoadComplete -= OnPageLoadComplete;

            var scriptManager = ScriptManager.GetCurrent(this.Page);
            if (scriptManager == null)
            {
                // A page without a ScriptManager throws here during load.
                throw new InvalidOperationException("ScriptManager is required.");
            }

            scriptManager.AsyncPostBackError += OnAsyncPostBackError;
	    }

	    protected void OnRetrieveSelectedObject(object sender, EventArgs e)
		{
			var designerHost = GetService<IWorkflowElementDesignerHost>();
			this.PropertyGridControl.SelectedObject = designerHost.WorkflowElement;
		}

		protected void OnAsyncPostBackError(object sender, AsyncPostBackErrorEventArgs e)
		{
			// Only validation failures clear the request's error; for every exception the message
			// is still sent to the client.
			if (e.Exception is ValidationException)
			{
				// Prevent an error status from being returned to the client at the end of the request
				// so that the async postback can return normally and tell the client about the error.

				System.Web.HttpContext.Current.ClearError();
			}

			// Tell the client about the server exception that occurred during async postback handling.
			ScriptManager.GetCurrent(this.Page).AsyncPostBackErrorMessage = e.Exception.Message;
		}

		private void OnPropertyValueChanging(object sender, PropertyValueChangingEventArgs e)
		{
			if (this.ctx == null)
			{
				var designerHost = GetService<IWorkflowElementDesignerHost>();
				// Diagram-element descriptors are changed without opening an edit context.
				if (!(e.Property is ActivityWorkflowDiagramElementPropertyDescriptor))
				{
					this.ctx = designerHost.RequestEditContext();
					// From here on the grid edits the context's root element instead of the host's
					// element.
					PropertyGridControl.SetSelectedObject(this.ctx.RootWorkflowElement, false);
				}
			}
		}

		private void OnPropertyValueChanged(object sender, PropertyValueChangedEventArgs e)
		{
			if (this.ctx != null)
			{
				// Commits each change right away; the same context stays open for the next one.
				this.ctx.SubmitChanges();
			}

			var value = e.Property.GetValue(((PropertyGrid)sender).SelectedObject);

			// Uses the first of these query-string keys that is present as the id of the changed
			// element; JavaScriptStringEncode below turns a null id into an empty string.
			string sourceId = Request.QueryString["activityId"] ?? Request.QueryString["commentId"] ??
				Request.QueryString["swimlaneId"] ?? Request.QueryString["linkid"] ?? Request.QueryString["labelid"] ??
				Request.QueryString["containerId"] ?? Request.QueryString["workflowId"];

			string changedColName = e.Property.Name;
			// Only these property names are reported to the client diagram; other changes are only
			// submitted.
			if (changedColName == "Name" ||
				changedColName == "Description" ||
				changedColName == "ShowBorder" ||
				changedColName == "Text" ||
				changedColName == "Color" ||
				changedColName == "RedirectMode" ||
				changedColName == "Width" ||
				changedColName == "Height" ||
				changedColName == "PointX" ||
				changedColName == "PointY" ||
				changedColName == "Enabled")
			{
				string strValue = null;
				string strValueFormatted = null;
				if (changedColName == "Color")
				{
					// A color becomes HTML notation, e.g. an unnamed RGB 255,0,0 becomes
					// '#FF0000', and is then quoted as a JS string.
					strValue = ColorTranslator.ToHtml((Color)value);
				} else if (changedColName == "RedirectMode" || changedColName == "ShowBorder")
				{
					// ShowBorder and RedirectMode are sent as quoted ToString text, e.g. 'True',
					// not as JS booleans or numbers.
					strValue = value.ToString();
				}
				else if (changedColName == "Width" ||
					changedColName == "Height" ||
					changedColName == "PointX" ||
					changedColName == "PointY")
				{
					strValueFormatted = SelleZo.Sequence.Web.Utility.JsUtil.Int32ToJsNumberString((int)value);
				}

				// The remaining cases pick a JS literal by runtime type: booleans and ints
				// unquoted, other values quoted, and null as the empty string ''.
				if (strValueFormatted != null)
				{
					strValue = strValueFormatted;
				}
				else if (strValue != null)
				{
					strValue = SelleZo.Sequence.Web.Utility.JsUtil.EncloseJsValueString(strValue, true);
				}
				else if (value is bool)
				{
					strValue = SelleZo.Sequence.Web.Utility.JsUtil.BooleanToJsBooleanString((bool)value);
				}
				else if (value is int)
				{
					strValue = SelleZo.Sequence.Web.Utility.JsUtil.Int32ToJsNumberString((int)value);
				}
				else if (value != null)
				{
					strValue = SelleZo.Sequence.Web.Utility.JsUtil.EncloseJsValueString(value.ToString(), true);
				}
				else
				{
					strValue = "''";
				}
				// The property name comes from the fixed list above, so only the source id needs
				// encoding.
				string script = "window.parent.DiagramWindow.$.diagramsManager.getDiagram().OnPropertyValueChanged('"
					+ changedColName + "', " + strValue + ", '" + System.Web.HttpUtility.JavaScriptStringEncode(sourceId) + "');";
				// Because the type and key are fixed, only one such block is registered per
				// request for this page.
				ScriptManager.RegisterClientScriptBlock(this.Page, typeof(Page), "PropertyValueChanged", script, true);

			}
		}
	}
}
