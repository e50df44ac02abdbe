/*
 * Handles edit requests from the workflow diagram editor: a numeric Command in the query string
 * picks one operation, and the id fields are filled from the query before dispatch. Each operation
 * opens an edit context on the workflow, its diagram or one diagram element, changes the copy that
 * context returns and calls SubmitChanges. Every reply is an XML document of a root element
 * holding an exception element, which is empty on success or carries the message of an exception
 * thrown by the command. Access needs both the View and Edit design-time actions.
 */
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Design;
using SelleZo.Sequence.Diagrams;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security.AccessControl;
using SelleZo.Sequence.Utility;
using System;
using System.Linq;
using System.Xml.Linq;

namespace SelleZo.Sequence.AppStudio
{
	public partial class UpdateWorkflowHandler : Sequence.Design.Web.UI.WorkflowPage
	{
		/// <summary>
		/// Set from the query string in Page_Load; BindIfElse overwrites it with the new activity's
		/// id so its redirect can carry that id.
		/// </summary>
		private Guid activityId;
		/// <summary>
		/// Holds a link id for most commands, but DeleteIfElseActivity also treats it as a possible
		/// activity id.
		/// </summary>
		private Guid edgeId;
		private Guid sourceActivityId;
		private Guid targetActivityId;

        protected override AuthorizedActionQualifiedName[] PermissionActions
		{
			get
			{
				return new[]
                {
                    Sequence.Design.Security.AccessControl.WorkflowDesignTimeAuthorizedActions.View,
                    Sequence.Design.Security.AccessControl.WorkflowDesignTimeAuthorizedActions.Edit
				};
			}
		}

		protected void Page_Load(object sender, EventArgs e)
		{
			var root = new XElement("root", new XElement("exception", ""));

            // Command and the four ids are parsed before the try block, so a malformed value
            // throws out of Page_Load instead of being written into the exception element; a
            // missing value falls back to command 0 or Guid.Empty.
            var command = int.Parse(Request.QueryString["Command"] ?? "0");

			activityId = new Guid(Request.QueryString["activityId"] ?? Guid.Empty.ToString());
			edgeId = new Guid(Request.QueryString["edgeId"] ?? Guid.Empty.ToString());

			sourceActivityId = new Guid(Request.QueryString["sourceActivityId"] ?? Guid.Empty.ToString());
			targetActivityId = new Guid(Request.QueryString["targetActivityId"] ?? Guid.Empty.ToString());

			try
			{
				// Command values without a case, such as 4, run nothing and still receive the
				// reply with an empty exception element.
				switch (command)
				{
					case 0:
						BindIfElse();
						break;

					case 1:
						DelActivity();
						RefreshDiagram(1);
						break;

					case 2:
						DeleteIfElseActivity();
						RefreshDiagram(1);
						break;

					case 3:
						DeleteEdge();
						RefreshDiagram(1);
						break;

					case 5:
						EdgeProperties();
						break;

					case 6:
						DeleteTemplate();
						break;

					case 7:
						AddIfElseActivity();
						break;

					case 8:
						BindActivitiesWithCondition();
						break;

					case 9:
						CloseWindow();
						break;

					case 10:
						SaveItemPos();
						break;

					case 11:
						QuickBindWorkflowElements();
						RefreshDiagram(0);
						break;

					case 12:
						AddComment();
						RefreshDiagram(0);
						break;

					case 13:
						SaveItemSize();
						break;

					case 14:
						DeleteComment();
						RefreshDiagram(0);
						break;

					case 15:
						DeleteSwimlane();
						break;
				}
			}
			catch (Exception exc)
			{
				// Only the message is kept; the reply does not carry the exception type or stack.
				root.Element("exception").SetValue(exc.Message);
			}

			Response.ContentType = "text/xml";
			Response.Charset = "UTF-8";
			Response.Write(root);
		}

