/*
 * Builds the modal dialog settings that open the SQL function definition wizard for an activity.
 * The public constructor sets the wizard page address with the workflow and activity ids, plus a
 * fixed 550 by 400 pixel dialog without scroll bars or status bar.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Design.Web.UI.Messaging
{
  public class SqlFunctionDefinitionOpenWindowOptions : ShowModalDialogOptions
  {
    /// <summary>
    /// Passes the owner and the query straight to the base class and sets no address or size.
    /// </summary>
    internal SqlFunctionDefinitionOpenWindowOptions(Control owner, string query)
      : base(owner, query)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <c>SqlFunctionDefinitionOpenWindowOptions</c> class.
    /// </summary>
    public SqlFunctionDefinitionOpenWindowOptions(Control owner, Workflow workflow, Activity activity)
      : base(owner)
    {
      // Both ids come from the activity: the workflow id is read through activity.Workflow.
      Url = string.Format("~/Web/UI/Messaging/SqlFunctionDefinitionWizard.aspx?workflowId={0}&activityId={1}", activity.Workflow.Id, activity.Id);

      Width = Unit.Pixel(550);
      Height = Unit.Pixel(400);
      Scrollable = false;
      ShowStatusBar = false;
      ShowStatusBar = false;
      CancelPostBack = true;
    }
  }
}
