using System;
using System.Collections.Generic;
using SelleZo.Sequence.Design.Web.UI.Administration;
using SelleZo.Sequence.ServiceModel;

namespace SelleZo.Sequence.Design.Web.UI.ServiceModel
{
	/// <summary>
	/// Consumer list control; the base class drives the list and buttons, this class only supplies
	/// its controls and the WCF consumer lookups.
	/// </summary>
	public class WcfConsumersList : ConsumersListBase
	{
		protected System.Web.UI.WebControls.HiddenField NewConsumerHiddenField;
		protected System.Web.UI.WebControls.ListBox ConsumersDropDownList;
		protected System.Web.UI.WebControls.Button AddButton;
		protected System.Web.UI.WebControls.Button EditButton;
		protected System.Web.UI.WebControls.Button RemoveButton;
		protected System.Web.UI.WebControls.Button RefreshButton;

		/// <summary>
		/// Gets the selected web service definition in the UI.
		/// </summary>
		public override ServiceConsumerDefinition SelectedDefinition
		{
			get
			{
				// The selection is kept by name, so the definition is looked up again on each
				// access and is null when nothing is selected.
				string serviceConsumerName = SelectedDefinitionName;
				if (!string.IsNullOrEmpty(serviceConsumerName))
				{
					return ServiceConsumerDefinition.GetServiceConsumer(this, serviceConsumerName);
				}
				return null;
			}
		}

		/// <summary>
		/// Gets the system table id for the web service consumer table.
		/// </summary>
		public override Guid SystemTableId
		{
			get
			{
				return ServiceConsumerSystemDefinitionObjectProvider.ServiceConsumerTableDataSourceGuid;
			}
		}

		#region Properties
		
		/// <summary>
		/// Gets the consumers ListBox 
		/// </summary>
		protected override System.Web.UI.WebControls.ListBox ViewConsumersListBox
		{
			get { return ConsumersDropDownList; }
		}
		
		/// <summary>
		/// Gets the add button 
		/// </summary>
		protected override System.Web.UI.WebControls.Button ViewAddButton
		{
			get { return AddButton; }
		}
		
		/// <summary>
		/// Gets the edit button 
		/// </summary>
		protected override System.Web.UI.WebControls.Button ViewEditButton
		{
			get { return EditButton; }
		}
		
		/// <summary>
		/// Gets the remove button 
		/// </summary>
		protected override System.Web.UI.WebControls.Button ViewRemoveButton
		{
			get { return RemoveButton; }
		}
		
		/// <summary>
		/// Gets the refresh button 
		/// </summary>
		protected override System.Web.UI.WebControls.Button ViewRefreshButton
		{
			get { return RefreshButton; }
		}
		
		/// <summary>
		/// Gets the new consumer hidden field 
		/// </summary>
		protected override System.Web.UI.WebControls.HiddenField ViewNewConsumerHiddenField
		{
			get { return NewConsumerHiddenField; }
		}

		#endregion

		#region OverrideMethods
		
		/// <summary>
		/// The add and edit buttons open the single-consumer wizard with these dialog options.
		/// </summary>
		protected override WcfConsumerWizardOptions CreateConsumerWizardShowDialogOptions()
		{
			return new WcfConsumerWizardOptions(this);
		}
		
		protected override IEnumerable<ServiceConsumerDefinition> GetConsumerDefinitions()
		{
			return ServiceConsumerDefinition.GetServiceConsumers(this);
		}
		
		protected override ServiceConsumerDefinition GetConsumerDefinition(Guid definitionId)
		{
			return ServiceConsumerDefinition.GetServiceConsumer(this, definitionId);
		}
		
		#endregion
	}
}