		private void DeleteEdge()
		{
			using (var editContext = DesignService.RequestEditContext(Workflow))
			{
				var workflow = (Workflow)editContext.RootWorkflowElement;

				var link = workflow.GetLink(edgeId);
				// Read before the link is removed so its if/else branch reference can be cleared
				// afterwards.
				var ifElseActivity = link.SourceActivity as IfElseActivity;
				workflow.Links.Remove(link);

				if (ifElseActivity != null)
				{
                    // The branch reference pointing at the removed link is cleared; at most one
                    // branch is cleared because of the else-if.
                    if (ifElseActivity.IfTrueLink != null && ifElseActivity.IfTrueLink.ToId == link.Id)
                    {
                        ifElseActivity.IfTrueLink = null;
                    }
                    else if (ifElseActivity.ElseLink != null && ifElseActivity.ElseLink.ToId == link.Id)
                    {
                        ifElseActivity.ElseLink = null;
                    }
				}

				editContext.SubmitChanges();
			}
		}

		private void DeleteSwimlane()
		{
			var swimlaneDiagramElementId = new Guid(Request.QueryString["elementId"] ?? Guid.Empty.ToString());

		    // An empty or missing elementId makes the command do nothing.
		    if (swimlaneDiagramElementId != Guid.Empty)
			{
				using (var editContext = DesignService.RequestEditContext(Workflow.Diagram))
				{
					var workflow = (WorkflowDiagram)editContext.RootWorkflowElement;
					var swimlaneDiagramElement = workflow.Elements.OfType<SwimlaneWorkflowDiagramElement>().First(e => e.Id == swimlaneDiagramElementId);

					if (swimlaneDiagramElement != null)
					{
						workflow.Elements.RemoveSwimlaneDiagramElement(swimlaneDiagramElement);
				    	editContext.SubmitChanges();
				    }
                }
			}
		}

		private void SaveItemSize()
		{
			var cellId = Request.QueryString["cellId"];
			var cellWidth = Request.QueryString["cellWidth"];
			var cellHeight = Request.QueryString["cellHeight"];
			var diagramId = Request.QueryString["diagramId"];

			// cellId may name an activity or a bare diagram element: an activity is mapped to its
			// element in the child diagram given by diagramId, otherwise the element is matched by
			// its own Id.
			if (!string.IsNullOrEmpty(cellId))
			{
				var activityId = new Guid(cellId);
				var childDiagramId = new Guid(diagramId);

				var activity = this.Workflow.GetActivity(activityId);
				var workflowDiagram = this.Workflow.GetChildDiagram(childDiagramId);

				WorkflowDiagramElement iNode;

                if (activity != null)
				{
					iNode = workflowDiagram.GetActivityDiagramElement(activity.Id);
				}
				else
				{
					iNode = workflowDiagram.Elements.FirstOrDefault(e => e.Id == activityId);
				}

				using (var editContext = DesignService.RequestEditContext(iNode))
				{
					iNode = (WorkflowDiagramElement)editContext.RootWorkflowElement;

					int width;
					int height;
					// The new size is submitted only when both width and height parse as integers;
					// otherwise the edit context is closed with no change.
					if (int.TryParse(cellWidth, out width) && int.TryParse(cellHeight, out height))
					{
						iNode.Width = width;
						iNode.Height = height;
						editContext.SubmitChanges();
					}
				}
			}
		}

		private void AddComment()
		{
			int pointX = 0;
			int pointY = 0;
			// A missing or non-numeric coordinate becomes 0, since int.TryParse sets its out value
			// to 0 on failure.
			Int32.TryParse(Request.QueryString["pointX"], out pointX);
			Int32.TryParse(Request.QueryString["pointY"], out pointY);

			using (var editContext = DesignService.RequestEditContext(Workflow.Diagram))
			{
				var workflowDiagram = (WorkflowDiagram)editContext.RootWorkflowElement;

                var newComment = new CommentWorkflowDiagramElement();
				newComment.Width = 100;
				newComment.Height = 60;
				newComment.PointX = pointX;
				newComment.PointY = pointY;

				// Add the comment element to the diagram
				workflowDiagram.Elements.Add(newComment);

				// Save your changes
				editContext.SubmitChanges();
			}
		}

