namespace SelleZo.Sequence.Activities
{
	/// <summary>
	/// Names shared by this assembly's activities: the designer and editor types the design-time
	/// assembly supplies (given by name, so this assembly does not reference it) and the columns of
	/// the activities' data tables.
	/// </summary>
	internal static class AssemblyInfo
	{
		private const string DesignAssembly = ", SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";

		internal const string IExpressionTreeDesigner = "SelleZo.Sequence.Design.Expressions.IExpressionTreeDesigner" + DesignAssembly;
		internal const string WebServiceInputDesignerType = "SelleZo.Sequence.Design.Web.UI.Activities.WebServiceListener.WebServiceInputActivityDesigner" + DesignAssembly;
		internal const string WebServiceListenerDesignerType = "SelleZo.Sequence.Design.Web.UI.Activities.WebServiceListener.WebServiceListenerActivityDesigner" + DesignAssembly;
		internal const string WebServiceOutputDesignerType = "SelleZo.Sequence.Design.Web.UI.Activities.WebServiceListener.WebServiceOutputActivityDesigner" + DesignAssembly;
		internal const string WebServiceFaultActivityFaultStringEditorType = "SelleZo.Sequence.Design.Web.UI.Editors.WebServiceFaultActivityFaultStringWebUITypeEditor" + DesignAssembly;
		internal const string WebServiceFaultActivityInputActivityEditorType = "SelleZo.Sequence.Design.Web.UI.Editors.WebServiceFaultActivityInputActivityWebUITypeEditor" + DesignAssembly;
		internal const string WebServiceFaultActivityViewExpressionTreeDesigner = "SelleZo.Sequence.Design.Expressions.WebServiceFaultActivityViewExpressionTreeDesigner" + DesignAssembly;

		// Columns of the activity data tables (same names as the core's activity tables).
		internal const string CommonTableFieldId = "fldId";
		internal const string CommonTableFieldActId = "fldIActId";
		internal const string XmlMessageTableFieldRequest = "fldRequest";
		internal const string XmlMessageTableFieldResponse = "fldResponse";
		internal const string WebServiceFaultActivityTableFieldActId = CommonTableFieldActId;
		internal const string WebServiceFaultActivityTableFieldResponse = XmlMessageTableFieldResponse;
	}
}
