/*
 * Designs RadWizard as a container whose surface imitates the runtime wizard. A skin stylesheet
 * plus fixed breadcrumb, progress-bar and navigation-button markup wrap the base container HTML.
 * Edited region content that mentions RadWizardStep is merged into the tag's WizardSteps block
 * rather than replacing the whole inner markup. Any other content passes through unchanged. A
 * smart-tag list with step and layout commands is added.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI;
using SelleZo.Rad.Web.UI.Design;

namespace SelleZo.Rad.Web.Design
{
    public class RadWizardDesigner : ContainerControlDesigner
    {
        public RadWizardDesigner()
		{
			// The frame takes 85% of the available width on the design surface.
			FrameStyle.Width = Unit.Percentage(85);
		}
		
		protected override string GetEmptyDesignTimeHtml()
		{
			return CreatePlaceHolderDesignTimeHtml(string.Format("Please use the RadWizardStep collection editor to add wizard steps ..."));
		}
		
		// this code is for fixing problem with wizard steps in the editable region
		public override void SetEditableDesignerRegionContent(EditableDesignerRegion region, string content)
		{
			if (content == null)
				return;
			
			string newContent = content;
			
			// save old content
			if (content.IndexOf("RadWizardStep", StringComparison.InvariantCultureIgnoreCase) != -1) {
				// The tag's existing inner markup becomes the base that the edited steps are
				// merged into.
				newContent = Tag.GetContent();
				if (newContent.IndexOf("<WizardSteps", StringComparison.InvariantCultureIgnoreCase) != -1) {
					// replace old content
					newContent = ReplaceContent(newContent, content);
				} else {
					// append
					newContent = newContent + "<WizardSteps>" + content + "</WizardSteps>";
				}
			}
			
			base.SetEditableDesignerRegionContent(region, newContent);
		}
		
		/// <summary>
		/// Wraps content so it ends up as exactly one WizardSteps element: an opening tag is added
		/// only when content lacks one, and every closing tag is stripped before a single closing
		/// tag is appended. That element takes the place of the existing WizardSteps element in
		/// currentContent, and the rest of currentContent is kept.
		/// </summary>
		private string ReplaceContent(string currentContent, string content)
		{
			// currentContent = <RadWizard ID="ctl_...">something</RadWizard>
			// content        = <RadWizardStep Title=... Text="-1, -1, ..."><ContentTemplate>...</ContentTemplate></RadWizardStep> 
			//                or
			//                = <WizardSteps><RadWizardStep Title=... Text="-1, -1, ..."><ContentTemplate>...</ContentTemplate></RadWizardStep></WizardSteps>
			
			string newContent = string.Empty;
			
			// When content already carries an opening WizardSteps tag, no second one is added;
			// this check ignores case.
			if (content.IndexOf("<WizardSteps", StringComparison.InvariantCultureIgnoreCase) == -1) {
				newContent = "<WizardSteps>";
			}
			
			// All closing tags are removed (case-sensitive) and one is appended after Trim; bare
			// "<S/>" becomes "<WizardSteps><S/></WizardSteps>", and
			// "<WizardSteps><S/></WizardSteps>" comes out the same.
			string inContent = content.Replace("</WizardSteps>", string.Empty);
			string steps = newContent + inContent.Trim() + "</WizardSteps>";
			// The caller has already checked, ignoring case, that an opening WizardSteps tag
			// exists, so start is not -1 here.
			int start = currentContent.IndexOf("<WizardSteps", StringComparison.InvariantCultureIgnoreCase);
			int end = currentContent.IndexOf("</WizardSteps>", start, StringComparison.InvariantCultureIgnoreCase);
			// With no closing tag, the opening tag is treated as self-closing and end moves just
			// past its '>'; otherwise end skips the 14-character closing tag, so the whole old
			// block is cut out.
			end = end == -1 ? currentContent.IndexOf('>', start) + 1 : end + "</WizardSteps>".Length;
			return currentContent.Substring(0, start) + steps + currentContent.Substring(end);
		}

		public override string GetDesignTimeHtml(DesignerRegionCollection regions) 
		{
			// The header starts with the stylesheet for the component's skin; the cast requires
			// the component to implement ISkinnableControl.
			string header = SkinRegistrar.GetDesignTimeStyleSheet((ISkinnableControl)Component);
            
           // Slot {0} receives Skin and forms the RadWizard_<Skin> class; the single breadcrumb
           // step, the 30% progress bar and the Cancel/Previous/Next buttons are fixed
           // placeholders, not read from the wizard's steps.
           header += String.Format (
                                            @"<div class='RadWizard RadWizard_{0} rwzHorizontal'>
                                <ul class='rwzBreadCrumb'>
                                    <li class='rwzLI rwzSelected rwzFirst'>
                                    <a class='rwzLink' href='#'>
                                    <span class='rwzText'>RadWizardStep</span>
                                    <span class='rwzCallout'> </span>
                                    </a>
                                    </li>
                                </ul>
                                <div class='rwzProgressBar'>
                                     <span class='rwzProgress' style='width: 30%;'></span>
                                </div>
                                <div class='rwzContentWrapper'>
                                <div class='rwzContent''>
                                    <ul class='rwzNav'>
                                    <li class='rwzLI'>
                                    <button class='rwzButton rwzCancel'>
                                    <span class='rwzText'>Cancel</span>
                                    </button>
                                    </li>
                                    <li class='rwzLI rwzRight'>
                                    <button class='rwzButton rwzPrevious' tabindex='0'>
                                    <span class='rwzText'>Previous</span>
                                    </button>
                                    </li>
                                    <li class='rwzLI rwzRight'>
                                    <button class='rwzButton rwzNext' tabindex='0'>
                                    <span class='rwzText'>Next</span>
                                    </button>
                                    </li>
                                </ul>
                                    <div class='rwzStep rwzActive'>",							
							((RadWebControl)Component).Skin);
            
			
            // Closes the rwzStep, rwzContent, rwzContentWrapper and outer RadWizard divs that the
            // header left open.
            string footer = String.Format (@" </div>
                                </div>
                            </div>
                </div>");
			
			// The base container HTML, including its editable regions, sits inside the open
			// rwzStep div.
			string inner = base.GetDesignTimeHtml(regions);
			
           
			return header + inner + footer;
		}

		#region ActionList
		
		/// <summary>
		/// Virtual, so a derived designer can supply its own list; each read creates a new
		/// instance.
		/// </summary>
		protected virtual RadWizardDesignerActionList ActionList
		{
			get { return new RadWizardDesignerActionList(this); }
		}
		
		public override DesignerActionListCollection ActionLists
		{
			get
			{
				DesignerActionListCollection actions = new DesignerActionListCollection();
				
				actions.AddRange(base.ActionLists);
				actions.Add(ActionList);
				
				return actions;
			}
		}

		#endregion
	}

}
