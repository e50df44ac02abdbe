namespace SelleZo.Sequence.Web.UI.Design
{
	using System;
	using System.ComponentModel;
	using System.Linq;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using SelleZo.Sequence.ComponentModel;
	using SelleZo.Sequence.Data.Modeling;
	using SelleZo.Sequence.Design.Web.UI.WebControls;
	using SelleZo.Sequence.Forms.Design;

	/// <summary>
	/// <see cref="IWebUITypeEditor"/> implementation for EntityModel QueryName property editing.
	/// </summary>
	internal class QueryNameWebUITypeEditor : IWebUITypeEditor
	{
		/// <summary>
		/// Returns a value control that implements <see cref="PropertyGridItem"/> for editing QueryName property values.
		/// </summary>
		/// <param name="context"><see cref="ITypeDescriptorContext"/> instance containing the context information for the associated <see cref="PropertyGridRow"/>.</param>
		/// <returns>An instance of a <see cref="PropertyGridItem"/>.</returns>
		public object CreateValueControl(ITypeDescriptorContext context)
		{
			return new QueryNamePropertyGridItem(context);
		}

		#region QueryNamePropertyGridItem Class
		/// <summary>
		/// Grid item for QueryName: a text box plus a "..." button that opens the client-side query
		/// picker. Whether either is usable is decided in OnPreRender from the selected query.
		/// </summary>
		private class QueryNamePropertyGridItem : PropertyGridItem
		{
			private Control labelControl;
			private Control valueControl;
			private Control buttonControl;

			// Constructors

			public QueryNamePropertyGridItem(ITypeDescriptorContext context) : base(context) { }

			// Properties

			private EntityDataSourceDesignerBase Designer
			{
				// Throws when Instance has no adapter. The "as"
				// yields null when its designer is not an EntityDataSourceDesignerBase.
				get { return ControlDesignerAdapter.GetControlDesignerAdapter(Instance).ControlDesigner as EntityDataSourceDesignerBase; }
			}

			private ControlDesignerAdapter ControlAdapter
			{
				get { return ControlDesignerAdapter.GetControlDesignerAdapter(Instance); }
			}

			/// <summary>
			/// Each accessor calls EnsureChildControls first, so the field it returns has already
			/// been set by CreateEditControl.
			/// </summary>
			protected Control Label
			{
				get
				{
					EnsureChildControls();
					return this.labelControl;
				}
			}

			public Control Value
			{
				get
				{
					EnsureChildControls();
					return this.valueControl;
				}
			}

			protected Control Button
			{
				get
				{
					EnsureChildControls();
					return this.buttonControl;
				}
			}

			// Methods

			protected override void CreateReadOnlyControl(Control container)
			{
				// Read-only grids get the same controls. The text box takes IsGridReadOnly, and
				// OnPreRender may disable both parts.
				this.CreateEditControl(container);
			}

			protected override void CreateEditControl(Control container)
			{
				string id = this.PropertyDescriptor.Name;

				// Call CreateLabelControl to create the
				// label part of the WebControl. 
				this.labelControl = this.CreateLabelControl();

				// Add the labelControl to the control container. 
				if (this.labelControl != null)
					container.Controls.Add(this.labelControl);

				// Call CreateValueControl to create the editable port
				// of the WebControl.  
				this.valueControl = this.CreateValueControl();

				// Add the valueControl to the control container if one was created
				if (this.valueControl != null)
				{
					container.Controls.Add(this.valueControl);

					// The ID becomes important when you are handling post back. Assigning the Prefix + 
					// the property's name helps uniquely identifying this editor in the property 
					// grid.

					this.valueControl.ID = "pttb" + id;
				}

				// Call CreateButtonControl to create the
				// button part of the WebControl.  
				this.buttonControl = this.CreateButtonControl();

				// Add the buttonControl to the control container. 
				container.Controls.Add(this.buttonControl);

				// Set an ID so we can handle post back.
				this.buttonControl.ID = "ptb" + id;

				// When handling the post-back to process the click, we need to ensure we're 
				// handling the click event.

				// Assign a delegate for handling the button click if the buttonControl is actually a
				// Button and the value control is not a TextBox
				if ((buttonControl is Button) && (!(this.valueControl is TextBox)))
				{
					((Button)this.buttonControl).Click += this.OnButtonClick;

					// Register the button for an async postback while we have the opportunity
					RegisterAsyncPostBackControl(this.buttonControl);
				}
			}

			protected virtual Control CreateLabelControl() { return null; }

			protected virtual Control CreateValueControl()
			{
				TextBox control = new TextBox();
				control.ReadOnly = this.IsGridReadOnly;

				return control;
			}

			protected virtual Control CreateButtonControl() { return new Button(); }

			protected virtual void OnButtonClick(object sender, EventArgs e)
			{
			}

			protected override void BindProperty()
			{
				string textValue = this.GetValueText();
				// A null text leaves the box as it is. This assumes Value is a TextBox.
				if (textValue != null)
					((TextBox)this.Value).Text = textValue;
			}

			protected override void OnPreRender(EventArgs e)
			{
				base.OnPreRender(e);

				bool isParameterizable = false;
				EntityQuery query = Designer.EntityQuery;
				if (query != null)
				{
					// The editor stays enabled for stored procedures and table functions, and for
					// queries that are not parameterizable. A parameterizable query of another
					// kind needs at least one In or InOut parameter. With no query, both controls
					// are disabled.
					isParameterizable = (query.TypeKind == EntityQueryTypeKind.StoredProcedure || query.TypeKind == EntityQueryTypeKind.TableFunction)
						|| !query.IsParameterizable
						|| query.Parameters.Any(p => p.Mask == EntityParameterMask.In || p.Mask == EntityParameterMask.InOut);
				}

				if (Value is TextBox)
				{
					if (isParameterizable)
						((TextBox)Value).AutoPostBack = true;
					else
						((TextBox)Value).Enabled = false;
				}


				if (Button is Button)
				{
					((Button)Button).Text = "...";
					if (!isParameterizable)
						((Button)Button).Enabled = false;
					else
						((Button)Button).OnClientClick = String.Format("javascript:window.parent.frames['DocumentWindow'].frames['designerViewFrame'].autoManageDsSelectQuery(\"{0}\", null, {{ value: \"{1}\" }}, \"PropertyGrid\")"
							, ControlAdapter.Id
							, "<More Queries...>");
				}
			}

			public override void RenderControl(HtmlTextWriter writer)
			{
				// A one-row table: label and value in the left cell, button in the right cell.
				writer.Write("<table cellpadding=\"0\" cellspacing=\"0\" class=\"openWindowBox\">");
				writer.Write("<tr>");

				RenderOpenWindowText(writer);
				RenderWindowButton(writer);

				writer.Write("</tr>");
				writer.Write("</table>");
			}

			private void RenderOpenWindowText(HtmlTextWriter writer)
			{
				writer.Write("<td class=\"openWindowText\">");
				if (Label != null)
					this.Label.RenderControl(writer);

				if (Value != null)
					Value.RenderControl(writer);

				writer.Write("</td>");
			}

			private void RenderWindowButton(HtmlTextWriter writer)
			{
				writer.Write("<td class=\"openWindowButton\">");
				// No null check is needed here, because CreateEditControl always creates and adds
				// a button.
				this.Button.RenderControl(writer);
				writer.Write("</td>");
			}
		}
		#endregion
	}
}