		private void QuickBindWorkflowElements()
		{
			// Split the query string to get the Workflow Element list from our method
			var uidList = Request.QueryString["activityList"].Split(',');

			using (var editContext = DesignService.RequestEditContext(Workflow))
			{
				var workflow = (Workflow)editContext.RootWorkflowElement;

		        // Links each entry to the next one. For "a,b,c," the split yields four entries, so
		        // i runs 0 and 1 and creates a→b and b→c; the last entry is never a source.
		        for (var i = 0; i < uidList.Length - 2; i++)
		        {
					var sourceGuid = new Guid(uidList[i]);
					var targetGuid = new Guid(uidList[i + 1]);
					var link = new Link { SourceActivityId = sourceGuid, TargetActivityId = targetGuid, RedirectMode = WorkflowRedirectMode.LateralSlide };
	                
					workflow.Links.Add(link);
		        }

		        // Save your changes
		        editContext.SubmitChanges();
		    }
		}

		private void SaveItemPos()
		{
			var activityList = Request.QueryString["activityList"];
			var linkList = Request.QueryString["linkList"];
			var diagramId = new Guid(Request.QueryString["diagramId"]);

			// Both lists go through Update, but positions are written only for the activity list,
			// where isAct is true.
			Update(activityList, true, diagramId);
			Update(linkList, false, diagramId);
		}

		/// <summary>
		/// Parses a list of repeated "id;x;y;" groups, each field ended by a semicolon, and moves
		/// each named diagram element to the given point. Example: "G;12.7;40;" gives x 12 and y
		/// 40, because any decimal part is cut at the '.'. After each group the list is cut past
		/// its third semicolon, so a list whose last group lacks the final ';' makes IndexOf return
		/// -1 and Substring throw.
		/// </summary>
		private void Update(string list, bool isAct, Guid diagramId)
		{
		    var workflowDiagram = Workflow.GetChildDiagram(diagramId);
			var EmpLng = (int) (Session["EmpLng"] ?? 0);

			while (list.Length > 0)
			{
				// get idItem
				int iTest = list.IndexOf(";");
				var sKeyGuid = list.Substring(0, iTest);

				// get PointX
				int iStart = iTest + 1;
				int iLength = list.IndexOf(";", iStart) - iStart;
				var sLength = list.Substring(iStart, iLength);

				// get PointY
				int iStart2 = iStart + iLength + 1;
				int iLength2 = list.IndexOf(";", iStart2) - iStart2;
				var sLength2 = list.Substring(iStart2, iLength2);

				var keyGuid = new Guid(sKeyGuid);

				// Update activities
				if (isAct)
				{
					var activity = Workflow.GetActivity(keyGuid);
					WorkflowDiagramElement iNode;

					if (activity != null)
					{
						iNode = workflowDiagram.GetActivityDiagramElement(activity.Id);
					}
					else
					{
						iNode = workflowDiagram.Elements.FirstOrDefault(e => e.Id == keyGuid);
					}
					
					// Each element gets its own edit context, and SubmitChanges runs only when its
					// position actually changed.
					using (var editContext = DesignService.RequestEditContext(iNode))
					{
						iNode = (WorkflowDiagramElement)editContext.RootWorkflowElement;

						int i = sLength.IndexOf('.') > -1 ? sLength.IndexOf('.') : sLength.Length;
						var x = Int32.Parse(sLength.Substring(0, i));
						i = sLength2.IndexOf('.') > -1 ? sLength2.IndexOf('.') : sLength2.Length;
						var y = Int32.Parse(sLength2.Substring(0, i));

						if (iNode.PointX != x || iNode.PointY != y)
						{
							iNode.PointX = x;
							iNode.PointY = y;
							editContext.SubmitChanges();
						}
					}
				}

				list = list.Substring(iStart2 + iLength2 + 1);
			}
		}

