/*
 * Backs the RadWizard smart-tag panel with an Add RadWizardStep command and eight property items,
 * followed by the inherited items. Each property reads directly from the wizard but writes through
 * its TypeDescriptor property descriptor, so the designer host is told about the change instead of
 * seeing a bare assignment. AddWizardStep uses the root designer to insert a new default step as
 * the wizard's last child.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.SessionState;
using System.Web.Security;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
	public class RadWizardDesignerActionList : RadWebControlDesignerActionList
	{
		/// <summary>
		/// The designer's own component goes to the base, so Wizard always refers to the control
		/// being designed.
		/// </summary>
		public RadWizardDesignerActionList(System.Web.UI.Design.ControlDesigner designer) :
			base(designer, designer.Component)
		{
		}
		
		protected override string ProductName
		{
			get { return "Wizard"; }
		}
		
		public override DesignerActionItemCollection GetSortedActionItems()
		{
			DesignerActionItemCollection actionItems = new DesignerActionItemCollection();
			
			// Each item name must match a public member of this class, because the panel binds to
			// it by name.
			actionItems.Add(new DesignerActionMethodItem(this, "AddWizardStep", "Add RadWizardStep"));
			actionItems.Add(new DesignerActionPropertyItem("ActiveStepIndex", "Active Step Index"));
			actionItems.Add(new DesignerActionPropertyItem("DisplayNavigationBar", "Display NavigationBar"));
			actionItems.Add(new DesignerActionPropertyItem("DisplayNavigationButtons", "Display Navigation Buttons"));
			actionItems.Add(new DesignerActionPropertyItem("DisplayProgressBar", "Display ProgressBar"));
			actionItems.Add(new DesignerActionPropertyItem("DisplayCancelButton", "Display Cancel Button"));
			actionItems.Add(new DesignerActionPropertyItem("NavigationBarPosition", "NavigationBar Position"));
			actionItems.Add(new DesignerActionPropertyItem("NavigationButtonsPosition", "Navigation Buttons Position"));
			actionItems.Add(new DesignerActionPropertyItem("ProgressBarPosition", "ProgressBar Position"));
			
			// Inherited items are appended after the wizard's own items.
			CopyActionItemsTo(base.GetSortedActionItems(), actionItems);
				
			return actionItems;
		}
		
		public void AddWizardStep()
		{
			RadWizardStep step = new RadWizardStep();
			// LastChild places the new step after any existing content of the wizard.
			RootDesigner.AddControlToDocument(step, Wizard, System.Web.UI.Design.ControlLocation.LastChild);
		}
		
		/// <summary>
		/// A direct cast, so a component that is not a RadWizard throws InvalidCastException here.
		/// </summary>
		public RadWizard Wizard
		{
			get { return (RadWizard)Component; }
		}

		public int ActiveStepIndex
		{
			get { return Wizard.ActiveStepIndex; }
			// Writing through the descriptor instead of assigning Wizard.ActiveStepIndex lets the
			// designer record the change; every setter below follows the same pattern.
			set { TypeDescriptor.GetProperties(Wizard)["ActiveStepIndex"].SetValue(Wizard, value); }
		}
		
		public bool DisplayNavigationBar
		{
			get { return Wizard.DisplayNavigationBar; }
			set { TypeDescriptor.GetProperties(Wizard)["DisplayNavigationBar"].SetValue(Wizard, value); }
		}
		
		public bool DisplayNavigationButtons
		{
			get { return Wizard.DisplayNavigationButtons; }
			set { TypeDescriptor.GetProperties(Wizard)["DisplayNavigationButtons"].SetValue(Wizard, value); }
		}
		
		public bool DisplayProgressBar
		{
			get { return Wizard.DisplayProgressBar; }
			set { TypeDescriptor.GetProperties(Wizard)["DisplayProgressBar"].SetValue(Wizard, value); }
		}
		
		public bool DisplayCancelButton
		{
			get { return Wizard.DisplayCancelButton; }
			set { TypeDescriptor.GetProperties(Wizard)["DisplayCancelButton"].SetValue(Wizard, value); }
		}
		
		public RadWizardNavigationBarPosition NavigationBarPosition
		{
			get { return Wizard.NavigationBarPosition; }
			set { TypeDescriptor.GetProperties(Wizard)["NavigationBarPosition"].SetValue(Wizard, value); }
		}
		
		public RadWizardNavigationButtonsPosition NavigationButtonsPosition
		{
			get { return Wizard.NavigationButtonsPosition; }
			set { TypeDescriptor.GetProperties(Wizard)["NavigationButtonsPosition"].SetValue(Wizard, value); }
		}
		
		public RadWizardProgressBarPosition ProgressBarPosition
		{
			get { return Wizard.ProgressBarPosition; }
			set { TypeDescriptor.GetProperties(Wizard)["ProgressBarPosition"].SetValue(Wizard, value); }
		}
	}
}
