/*
 * Adds a smart-tag action to design-time controls that carry a ValidationPropertyAttribute, and
 * the action places a required field validator next to the control. The service gives each such
 * control a ValidationActionList. When the designer asks that list for items, it searches the
 * design container for a validator of the environment's RequiredFieldValidator type that already
 * targets the control's ID with no validation group, and shows the action disabled if one exists.
 * Otherwise the action runs AddRequiredFieldValidator, which needs the control to have an ID and
 * inserts a new validator directly after it in the document.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Forms.Design.Utility;

namespace SelleZo.Sequence.Forms.Design.Services
{
	internal sealed class ControlDesignerActionService : IControlDesignerActionService
	{
		internal ControlDesignerActionService()
		{
		}

		#region IControlDesignerActionService Members

		public void GetComponentDesignerActions(Control component, DesignerActionListCollection actionLists)
		{
			// Only the presence of the attribute is checked, and the property it names is never
			// read. Controls without it get no list, and the collection is left unchanged.
			if (TypeDescriptor.GetAttributes(component).OfType<ValidationPropertyAttribute>().FirstOrDefault() != null)
			{
				actionLists.Add(new ValidationActionList(component));
			}
		}

		#endregion

		/// <summary>
		/// The action list is bound to one control. Its members cast Component to Control, so it
		/// only works for Control instances.
		/// </summary>
		private class ValidationActionList : DesignerActionList
		{
			public ValidationActionList(IComponent component) : base(component)
			{
				
			}

			public override DesignerActionItemCollection GetSortedActionItems()
			{

				DesignerActionItemCollection items = new DesignerActionItemCollection();
				DesignerActionItem item;

				// When a matching validator exists, a text item takes the place of the method
				// item, so the entry still shows but cannot add a second validator for the same
				// control.
				if (HasRelatedRequiredFieldValidator())
				{
					item = new DesignerActionTextItem("Add Required Field Validator", string.Empty);
					item.Properties["Disabled"] = true;
				}
				else
				{
					// The item refers to the method by its name as a string, so this string must
					// match the private method's name.
					item = new DesignerActionMethodItem(this, "AddRequiredFieldValidator", "Add Required Field Validator");
				}

				// Every item gets the wrapper's safe-item flag, whether it is enabled or not.
				item.Properties[DesignerActionListWrapper.SafeDesignerActionItemPropertyKey] = true;
				items.Add(item);

				return items;
			}

			/// <summary>
			/// Returns false when the control has no ID, no designer adapter exists, or the
			/// environment has no RequiredFieldValidator type. Only components whose runtime type
			/// equals that type exactly are checked. The ID comparison ignores case using the
			/// current culture. A validator that belongs to any validation group does not count as
			/// related.
			/// </summary>
			private bool HasRelatedRequiredFieldValidator()
			{
				Control control = (Control)Component;

				var id = control.ID;

				if (!string.IsNullOrEmpty(id))
				{
					var adapter = ControlDesignerAdapter.GetControlDesignerAdapter(control);

					if (adapter != null)
					{
						var prefix = adapter.RootDesigner.ReferenceManager.GetTagPrefix(control.GetType());

						var settings = adapter.DesignerHost.GetService<IFormDesignerEnvironmentSettings>();
						var validatorType = adapter.RootDesigner.ReferenceManager.GetType(settings.ControlTagPrefix, "RequiredFieldValidator");

						if (validatorType != null)
						{
							foreach (var generateControl in adapter.Container.Components)
							{
								if (generateControl.GetType() == validatorType)
								{
									var reference = (BaseValidator)generateControl;

									if (id.Equals(reference.ControlToValidate, StringComparison.CurrentCultureIgnoreCase)
										&& string.IsNullOrEmpty(reference.ValidationGroup))
									{
										return true;
									}
								}
							}
						}
					}
				}

				return false;
			}

			private void AddRequiredFieldValidator()
			{
				var adapter = ControlDesignerAdapter.GetControlDesignerAdapter((Control)Component);

				if (adapter != null)
				{
					var id = adapter.Control.ID;

					// Without an ID there is nothing to bind ControlToValidate to. The error is
					// shown through IUIService when the host offers it, and thrown as
					// InvalidOperationException otherwise.
					if (string.IsNullOrEmpty(id))
					{
						const string error = "The control must have an ID in order to add a Required Field Validator";
						
						var service = (IUIService)adapter.DesignerHost.GetService(typeof(IUIService));

						if (service != null)
						{
							service.ShowError(error);
							return;
						}

						throw new InvalidOperationException(error);
					}


					var settings = adapter.DesignerHost.GetService<IFormDesignerEnvironmentSettings>();
					var requiredFieldValidatorType = adapter.RootDesigner.ReferenceManager.GetType(settings.ControlTagPrefix, "RequiredFieldValidator");

					if (requiredFieldValidatorType != null)
					{
						// The new validator targets the control by ID. For ID "Email" it gets
						// ErrorMessage "Email is required", a "*" text and a red color, and it is
						// inserted directly after the control.
						var requiredFieldValidator = (BaseValidator)Activator.CreateInstance(requiredFieldValidatorType);
						requiredFieldValidator.ControlToValidate = id;
						requiredFieldValidator.ErrorMessage = string.Format("{0} is required", id);
						requiredFieldValidator.Text = "*";
						requiredFieldValidator.ForeColor = System.Drawing.Color.Red;

						adapter.RootDesigner.AddControlToDocument(requiredFieldValidator, adapter.Control, ControlLocation.After);
					}
				}
			}
		}


	}
}