		private void BindActivitiesWithCondition()
		{
		    IfElseActivity ifElseActivity;

		    using (var editContext = DesignService.RequestEditContext(Workflow))
			{
				// The new if/else activity's diagram element goes into the child diagram named by
				// diagramId rather than the main diagram.
				var diagramId = new Guid(Request.QueryString["diagramId"]);
                
                var workflow = (Workflow)editContext.RootWorkflowElement;

				ifElseActivity = new IfElseActivity();
				workflow.Activities.Add(ifElseActivity);

                var adiagramElement = new ActivityWorkflowDiagramElement();
				adiagramElement.ActivityRef.ToId = ifElseActivity.Id;

                workflow.GetChildDiagram(diagramId).Elements.AddActivityDiagramElement(adiagramElement);

				// Establish position on canvas if we were passed the mouse coordinates
                if (Request.QueryString["X"] != null && Request.QueryString["Y"] != null)
				{
					var pointX = (int)Convert.ToDouble(Request.QueryString["X"]);
					var pointY = (int)Convert.ToDouble(Request.QueryString["Y"]);

					adiagramElement.PointX = pointX;
					adiagramElement.PointY = pointY;
					adiagramElement.Color = System.Drawing.Color.FromArgb(6579320);
				}

				Link link = null;

				// There is a previously defined link that needs to be modified to point
				// to the new if/else activity
				var linkId = Guid.Empty;
				GuidUtil.TryParse(Request.QueryString["linkId"], out linkId);

				// With no linkId a new incoming link from sourceActivityId is created; otherwise
				// the existing link is retargeted at the new activity and keeps its own source.
				if (linkId == Guid.Empty)
				{
					link = new Link();
				}
				else
				{
					link = workflow.GetLink(linkId);
				}

				link.TargetActivityId = ifElseActivity.Id;
				link.RedirectMode = WorkflowRedirectMode.LateralSlide;

				if (linkId == Guid.Empty)
				{
					link.SourceActivityId = sourceActivityId;
					workflow.Links.Add(link);
				}

				// Create a new link pointing from our new if/else activity to the original target
				link = new Link();

				link.SourceActivityId = ifElseActivity.Id;
				link.TargetActivityId = targetActivityId;
				link.RedirectMode = WorkflowRedirectMode.LateralSlide;

                // The outgoing link to targetActivityId becomes the if/else activity's true
                // branch; no else branch is set here.
                ifElseActivity.IfTrueLink = new LinkReference(link.Id);

				workflow.Links.Add(link);

				// Save your changes
                editContext.SubmitChanges();
			}

			string sStartScript;

            // The script opens the condition wizard for the new activity in an 800×600 window,
            // centred on the screen by subtracting half the window size from half the available
            // screen size.
            this.Page.ClientScript.RegisterStartupScript(
				typeof(System.Web.UI.Page), "initialization",
					sStartScript = "<script type='text/javascript'> " +
                    "var iWizHeight = 600; var iWizWidth = 800; var iWizTop = window.top.screen.availHeight/2 - 300; var iWizLeft = window.top.screen.availWidth/2 - 400; " +
					"window.open('../../../Modules/Workflow/Wizard/ConditionWizard/IfElseActivityWizard.aspx?ActivityId=" + ifElseActivity.Id + "&WorkflowId=" + WorkflowId + "',null,'toolbar=no,location=no,directories=no,menubar=no,scrollbars=no,status=no,resizable=1,width=' + iWizWidth + ',height=' + iWizHeight + ',top=' + iWizTop + ',left=' + iWizLeft); </script>");
		}

