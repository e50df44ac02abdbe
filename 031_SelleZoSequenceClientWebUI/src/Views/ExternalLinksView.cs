/*
 * An ASP.NET server control that renders a one-row bar of links for a workflow instance: share,
 * questions, comments, trace and a print icon. CreateChildControls builds the cells once.
 * OnPreRender reads the ExternalLinksViewModel from DataContext, hides the whole bar when there is
 * no workflow instance, and hides each social cell the user may not use. It then fills in icons,
 * localized texts and onclick scripts that open popups carrying the instance id and culture names.
 * It also registers the client functions that those handlers call. DataContext must hold an
 * ExternalLinksViewModel before pre-render.
 */
using System;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Client.Utils;
using SelleZo.Sequence.Client.Views;
using SelleZo.Sequence.Client.Web.UI.Controls;
using SelleZo.Sequence.Client.Web.Utils;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.SocialFeatures;
using SelleZo.Sequence.Client.ViewModels;
using SelleZo.Sequence.Security.AccessControl;

namespace SelleZo.Sequence.Client.Web.UI.Views
{
    public class ExternalLinksView : Control, IExternalLinksUIView
    {
        private Table mainTable;
        private HyperLink traceLink;
        private HyperLink commentsLink;
        private HyperLink questionsLink;
        private HyperLink shareLink;
        private HtmlImage commentsIcon;
        private HtmlImage questionsIcon;
        private HtmlImage shareIcon;
        private HtmlImage printIcon;
        private HtmlImage traceIcon;
        /// <summary>
        /// The three social cells are kept as fields so OnPreRender can hide a whole cell, taking
        /// its icon, link and trailing separator with it. The trace and print cells are never
        /// hidden and stay local to CreateChildControls.
        /// </summary>
        private TableCell commentsCell;
        private TableCell questionCell;
        private TableCell shareCell;

        public ExternalLinksView()
        {
        }

        /// <summary>
        /// Only an ExternalLinksViewModel is useful here; any other value makes Model null.
        /// </summary>
        public object DataContext
        {
            get; set;
        }

        private string ImagePath
        {
            // Each icon is found by appending a file name to this theme folder, e.g. "print.png".
            get { return PathUtil.ThemePath + "WorkflowExplorer/Images/"; }
        }

        /// <summary>
        /// Looked up afresh on every access by walking Model through RootController to the
        /// workflow's extensions. It needs a non-null Model and WorkflowInstance. A null result
        /// means the workflow has no social extension, and every social access check below then
        /// returns false.
        /// </summary>
        private SelleZo.Sequence.SocialFeatures.WorkflowSocialFeatureExtension SocialFeatureExtension
        {
            get
            {
                return
                    Model.RootController.WorkflowInstance.Workflow.Extensions.Find
                        <WorkflowSocialFeatureExtension>();
            }
        }

        private ExternalLinksViewModel Model
        {
            get { return DataContext as ExternalLinksViewModel; }
        }

        /// <summary>
        /// The &amp;&amp; chain short-circuits, so CheckAccess is only asked for ViewQuestions once
        /// the extension exists and has questions and answers enabled.
        /// </summary>
        private bool ViewQuestionsAccess
        {
            get
            {
                return SocialFeatureExtension != null && SocialFeatureExtension.EnableQuestionsAndAnswers &&
                       Model.RootController.WorkflowInstance.AuthorizationContext.CheckAccess(
                           WorkflowRuntimeAuthorizedActions.ViewQuestions);
            }
        }

        private bool ViewCommentsAccess
        {
            get
            {
                return SocialFeatureExtension != null && SocialFeatureExtension.EnableComments &&
                       Model.RootController.WorkflowInstance.AuthorizationContext.CheckAccess(
                           WorkflowRuntimeAuthorizedActions.ViewComments);
            }
        }

