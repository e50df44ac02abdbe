using System;
using System.ComponentModel;
using SelleZo.Sequence.ComponentModel;

namespace SelleZo.Sequence.Activities.SharePoint.SharePoint2007
{
    /// <summary>
    /// Waits for an event of a SharePoint 2007 list it is connected to. The event's item (its
    /// fields by name) comes as the run's input and is kept as the instance's value; a blocking
    /// activity without an item waits, a non-blocking one goes on.
    /// </summary>
    [Serializable]
    [ActivityMetadata("{3C8F1D72-6A4E-4B95-8E2D-5F7A9C1B3E46}", "Listener", false)]
    [DisplayName("SharePoint Listener")]
    [Description("Waits for an event of a SharePoint list.")]
    [Designer("SelleZo.Sequence.Design.Web.UI.Activities.SharePointListener.SharePointListenerActivityDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(SelleZo.Sequence.ComponentModel.IWebWorkflowElementDesigner))]
    public sealed class SharePointListenerActivity : SharePointActivityBase
    {
        protected override void Execute(ActivityExecutionContext ctx)
        {
            ActivityInstance activityInstance = ctx.CurrentInstance;
            object inputData = ctx.InputData;

            switch (activityInstance.Status)
            {
                case ActivityInstanceStatus.Created:
                case ActivityInstanceStatus.Pending:
                    if (inputData != null)
                    {
                        activityInstance.Value = inputData;
                        activityInstance.SetStatus(ActivityInstanceStatus.Executed);
                    }
                    else if (IsBlocking)
                    {
                        activityInstance.SetStatus(ActivityInstanceStatus.Pending);
                    }
                    else
                    {
                        activityInstance.SetStatus(ActivityInstanceStatus.Executed);
                    }
                    break;
            }
        }
    }
}