		private void DeleteIfElseActivity()
		{
			using (var editContext = WorkflowRuntime.Engine.GetService<IWorkflowDesignService>().RequestEditContext(Workflow))
			{
				var workflow = (Workflow)editContext.RootWorkflowElement;

				// edgeId may name either an activity or a link: an activity is removed together
				// with its diagram element when one exists, otherwise the id is treated as a link
				// and that link is removed.
				var activity = workflow.GetActivity(edgeId);

				if (activity != null)
				{
					var diagramElement = workflow.DiagramManager.LookupDiagramElementByActivity(activity.Id);
					if (diagramElement != null)
					{
						diagramElement.Diagram.Elements.Remove(diagramElement);
					}
					workflow.Activities.Remove(activity);
				}
				else
				{
					var link = workflow.GetLink(edgeId);
					workflow.Links.Remove(link);
				}

				editContext.SubmitChanges();
			}
		}

		private void RefreshDiagram(int p)
		{
		}

		private void DelActivity()
		{
			using (var editContext = WorkflowRuntime.Engine.GetService<IWorkflowDesignService>().RequestEditContext(Workflow))
			{
				var workflow = (Workflow)editContext.RootWorkflowElement;

                // Both the activity's diagram element and the activity itself are removed in one
                // edit context and submitted together.
                var diagramElement = workflow.DiagramManager.LookupDiagramElementByActivity(activityId);

				diagramElement.Diagram.Elements.Remove(diagramElement);

				var activity = workflow.GetActivity(activityId);
				workflow.Activities.Remove(activity);

				editContext.SubmitChanges();
			}
		}

		// Insert a new if/else activity into the selected link and open its condition wizard
		private void BindIfElse()
		{
			using (var editContext = DesignService.RequestEditContext(Workflow))
			{
				var workflow = (Workflow)editContext.RootWorkflowElement;

                var activity = new IfElseActivity();
			    activityId = activity.Id;

				workflow.Activities.Add(activity);
				var link = workflow.Links.Where(l => l.Id == edgeId).FirstOrDefault();

                var diagramElement = new ActivityWorkflowDiagramElement();
                diagramElement.ActivityRef.ToId = activity.Id;
                workflow.Diagram.Elements.AddActivityDiagramElement(diagramElement);

                // The new activity is placed midway between the link's two ends: with ends at
                // (100,40) and (300,120) it lands at (200,80), using integer division.
                var diagramStartElement = workflow.Diagram.GetActivityDiagramElement(link.SourceActivityId);
                var diagramEndElement = workflow.Diagram.GetActivityDiagramElement(link.TargetActivityId);

                diagramElement.PointX = Convert.ToInt32((diagramStartElement.PointX + diagramEndElement.PointX) / 2);
                diagramElement.PointY = Convert.ToInt32((diagramStartElement.PointY + diagramEndElement.PointY) / 2);

				Link newLink = new Link();

				newLink.SourceActivityId = activity.Id;
				newLink.TargetActivityId = link.TargetActivityId;
				newLink.RedirectMode = WorkflowRedirectMode.LateralSlide;

                activity.IfTrueLink = new LinkReference(newLink.Id);

				workflow.Links.Add(newLink);

				// Retargeting the original link last completes the insertion: source → if/else →
				// old target, with the second hop as the true branch.
				link.TargetActivityId = activity.Id;

				// Save your changes
				editContext.SubmitChanges();
			}

			// The redirect runs after the using block, so the changes are already submitted; it
			// uses the activityId field set above.
			Response.Redirect("../../../Modules/Workflow/Wizard/ConditionWizard/IfElseActivityWizard.aspx?activityId=" + activityId + "&workflowId=" + WorkflowId);
		}

		/// <summary>
		/// Fetched from the workflow engine on every access instead of being cached.
		/// </summary>
		private IWorkflowDesignService DesignService
		{
			get
			{
				return WorkflowRuntime.Engine.GetService<IWorkflowDesignService>();
			}
		}
	}
}