        /// <summary>
        /// Sharing adds one more condition beyond the extension flag and the permission: the
        /// workflow's space must use organization-based authorization.
        /// </summary>
        private bool SharingAccess
        {
            get
            {
                bool result= SocialFeatureExtension != null && SocialFeatureExtension.EnableSharing &&
                       Model.RootController.WorkflowInstance.Workflow.Space.Authorization.AuthorizationMode ==
                       WorkflowSpaceAuthorizationMode.OrganizationBased &&
                       Model.RootController.WorkflowInstance.AuthorizationContext.CheckAccess(
                           WorkflowRuntimeAuthorizedActions.ShareInstance);

                return result;
            }
        }


        protected override void CreateChildControls()
        {
            // Clearing first means a second call rebuilds the row instead of appending a
            // duplicate.
            Controls.Clear();

            mainTable = new SimpleContainerTable();
            Controls.Add(mainTable);
            TableRow row = new TableRow();
            mainTable.Rows.Add(row);
            shareCell = new TableCell();
            row.Cells.Add(shareCell);
            shareIcon = new HtmlImage();
            shareCell.Controls.Add(shareIcon);
            // Label.Text is written without HTML encoding, so the entity renders as a space
            // between the icon and the link text.
            shareCell.Controls.Add(new Label { Text = "&nbsp;" });
            shareLink = new HyperLink();
            // The links get fixed server IDs; the trace link below gets none.
            shareLink.ID = "sharesLink";
            shareCell.Controls.Add(shareLink);

            // The separator lives inside the cell it follows, so hiding that cell also removes its
            // separator.
            Label separator = new Label { Text = "|" };
            shareCell.Controls.Add(separator);

            questionCell = new TableCell();
            row.Cells.Add(questionCell);
            questionsIcon = new HtmlImage();
            questionCell.Controls.Add(questionsIcon);
            questionCell.Controls.Add(new Label { Text = "&nbsp;" });
            questionsLink = new HyperLink();
            questionsLink.ID = "questionsLink";
            questionCell.Controls.Add(questionsLink);

            separator = new Label { Text = "|" };
            questionCell.Controls.Add(separator);

            commentsCell = new TableCell();
            row.Cells.Add(commentsCell);
            commentsIcon = new HtmlImage();
            commentsCell.Controls.Add(commentsIcon);
            commentsCell.Controls.Add(new Label { Text = "&nbsp;" });
            commentsLink = new HyperLink();
            commentsLink.ID = "commentsLink";
            commentsCell.Controls.Add(commentsLink);

            separator = new Label { Text = "|" };
            commentsCell.Controls.Add(separator);

            TableCell traceCell = new TableCell();
            row.Cells.Add(traceCell);

            traceIcon = new HtmlImage();
            traceCell.Controls.Add(traceIcon);
            traceCell.Controls.Add(new Label { Text = "&nbsp;" });
            traceLink = new HyperLink();
            traceCell.Controls.Add(traceLink);

            separator = new Label { Text = "|" };
            traceCell.Controls.Add(separator);
            // The print cell is last, so no separator precedes it from its own side, and it holds
            // only the icon.
            TableCell printCell = new TableCell();
            row.Cells.Add(printCell);
            printIcon = new HtmlImage();
            printCell.Controls.Add(printIcon);

        }

