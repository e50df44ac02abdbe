using System;
using System.ComponentModel.Design;
using System.ComponentModel;
using SelleZo.Sequence.Forms.Design;
using SelleZo.Sequence.Forms.Design.Services;


namespace SelleZo.Sequence.Web.UI.Design
{
	using System;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.Web.UI;
	using System.Web.UI.Design;
	using SelleZo.Sequence.Forms.Design;
	using SelleZo.Sequence.Forms.Design.Services;

	/// <summary>
	/// The designer action list for registering a control with the DataManager.
	/// </summary>
	internal class BoundControlActionList : DesignerActionList
	{
		/// <summary>
		/// Owns the actual extender bookkeeping; this list only forwards to it.
		/// </summary>
		private DataControlExtenderService service;

		/// <summary>
		/// Initializes a new instance of the <see cref="BoundControlActionList"/> class.
		/// </summary>
		/// <param name="component"></param>
		/// <param name="service"></param>
		public BoundControlActionList(IComponent component, DataControlExtenderService service)
			: base(component)
		{
			this.service = service;
		}

		/// <summary>
		/// The value reflects whether an extender exists; setting it adds or removes one only when
		/// it differs from the current state.
		/// </summary>
		public bool RegisterWithDataManager
		{
			get
			{
				// The value of the property.
				return HasBoundControlExtender();
			}
			set
			{
				if (this.RegisterWithDataManager != value)
				{
					this.SetRegisterWithDataManagerCallback(value);
				}
			}
		}

		/// <summary>
		/// Populates a <see cref="T:System.ComponentModel.Design.DesignerActionItemCollection"/> used to display tasks in a designer tag.
		/// </summary>
		/// <returns>
		/// The <see cref="T:System.ComponentModel.Design.DesignerActionItemCollection"/> containing the <see cref="T:System.ComponentModel.Design.DesignerActionItem"/> objects to display in a designer tag.
		/// </returns>
		public override DesignerActionItemCollection GetSortedActionItems()
		{
			const string dataCategory = "Data";

			DesignerActionItemCollection items = new DesignerActionItemCollection();
			
			// With auto-registration on, only a one-way "register" command is offered and only
			// while unregistered; otherwise a checkbox property allows both registering and
			// unregistering.
			var registerWithDM = HasBoundControlExtender();
			if (service.AutoRegisterWithDataManager) 
			{
				if (!registerWithDM) 
				{
					// To create a task entry, we create a DesignerActionMethodItem, which
					// appends the "DisplayName" to "Tasks" and displays it in bold. Its
					// "AddBoundControlExtender" method has no parameters.
					items.Add(new DesignerActionMethodItem(this, "AddBoundControlExtender", "Register With DataManager", dataCategory, "Register with DataManager"));
				}
			}
			else 
			{
				items.Add(new DesignerActionPropertyItem("RegisterWithDataManager", "Register With DataManager", dataCategory, "Register with DataManager"));
			}
			
			// Every item is marked with the wrapper's safe-item key.
			foreach (DesignerActionItem item in items)
			{
				item.Properties.Add(DesignerActionListWrapper.SafeDesignerActionItemPropertyKey, true);
			}
			return items;
		}

		/// <summary>
		/// Public, because the designer action method item calls it by name through reflection;
		/// renaming it breaks the "AddBoundControlExtender" task.
		/// </summary>
		public void AddBoundControlExtender() 
		{
			ControlDesignerAdapter controlAdapter = ControlDesignerAdapter.GetControlDesignerAdapter((Control)this.Component);

			if (controlAdapter != null)
			{
				this.service.AddBoundControlExtender(controlAdapter);
			}
		}

		/// <summary>
		/// Removes the bound control extender that extends the targeted control.
		/// </summary>
		public void RemoveBoundControlExtender()
		{
			// A control without an ID is left unchanged, because no extender can target it.
			Control target = (Control)this.Component;

			string targetControlID = target.ID;
			if (!String.IsNullOrEmpty(targetControlID))
			{
				ControlDesignerAdapter controlAdapter = ControlDesignerAdapter.GetControlDesignerAdapter(target);
				if (controlAdapter != null)
				{
					service.RemoveBoundControlExtender(controlAdapter);
				}
			}
		}

		/// <summary>
		/// Determines whether the targeted control has an associated bound control extender.
		/// </summary>
		/// <returns>true, if the targeted control is associated with a bound control extender.</returns>
		private bool HasBoundControlExtender()
		{
			ControlDesignerAdapter controlAdapter = ControlDesignerAdapter.GetControlDesignerAdapter((Control)this.Component);
			return (controlAdapter != null && service.HasBoundControlExtender(controlAdapter));
		}

		/// <summary>
		/// The context must be a boxed bool; any other type throws on the cast.
		/// </summary>
		private bool SetRegisterWithDataManagerCallback(object context)
		{
			bool register = (bool)context;
			if (register)
			{
				this.AddBoundControlExtender();
			}
			else
			{
				this.RemoveBoundControlExtender();
			}
			return true;
		}
	}
}
