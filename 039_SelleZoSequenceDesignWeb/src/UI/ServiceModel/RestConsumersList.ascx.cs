/*
 * Fits the shared consumer list to REST consumers: it hands ConsumersListBase its own child
 * controls, points the wizard at the REST consumer page and reads consumers through the REST
 * lookups on ServiceConsumerDefinition. Selection, buttons and the factory event all come from the
 * base class.
 */
using System;
using System.Collections.Generic;
using SelleZo.Sequence.ServiceModel;

namespace SelleZo.Sequence.Design.Web.UI.ServiceModel
{
	/// <summary>
	/// The list of REST service consumers, like WcfConsumersList. Its add and
	/// edit dialogs are the REST consumer's table pages.
	/// </summary>
	public class RestConsumersList : ConsumersListBase
	{
		protected System.Web.UI.WebControls.HiddenField NewConsumerHiddenField;
		protected System.Web.UI.WebControls.ListBox ConsumersDropDownList;
		protected System.Web.UI.WebControls.Button AddButton;
		protected System.Web.UI.WebControls.Button EditButton;
		protected System.Web.UI.WebControls.Button RemoveButton;
		protected System.Web.UI.WebControls.Button RefreshButton;

		public override ServiceConsumerDefinition SelectedDefinition
		{
			get
			{
				// Looks up the remembered name among the REST consumers on every read; null when
				// no name is stored.
				string serviceConsumerName = SelectedDefinitionName;
				if (!string.IsNullOrEmpty(serviceConsumerName))
				{
					return ServiceConsumerDefinition.GetRestServiceConsumer(this, serviceConsumerName);
				}
				return null;
			}
		}

		public override Guid SystemTableId
		{
			// The table id from ServiceConsumerSystemDefinitionObjectProvider, whose table holds
			// both the WCF and the REST consumer rows.
			get { return ServiceConsumerSystemDefinitionObjectProvider.ServiceConsumerTableDataSourceGuid; }
		}

		protected override System.Web.UI.WebControls.ListBox ViewConsumersListBox
		{
			get { return ConsumersDropDownList; }
		}

		protected override System.Web.UI.WebControls.Button ViewAddButton
		{
			get { return AddButton; }
		}

		protected override System.Web.UI.WebControls.Button ViewEditButton
		{
			get { return EditButton; }
		}

		protected override System.Web.UI.WebControls.Button ViewRemoveButton
		{
			get { return RemoveButton; }
		}

		protected override System.Web.UI.WebControls.Button ViewRefreshButton
		{
			get { return RefreshButton; }
		}

		protected override System.Web.UI.WebControls.HiddenField ViewNewConsumerHiddenField
		{
			get { return NewConsumerHiddenField; }
		}

		protected override WcfConsumerWizardOptions CreateConsumerWizardShowDialogOptions()
		{
			// Only the dialog page is set here; the base sets the value control, and the new flag
			// for the add link, on this object.
			return new WcfConsumerWizardOptions(this) { Url = "~/Web/UI/ServiceModel/Tables/UpdateRestServiceConsumer.aspx" };
		}

		protected override IEnumerable<ServiceConsumerDefinition> GetConsumerDefinitions()
		{
			// The base orders these by Name before listing them, showing each with its discovery
			// URL.
			return ServiceConsumerDefinition.GetRestServiceConsumers(this);
		}

		protected override ServiceConsumerDefinition GetConsumerDefinition(Guid definitionId)
		{
			// Used by the selection handler to turn the selected id back into a name.
			return ServiceConsumerDefinition.GetRestServiceConsumer(this, definitionId);
		}
	}
}