        protected override void OnPreRender(EventArgs e)
        {
            var viewModel = DataContext as ExternalLinksViewModel;
            // With no instance, nothing else can be built, because every popup URL needs its id.
            // Setting Visible to false suppresses rendering, but base.OnPreRender is still called
            // before returning.
            if (viewModel.RootController.WorkflowInstance == null)
            {
                Visible = false;
                base.OnPreRender(e);
                return;
            }

            Visible = true;

            // These checks only ever hide cells; the Visible flags set here are what the blocks
            // below test.
            if (!SharingAccess)
            {
                shareCell.Visible = false;
            }

            if (!ViewQuestionsAccess)
            {
                questionCell.Visible = false;
            }

            if (!ViewCommentsAccess)
            {
                commentsCell.Visible = false;
            }

            // When the extension is null, all three social cells have already been hidden, so this
            // guard only skips creating the executor.
            if (SocialFeatureExtension != null)
            {
                // The executor supplies CommentsCount and QuestionsCount. It is created even when
                // only the share cell is visible.
                SocialFeaturesExecutor executor = new SocialFeaturesExecutor(viewModel.RootController.WorkflowInstance);

                if (shareCell.Visible)
                {
                    shareIcon.Src = ImagePath + "sharingLink.png";
                    shareLink.Text = viewModel.ResourceProvider.GetResourceString("Share");
                    shareLink.NavigateUrl = "javascript://Share";
                    // The popup is centered on the screen: for a screen 1920 pixels wide, left =
                    // (1920 - 750) / 2 = 585. Naming the window Share plus the instance id makes
                    // repeated clicks reuse one window per instance. The id is formatted with
                    // invariant culture so the query value has no culture-specific separators.
                    shareLink.Attributes.Add("onclick",
                        string.Format(@"javascript: var width = 750; var height = 650;  
                                                       var left = (window.screen.availWidth - width) / 2;
                                                       var top = (window.screen.availHeight - height) / 2;
                                                       var win = window.open('{0}?type=Sharing&Extension=SelleZo.Sequence.SocialFeatures.WorkflowSocialFeatureExtension&workflowInstanceId={1}&culture={2}&uiculture={3}','Share{1}','status=no,top='+top+'px,left='+left+'px,width='+width+'px,height='+height+'px');
                                                       return false;",
                            PathUtil.WorkflowSharingUrl,
                            viewModel.RootController.WorkflowInstance.Id.ToString(NumberFormatInfo.InvariantInfo),
                            GlobalizationInfo.Current.Culture.Name,
                            GlobalizationInfo.Current.UICulture.Name));
                }

                if (commentsCell.Visible)
                {
                    commentsIcon.Src = ImagePath + "commentsLink.png";
                    // The resource string is a format with a {0} placeholder. With 3 comments, the
                    // placeholder becomes "3".
                    commentsLink.Text = string.Format(viewModel.ResourceProvider.GetResourceString("CommentsCount"),
                        executor.CommentsCount.ToString(NumberFormatInfo.InvariantInfo));
                    commentsLink.NavigateUrl = "javascript://View Comments";

                    // This handler calls submitForm(win) and then win.focus(). It depends on the
                    // script registered at the end of this method being on the page.
                    commentsLink.Attributes.Add("onclick",
                        string.Format(@"javascript: var width = 750; var height = 650;  
                                                       var left = (window.screen.availWidth - width) / 2;
                                                       var top = (window.screen.availHeight - height) / 2;
                                                       var win = window.open('{0}?workflowInstanceId={1}&culture={2}&uiculture={3}','Comments{1}','status=no,top='+top+'px,left='+left+'px,width='+width+'px,height='+height+'px');
                                                       submitForm(win);
                                                       win.focus();
                                                       return false;",
                            PathUtil.ShowCommentsUrl,
                            viewModel.RootController.WorkflowInstance.Id.ToString(NumberFormatInfo.InvariantInfo),
                            GlobalizationInfo.Current.Culture.Name,
                            GlobalizationInfo.Current.UICulture.Name));

                    UIExtensions.RegisterControlOnClient(this, commentsLink);
                }

                if (questionCell.Visible)
                {
                    questionsIcon.Src = ImagePath + "QandALink.png";
                    questionsLink.Text = string.Format(viewModel.ResourceProvider.GetResourceString("QuestionsCount"),
                        executor.QuestionsCount.ToString(NumberFormatInfo.InvariantInfo));
                    questionsLink.NavigateUrl = "javascript://View Questions";
                    // Same pattern as comments but 800 pixels wide, with the window named
                    // Questions plus the instance id.
                    questionsLink.Attributes.Add("onclick",
                        string.Format(@"javascript: var width = 800; var height = 650; 
                                                           var left = (window.screen.availWidth - width) / 2;
                                                           var top = (window.screen.availHeight - height) / 2;
                                                           var win = window.open('{0}?workflowInstanceId={1}&culture={2}&uiculture={3}','Questions{1}','status=no,top='+top+'px,left='+left+'px,width='+width+'px,height='+height+'px');
                                                           submitForm(win);
                                                           win.focus();
                                                           return false;",
                            PathUtil.ShowQuestionstUrl,
                            viewModel.RootController.WorkflowInstance.Id.ToString(NumberFormatInfo.InvariantInfo),
                            GlobalizationInfo.Current.Culture.Name,
                            GlobalizationInfo.Current.UICulture.Name));

                    UIExtensions.RegisterControlOnClient(this, questionsLink);
                }
            }

            
            // Trace is set up whether or not the social extension exists. Its 700 by 500 popup is
            // named ProcessWall plus the instance id and does not call submitForm.
            traceLink.Text = viewModel.ResourceProvider.GetResourceString("Trace");
            traceLink.NavigateUrl = "javascript://View Trace";
            traceIcon.Src = ImagePath + "p-wall.png";
            traceLink.Attributes.Add("onclick",
                string.Format(@"javascript: var width = 700; var height = 500; 
                                                           var left = (window.screen.availWidth - width) / 2;
                                                           var top = (window.screen.availHeight - height) / 2;                                                            
                                                           var win = window.open('{0}?workflowInstanceId={1}&culture={2}&uiculture={3}','ProcessWall{1}','status=no,top='+top+'px,left='+left+'px,width='+width+'px,height='+height+'px');
                                                           win.focus();
                                                           return false;",
                    PathUtil.TraceUrl,
                    viewModel.RootController.WorkflowInstance.Id.ToString(NumberFormatInfo.InvariantInfo),
                        GlobalizationInfo.Current.Culture.Name,
                        GlobalizationInfo.Current.UICulture.Name));

            // The image has no link around it, so Alt carries the localized label. The onclick
            // handler prints the current page and returns false, and the pointer cursor makes the
            // image look clickable.
            printIcon.Alt = viewModel.ResourceProvider.GetResourceString("Print");
            printIcon.Attributes.Add("onclick", "javascript:window.print();return false;");
            printIcon.Src = ImagePath + "print.png";
            printIcon.Style.Add(HtmlTextWriterStyle.Cursor, "pointer");


            // UpdateComments and UpdateQuestions set link text through $sq on client variables
            // named commentsLink and questionsLink. submitForm submits "#form1" in the popup only
            // under Internet Explorer versions other than 9.0, and it silently ignores any error.
            // The script is registered even when the social cells are hidden.
            string script = @"
                    function UpdateComments(text)
                    {
                        $sq(commentsLink).text(text);
                    }

                    function UpdateQuestions(text)
                    {
                        $sq(questionsLink).text(text);
                    }

                    function submitForm(win)
                    {
                    try
                    {
                        if(jQuery.browser.msie && jQuery.browser.version != ""9.0"" && typeof(win.$sq) != ""unknown"" )
                         {
                              win.$sq(""#form1"").submit();           
                         }
                    }
                    catch(err)
                    {
                    }
                        
                    }
                ";

            // The key is fixed, so registering again for the same page with the same type and key
            // adds the script only once.
            RegisterStartupScript("registerUpdateSocialFeaturesFunctions", script, true);

            base.OnPreRender(e);
        }

        

        protected override void Render(HtmlTextWriter writer)
        {
            // The CSS class is applied at render time, after every pre-render change.
            mainTable.CssClass = "weTopBarLinksContainer";
            base.Render(writer);
        }

        /// <summary>
        /// A ScriptManager on the page is preferred, which lets the script also reach the client
        /// during partial-page updates. Otherwise the page's ClientScript is used. Without a Page,
        /// nothing is registered. typeof(Control) is used as the type part of the key, so any other
        /// caller using the same type and key would collide with this one.
        /// </summary>
        private void RegisterStartupScript(string key, string script, bool addScriptTag)
        {
            Page page = Page;
            if (page != null)
            {
                if (ScriptManager.GetCurrent(page) != null)
                {
                    ScriptManager.RegisterStartupScript(page, typeof(Control), key, script, addScriptTag);
                    return;
                }
                page.ClientScript.RegisterStartupScript(typeof(Control), key, script, addScriptTag);
            }
        }
    }
}
