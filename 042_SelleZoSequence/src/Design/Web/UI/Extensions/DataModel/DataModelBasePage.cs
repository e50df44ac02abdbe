/*
 * Base for the data model designer pages. It holds the EntityDataModel being edited and carries it
 * between browser and server in a hidden form field. Before each render, the model is serialized
 * together with the design-time factory's current state, and a startup script puts that string
 * into the hidden field. On postback, LoadViewState reads the field back and deserializes it. The
 * design-time factory is created lazily from the model and the host, and derived pages edit
 * entities and queries through it.
 */
using System;
using System.IO;
using System.Text;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Web.Utility;
using SelleZo.Sequence.Data.Modeling.Design;
// using ItemCheckedEventArgs = SelleZo.Sequence.Design.Web.UI.WebControls.ItemCheckedEventArgs; (no part declares it and nothing here uses it)
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Runtime.Configuration;
using SelleZo.Sequence.Specialized;
using SelleZo.Sequence;
using System.Xml;

namespace SelleZo.Sequence.Design.Web.UI.Extensions.DataModel
{
	public abstract class DataModelBasePage : ComponentPage<EntityDataModel>, IDataModel, IEntityModelClient, IEntityModelComponentControl
	{
		#region Fields
		private EntityDataModel dataModel;
		private DesigntimeEntityModelFactory entityModelFactory;
		#endregion

		protected DataModelBasePage()
		{
		}

		#region IDataModel Members
		public EntityDataModel DataModel
		{
			get { return dataModel; }
			set { dataModel = value; }
		}

		/// <summary>
		/// Created on the first read after a model is present. Replacing DataModel later does not
		/// rebuild it.
		/// </summary>
		public DesigntimeEntityModelFactory EntityModelFactory
		{
			get
			{
				if ((dataModel != null) && (entityModelFactory == null))
				{
					entityModelFactory = new DesigntimeEntityModelFactory(dataModel, Host);
				}
				return entityModelFactory;
			}
		}

		public string DataModelString
		{
			// Reads the field rather than the property, so serializing never creates a factory.
			// When a factory exists, its XML output replaces EntityModelFragment, so builder edits
			// are included in the returned string.
			get
			{
				// Prepare stream for output of the EntityDataModelProvider current state.
				if (entityModelFactory != null)
				{
					var elementBuilder = new StringBuilder();
					using (var elementContentXmlWriter = XmlWriter.Create(elementBuilder))
					{
						entityModelFactory.WriteTo(elementContentXmlWriter);
					}

					// Update the existing data model.
					DataModel.EntityModelFragment = elementBuilder.ToString();
				}

				return Utils.DataModelSerializer(DataModel);
			}
		}

		protected virtual string EntityModelClientName 
		{
			get { return "__EntityModelBuilder"; }
		}
		#endregion

		protected override void LoadViewState(object savedState)
		{
			var state = (object[])savedState;
			// The array shape matches SaveViewState. A posted non-empty field then replaces the
			// model, while a missing or empty one leaves the current model in place.
			base.LoadViewState(state[0]);

			// Read the __EntityModelBuilder POST value
			var value = Page.Request.Form[EntityModelClientName];
			LoadStateFromString(value);
		}

		protected override object SaveViewState()
		{
			return new object[] { base.SaveViewState() };
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			// Reading DataModelString here also rewrites EntityModelFragment from the factory. The
			// script adds the hidden input only if none exists yet, then sets its value.
			var script = DataModelString;

			// Register as a hidden form variable, to be sent on postbacks back to the server.
			var js =
				"if ($(\"#" + EntityModelClientName + "\").length == 0) {\r\n" +
				"    $(\"form\").append(\"<input type='hidden' name='" + EntityModelClientName + "' id='" + EntityModelClientName + "' />\");\r\n" +
				"}\r\n\r\n" +
				"var " + EntityModelClientName + " = $(\"#" + EntityModelClientName + "\")[0];\r\n" +
				"$(\"#" + EntityModelClientName + "\").val(" + script.EncloseJsValueString() + ");\r\n";

			// With a ScriptManager present, registering through it also sends the script on
			// partial-page updates.
			if (ScriptManager.GetCurrent(Page) != null)
			{
				ScriptManager.RegisterStartupScript(Page, typeof(Page), "EntityModelStateScript", js, true);
			}
			else
			{
				Page.ClientScript.RegisterStartupScript(typeof(Page), "EntityModelStateScript", js, true);
			}
		}

		private void LoadStateFromString(string state)
		{
			if (state != null && state.Length > 0)
			{
				dataModel = Utils.DataModelDeserializer(state);
			}
		}

		#region IEntityModelClient Members
		string IEntityModelClient.EntityModelClientName
		{
			get { return EntityModelClientName; }
		}
		#endregion

		#region IEntityModelComponentControl Members
		string IEntityModelComponentControl.DataModelQuery
		{
			// Defaults to the host's component query until a value is stored.
			get { return ViewState.Get<string>("DataModelQuery", Host.ComponentQuery);	}
			set { ViewState.Set("DataModelQuery", value);	}
		}
		#endregion
	}
}
