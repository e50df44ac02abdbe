namespace SelleZo.Sequence.Web.UI.Design
{
	using System;
	using System.Linq;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.ComponentModel;
	using SelleZo.Sequence.ComponentModel;
	using SelleZo.Sequence.Data.Modeling;
	using SelleZo.Sequence.Design.Web.UI.WebControls;
	using SelleZo.Sequence.Forms.Design;

	/// <summary>
	/// <see cref="IWebUITypeEditor"/> implementation for EntityModel Where parameters dialog editing.
	/// </summary>
	internal class WhereWebUITypeEditor : IWebUITypeEditor
	{
		#region IWebUITypeEditor Members

		/// <summary>
		/// Returns a value control that implements <see cref="PropertyGridItem"/> for editing Where parameters.
		/// </summary>
		/// <param name="context"><see cref="T:System.ComponentModel.ITypeDescriptorContext"/> instance containing the context information for the associated <see cref="T:System.Windows.Forms.PropertyGridInternal.GridEntry"/>.</param>
		/// <returns>An instance of a <see cref="PropertyGridItem"/>.</returns>
		object IWebUITypeEditor.CreateValueControl(ITypeDescriptorContext context)
		{
			return new WherePropertyGridItem(context);
		}

		#endregion

		/// <summary>
		/// Grid item for the Where parameters: a text box plus a "..." button that opens the
		/// client-side parameter dialog.
		/// </summary>
		private class WherePropertyGridItem : PropertyGridItem
		{
			private Control labelControl;
			private Control valueControl;
			private Control buttonControl;

			// Properties

			private ControlDesignerAdapter ControlAdapter
			{
				get { return ControlDesignerAdapter.GetControlDesignerAdapter(Instance); }
			}

			private EntityDataSourceDesignerBase Designer
			{
				get { return ControlDesignerAdapter.GetControlDesignerAdapter(Instance).ControlDesigner as EntityDataSourceDesignerBase; }
			}

			// Constructors

			public WherePropertyGridItem(ITypeDescriptorContext context) : base(context) { }

			// Properties

			protected Control Label
			{
				get
				{
					EnsureChildControls();
					return this.labelControl;
				}
			}

			/// <summary>
			/// EnsureChildControls runs first, so the field is set before it is read.
			/// </summary>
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
					((Button)this.buttonControl).Click += new EventHandler(this.OnButtonClick);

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
				// A null text leaves the box unchanged. This assumes Value is a TextBox.
				if (textValue != null)
					((TextBox)this.Value).Text = textValue;
			}

			protected override void OnPreRender(EventArgs e)
			{
				base.OnPreRender(e);

				bool complexMode = false;
				EntityQuery query = Designer.EntityQuery;
				// A missing query or an AppTask query disables the editor. Stored procedures and
				// table functions always enable it, in complex mode. Other parameterizable queries
				// need an In or InOut parameter. Non-parameterizable queries stay enabled.
				bool isParameterizable = query != null && query.TypeKind != EntityQueryTypeKind.AppTask;
				if (isParameterizable)
				{
					complexMode = query.TypeKind == EntityQueryTypeKind.StoredProcedure || query.TypeKind == EntityQueryTypeKind.TableFunction;
					if (!complexMode && query.IsParameterizable)
						isParameterizable = query.Parameters.Any(p => p.Mask == EntityParameterMask.In || p.Mask == EntityParameterMask.InOut);
				}

				if (Value is TextBox)
				{
					if (isParameterizable)
						((TextBox)Value).AutoPostBack = true;
					else
					{
						((TextBox)Value).Enabled = false;
						((TextBox)Value).Text = String.Empty;
					}
				}


				if (Button is Button)
				{
					((Button)Button).Text = "...";
					if (!isParameterizable)
						((Button)Button).Enabled = false;
					else
						((Button)Button).OnClientClick = String.Format("javascript:window.parent.frames['DocumentWindow'].frames['designerViewFrame'].configureWhereParameters(\"{0}\", null, {1}, \"PropertyGrid\")", ControlAdapter.Id, complexMode ? "true" : "false");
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
				// CreateEditControl always creates the button, so it is never null here.
				this.Button.RenderControl(writer);
				writer.Write("</td>");
			}
		}
	}
}
