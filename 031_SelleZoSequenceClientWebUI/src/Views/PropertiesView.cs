using SelleZo.Sequence.Client.Configuration;
using SelleZo.Sequence.Client.ViewModels;
using SelleZo.Sequence.Client.Web.Utils;
using SelleZo.Sequence.Client.Controllers;
using SelleZo.Sequence.Client.Models;
using SelleZo.Sequence.Client.Views;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web.Utility;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Client.Web.UI.Views
{
	/// <summary>
	/// Represents the ASP.NET web control that displays a <see cref="PropertiesViewModel"/> properties in a
	/// table layout.
	/// </summary>
	public class PropertiesView : PlaceHolder, INamingContainer, IUIView
	{
		private PropertiesViewModel model;
		private Table mainTable;
		private TableCell titleCell;
		private Panel openCloseImageWrapper;
		private System.Web.UI.WebControls.Image openClosePropertiesImage;
		private Panel titleTextPanel;
		private LiteralControl titleTextLiteral;
		private TableCell propertyGridCell;
		private Table propertiesGridTable;
		private bool isLoaded;

		private string StateControlId
		{
			// The hidden field registered under this name carries the grid's collapsed state
			// across postbacks, since view state is disabled for this control.
			get { return this.ClientID + "$state"; }
		}

		private bool HidePropertiesGrid
		{
			// Only the posted value "1" hides the grid; a first request, a missing field or any
			// other value leaves it shown.
			get { return Context.Request.Form[StateControlId] == "1"; }
		}

		/// <summary>
		/// Gets or sets the context data for the UI view.
		/// </summary>
		/// <value>The context data for the UI view.</value>
		public object DataContext
		{
			get
			{
				return model;
			}

			set
			{
				// Detaching from the previous model keeps an old model from invalidating this
				// view's controls after the view is reused for another item.
				if (model != null)
				{
					model.PropertyChanged -= OnModelPropertyChanged;
				}

				model = value as PropertiesViewModel;

				if (model != null)
				{
					model.PropertyChanged += OnModelPropertyChanged;
				}
			}
		}

		/// <summary>
		/// Forces view state to be disabled. Property views cannot use view state since the same view has to be
		/// reused when multiple types of instances are displayed.
		/// </summary>
		public override bool EnableViewState
		{
			get
			{
				return false;
			}

			set
			{
			}
		}

		/// <summary>
		/// Gets the relative path to the Images directory.
		/// </summary>
		/// <value>The relative path to the Images directory.</value>
		protected string ImagesLocaltion
		{
			get { return Utils.PathUtil.ThemePath + "WorkflowExplorer/Images/"; }
		}

		/// <summary>
		/// Gets or sets whether this view has already been initialized since the user selected a new instance to
		/// display. This flag is stored in view state.
		/// </summary>
		/// <value><see langword="true"/> if this view has been initialized; otherwise, <see langword="false"/>.</value>
		protected bool IsInitialized
		{
			get
			{
				return ViewState.Get<bool>("IsInitialized");
			}

			set
			{
				ViewState.Set<bool>("IsInitialized", value);
			}
		}

		/// <summary>
		/// Create the control hierarchy, invoked only when the control is loaded.
		/// </summary>
		protected override void CreateChildControls()
		{
			// Children are built only after OnLoad, so a call before that leaves the control empty
			// and the model is read once it is bound.
			Controls.Clear();

			if (isLoaded)
			{
				CreateControlHierarchy();
			}
		}

		/// <summary>
		/// Called before presentation that is when the control is added into the control hierarchy.
		/// </summary>
		/// <param name="e">
		/// An <see cref="EventArgs"/> object that contains event data.
		/// </param>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			isLoaded = true;
		}

		protected override void OnPreRender(EventArgs e)
		{
			EnsureChildControls();

			// The current state is written back every request, so the client toggle and the next
			// postback read the same field.
			Page.ClientScript.RegisterHiddenField(StateControlId, HidePropertiesGrid ? "1" : "0");

			base.OnPreRender(e);
		}

		/// <summary>
		/// Renders the views only if the properties grid isn't empty.
		/// </summary>
		/// <param name="writer">The <see cref="HtmlTextWriter"/> to use for rendering.</param>
		protected override void Render(HtmlTextWriter writer)
		{
			// With no visible properties nothing at all is rendered, not even the title row.
			if (propertiesGridTable.Rows.Count > 0)
			{
				// Styles, the image URL and the title are applied here, so they reflect the posted
				// grid state and the model at render time rather than at creation.
				PrepareControlForRendering();

				base.Render(writer);
			}
		}

		/// <summary>
		/// Create the control hierarchy.
		/// </summary>
		protected virtual void CreateControlHierarchy()
		{
			mainTable = new MainTable();
			Controls.Add(mainTable);

			CreatePropertiesTitleRow(mainTable);
			CreatePropertiesGridRow(mainTable);
		}

		/// <summary>
		/// Create the container cell that displays the collapse/expand button and the title text.
		/// </summary>
		/// <param name="mainTable">The main table control container.</param>
		protected virtual void CreatePropertiesTitleRow(Table mainTable)
		{
			TableRow row = new TableRow();
			mainTable.Rows.Add(row);

			// Create title cell containing a panel with the title text, and the collapse button.
			titleCell = new TableCell();
			row.Cells.Add(titleCell);

			// Create wrapper panel to allow independently styling left/right alignment.
			openCloseImageWrapper = new Panel();
			titleCell.Controls.Add(openCloseImageWrapper);

			// Create the button that allows people to collapse/expand the properties grid.
			openClosePropertiesImage = new System.Web.UI.WebControls.Image();
			openCloseImageWrapper.Controls.Add(openClosePropertiesImage);

			titleTextPanel = new Panel();
			titleCell.Controls.Add(titleTextPanel);

			// Create the title text.
			titleTextLiteral = new LiteralControl();
			titleTextPanel.Controls.Add(titleTextLiteral);
		}

		/// <summary>
		/// Create the properties grid.
		/// </summary>
		/// <param name="mainTable">The main table control container.</param>
		protected virtual void CreatePropertiesGridRow(Table mainTable)
		{
			TableRow row = new TableRow();
			mainTable.Rows.Add(row);

			propertyGridCell = new TableCell();

			// This ID should not be changed because it is checked in ChooseRecipeint.aspx settings to hide
			// the grid.
			propertyGridCell.ID = "gridContainer";
			row.Cells.Add(propertyGridCell);

			// Create a containing panel for the properties grid included here because the properities grid must be hidden
			// or displayed by JavaScript. This operation doesn't seem to work on the table cell even though that is the
			// natural container for such content.
			Panel propertiesGridPanel = new Panel();
			propertyGridCell.Controls.Add(propertiesGridPanel);

			// Create the containing table that will represent the properties grid.
			propertiesGridTable = new Table();
			propertiesGridPanel.Controls.Add(propertiesGridTable);

			// Create the properties grid.
			PopulateProperties(propertiesGridTable);
		}

		/// <summary>
		/// Populate the specified properties table with property rows for all visible properties of the model's properties collection.
		/// </summary>
		/// <param name="propertiesTable">The properties table to create properties rows in.</param>
		protected virtual void PopulateProperties(Table propertiesTable)
		{
			if (model != null && model.Properties != null)
			{
				// Iterate each visible property and create a grid row containing a property name cell and value cell.
				foreach (PropertyData property in model.Properties)
				{
					if (property.Visible)
					{
						// A view-typed property whose view cannot be opened yields a null row and
						// is left out of the grid.
						TableRow propertyRow = CreatePropertyRow(property);

						if (propertyRow != null)
						{
							propertiesTable.Rows.Add(propertyRow);
						}
					}
				}
			}
		}

		/// <summary>
		/// Set styles and attributes on the control and it's children before rendering.
		/// </summary>
		protected virtual void PrepareControlForRendering()
		{
			mainTable.CssClass = "wePropertiesContainer";

			bool isRightToLeft = GlobalizationInfo.Current.IsRightToLeft;

			if (isRightToLeft)
			{
				titleCell.CssClass = "wePropertiesTitle wePropertiesTitleRtl";
			}
			else
			{
				titleCell.CssClass = "wePropertiesTitle wePropertiesTitleLtr";
			}

			openCloseImageWrapper.CssClass = "wsPropertiesIconsWrapper";

			// Determine whether the properties panel is open or closed and apply the appropriate button image.
			string openClosedImageUrl = null;
			// Both URLs are resolved, because the client script swaps between them without a
			// postback.
			string openImageUrl = Page.ResolveClientUrl(ImagesLocaltion + "properties_open.gif");
			string closeImageUrl = Page.ResolveClientUrl(ImagesLocaltion + "properties_close.gif");

			if (HidePropertiesGrid)
			{
				// The properties table is hidden so display the image to open it.
				openClosedImageUrl = openImageUrl;
				// The cell is hidden server side as well, so a collapsed grid stays collapsed
				// after a postback with no flicker.
				propertyGridCell.Style.Add("display", "none");
			}
			else
			{
				// The properties table is displaying so show the image to close it.
				openClosedImageUrl = closeImageUrl;
			}

			// Style the close/open button and wrap it in a panel to allow independent left/right alighment.
			if (isRightToLeft)
			{
				openClosePropertiesImage.CssClass = "wePropertiesCloseOpenIconRtl";
			}
			else
			{
				openClosePropertiesImage.CssClass = "wePropertiesCloseOpenIcon";
			}

			openClosePropertiesImage.GenerateEmptyAlternateText = true;
			// The script flips the hidden state field, the cell display and the icon together; the
			// field's id must equal StateControlId or the state is lost on the next postback.
			openClosePropertiesImage.Attributes.Add("onclick", "var state=document.getElementById('"
				+ StateControlId + "'); var grid=document.getElementById('" + propertyGridCell.ClientID
				+ "') ; if(state.value=='1') { state.value='0'; grid.style.display=''; this.src='"
				+ closeImageUrl + "'; } else { state.value='1'; grid.style.display='none'; this.src='"
				+ openImageUrl + "'; }");

			openClosePropertiesImage.ImageUrl = openClosedImageUrl;

			titleTextPanel.CssClass = "wePropertiesTitleText";

			propertyGridCell.CssClass = "wePropertiesGridCell";

			propertiesGridTable.CssClass = "wePropertiesGrid";

			if (isRightToLeft)
			{
				propertiesGridTable.CssClass = "wePropertiesGrid wePropertiesGridRtl";
			}
			else
			{
				propertiesGridTable.CssClass = "wePropertiesGrid";
			}

			propertiesGridTable.CellPadding = 0;
			propertiesGridTable.CellSpacing = 0;

			if (model != null)
			{
				titleTextLiteral.Text = model.Title;
			}
		}

		/// <summary>
		/// Creates a properties grid table row for the specified property.
		/// </summary>
		/// <param name="property">The property to create a properties grid table row for.</param>
		/// <returns>A properties grid table row for the specified property.</returns>
		protected virtual TableRow CreatePropertyRow(PropertyData property)
		{
			string localizedName = property.LocalizedName;

			if (string.IsNullOrEmpty(localizedName))
			{
				// Prevent grid cells from collapsing due to having no content.
				localizedName = "&#160;";
			}

			// Create a grid row for the specific property
			return new TableRow()
			{
				Cells = 
				{
					// Create a property name cell
					new TableCell()
					{
						Text = localizedName,
						CssClass = "wePropertiesGridTitleRow"
					},

					// Create the cell to hold the property value (pay attention to magical dependency to
					// the wePropertiesGridValueRow CSS class).
					CreatePropertyValueCell(property)
				}
			};
		}

		/// <summary>
		/// Creates a property grid table cell for the specified property value.
		/// </summary>
		/// <param name="property">The property of the <see cref="WorkflowInstanceModel"/> to display.</param>
		/// <returns>A property grid table cell for the specified property value.</returns>
		protected virtual TableCell CreatePropertyValueCell(PropertyData property)
		{
			if (PropertyDataTypeKind.View == property.TypeKind)
			{
				return CreateOpenDialogViewPropertyValueCell(property);
			}

			// Values are HTML-encoded; only the empty-name placeholder in the row builder is raw
			// text.
			return new TableCell() { Text = HttpUtility.HtmlEncode(property.Value) };
		}

		#region Private methods

		private TableCell CreateOpenDialogViewPropertyValueCell(PropertyData property)
		{
			TableCell cell = null;

			// Null is returned when there is no controller, no view id, or the view command cannot
			// run, which drops the whole row.
			Controller controller = model.Controller;

			if (controller != null)
			{
				string viewId = property.RawValue as string;

				if (!string.IsNullOrEmpty(viewId))
				{
					// Check whether command is enabled, or returns null, clicking on a cell will invoke the view/command.
					UIViewDescriptor viewInfo = controller.GetView(viewId);

					if (viewInfo != null
						&& viewInfo.ViewCommand != null
						&& viewInfo.ViewCommand.CanExecute(false))
					{
						cell = new TableCell();
						cell.CssClass = "wePropertiesGridOpenDialogViewCell";
						cell.Style.Add("text-decoration", "underline");
						cell.Style.Add("cursor", "pointer");

						// Attempt to resolve the options provider 
						IWebDialogWindowOptionsProvider options = (IWebDialogWindowOptionsProvider)
							Activator.CreateInstance(Type.GetType(
								AttributeUtil.GetAttribute<WebDialogWindowOptionsAttribute>(
								controller.Container.GetService<IUIViewFactory>().GetViewType(viewId)).OptionsProviderTypeName));

						WebDialogWindowOptions dialogOptions = options.GetWindowOptions(controller.Container);

						// Since the client script doesn't allow modifying the query string, ammend it before setting the
						// click handler.
						string url = dialogOptions.Url;

						if (dialogOptions.QueryString.Count > 0)
						{
							// Create a query string
							if (!url.Contains("?"))
							{
								url += "?";
							}
							else
							{
								url += "&";
							}

							url += dialogOptions.QueryString.ToString();
						}

						// Build the window features passed to window.open.
						StringBuilder features = new StringBuilder();

						AppenOpenWindowFeatureValue(features, "resizable", dialogOptions.Resizable ? "yes" : "no");
						AppenOpenWindowFeatureValue(features, "status", dialogOptions.ShowStatusBar ? "yes" : "no");

						Unit width = dialogOptions.Width;

						// Empty sizes and positions are left out so the browser uses its own
						// defaults.
						if (!width.IsEmpty)
						{
							AppenOpenWindowFeatureValue(features, "width", width.ToString(CultureInfo.InvariantCulture));
						}

						Unit height = dialogOptions.Height;

						if (!height.IsEmpty)
						{
							AppenOpenWindowFeatureValue(features, "height", height.ToString(CultureInfo.InvariantCulture));
						}

						// When centering, left and top are ignored even if set.
						if (dialogOptions.Center)
						{
							AppenOpenWindowFeatureValue(features, "center", "yes");
						}
						else
						{
							Unit left = dialogOptions.Left;

							if (!left.IsEmpty)
							{
								AppenOpenWindowFeatureValue(features, "left", left.ToString(CultureInfo.InvariantCulture));
							}

							Unit top = dialogOptions.Top;

							if (!top.IsEmpty)
							{
								AppenOpenWindowFeatureValue(features, "top", top.ToString(CultureInfo.InvariantCulture));
							}
						}

						// Both the URL and the feature list are passed through the JS string
						// helper; the window name is empty, so each click may open a new window.
						cell.Attributes.Add(
							"onclick",
							"window.open(" + JsUtil.EncloseJsValueString(url) + ",\"\"," + JsUtil.EncloseJsValueString(features.ToString()) + ")");

						cell.Text = HttpUtility.HtmlEncode(property.Value);
					}
				}
			}

			return cell;
		}

		private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "Properties")
			{
				// Resetting ChildControlsCreated makes the next EnsureChildControls rebuild the
				// grid for the new property set.
				IsInitialized = false;
				ChildControlsCreated = false;
			}
		}

		private static void AppenOpenWindowFeatureValue(StringBuilder features, string key, string value)
		{
			// Produces the window.open feature form, e.g. "resizable=no,status=no,width=420px".
			if (features.Length > 0)
			{
				features.Append(",");
			}

			features.Append(key);
			features.Append("=");
			features.Append(value);
		}

		#endregion

		#region Inner classes

		/// <summary>
		/// Represents the <see cref="PropertiesView"/> main <see cref="Table"/>.
		/// </summary>
		private class MainTable : Table
		{
			protected override void AddAttributesToRender(HtmlTextWriter writer)
			{
				// Overriding this replaces the base attributes, so only padding, spacing and class
				// reach the table tag; ID and inline styles are not rendered.
				writer.AddAttribute(HtmlTextWriterAttribute.Cellpadding, "0");
				writer.AddAttribute(HtmlTextWriterAttribute.Cellspacing, "0");
				writer.AddAttribute(HtmlTextWriterAttribute.Class, CssClass);
			}
		}
		#endregion
	}
}
