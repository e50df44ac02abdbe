using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence;
using SelleZo.Sequence.Design.Web.UI;

namespace SelleZo.Sequence.Design.Web.UI.Messaging
{
  /// <summary>
  /// Specialization of the <see cref="OpenWindowOptions"/> class for creating Rollback Message Activity Window instances.
  /// </summary>
  [Serializable]
  public class RollbackMessageActivityOpenWindowOptions : OpenWindowOptions
  {
    /// <summary>
    /// Initializes a new instance of the <c>RollbackMessageActivityOpenWindowOptions</c> class.
    /// </summary>
    /// <param name="activity">The <see cref="Activity"/> instance that holds the ROllback definition.</param>
    /// <param name="owner">The <see cref="Control"/> instance that owns the Window.</param>
    public RollbackMessageActivityOpenWindowOptions(Activity activity, Control owner)
      : this(activity, owner, String.Empty)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <c>RollbackMessageActivityOpenWindowOptions</c> class.
    /// </summary>
    /// <param name="activity">The <see cref="Activity"/> instance that holds the ROllback definition.</param>
    /// <param name="owner">The <see cref="Control"/> instance that owns the Window.</param>
    /// <param name="query">The request parameters of the Window.</param>
    internal RollbackMessageActivityOpenWindowOptions(Activity activity, Control owner, string query)
      : base(owner, query)
    {
      // RollBackMessage=1 opens the shared message wizard in rollback mode for this workflow and
      // activity.
      Url = string.Format("~/Web/UI/Messaging/MessageWizard.aspx?workflowId={0}&activityId={1}&RollBackMessage=1", activity.Workflow.Id, activity.Id);
      // The window is a fixed 800 by 600 pixels, centred, scrollable and resizable, with no
      // browser toolbar, location bar, directory buttons or status bar.
      Width = Unit.Pixel(800);
      Height = Unit.Pixel(600);
      Center = true;
      ShowToolBar = false;
      ShowLocation = false;
      ShowDirectories = false;
      ShowStatusBar = false;
      Scrollable = true;
      Resizable = true;
      // The new window does not receive the opener's navigation history.
      CopyHistory = false;
    }
  }
}
