/*
 * Designer view for an activity's one-click action: an expiration value and a list of commands.
 * The commands are copied into a DataTable stored in ViewState, each row numbered by a running
 * Index, and the grid is rebound from that table on every render. Each row's edit button opens a
 * modal command wizard whose client callback writes the returned name, alias and description into
 * that row's text boxes. Adding a command appends a blank row and opens its editor automatically
 * through a startup script. Removing a command edits the workflow directly and forces the table to
 * be rebuilt. SaveTo writes only the expiration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Runtime;
using System.Web.Hosting;

namespace SelleZo.Sequence.Design.Web.UI.Extensions.Activities.Oca
{
    public class OneClickActionDetails : ActivityDesignerView
    {
        private const string commandTableName = "commandCollection";
        private const string nameColumnName = "name";
        private const string aliasColumnName = "alias";
        private const string descriptionColumnName = "description";
        private const string indexColumnName = "index";
        /// <summary>
        /// -1 means no row was added in this request. This field is not kept in ViewState, so it
        /// resets on every request.
        /// </summary>
        private int newRowIndex = -1;
        /// <summary>
        /// Client ID of the newly added row's edit button. It is set during data binding and read
        /// in OnPreRender.
        /// </summary>
        private string newRowEditButtonId = string.Empty;

        protected TextBox expirationTextBox;
        protected RequiredFieldValidator vldexpiration;
        protected GridView CommandsGridView;
        protected Label NewLabel;
        protected LinkButton AddCommandButton;

        private Activity Activity { get { return base.Host.WorkflowElement; } }
        private IActivityOneClickActionExtension OneClickActionExtension { get { return GetOneClickExtension(Activity); } }

        /// <summary>
        /// Kept in ViewState so the grid's rows survive postbacks.
        /// </summary>
        protected DataTable CommandCollection
        {
            get { return ViewState.Get<DataTable>("CommandCollection"); }
            set { ViewState.Set("CommandCollection", value); }
        }
        
        /// <summary>
        /// The next row number to assign, also kept in ViewState.
        /// </summary>
        protected int Index
        {
            get { return ViewState.Get<int>("Index"); }
            set { ViewState.Set("Index", value); }
        }        

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Handlers are attached on every load because event wiring is not kept between
            // requests.
            CommandsGridView.RowDataBound += OnRowDataBound;
            AddCommandButton.Click += OnAddCommandButtonClick;
        }


        protected void OnAddCommandButtonClick(object sender, EventArgs e)
        {
            // The table is rebuilt from the activity's saved commands before the blank row is
            // added. For example, with 3 commands the rows are numbered 0 to 2, the new row gets
            // 3, and Index becomes 4.
            CreateCommandTable();
            DataRow newRow = CommandCollection.NewRow();
            // Recorded before the increment so OnRowDataBound can recognise the new row.
            newRowIndex = Index;
            newRow[indexColumnName] = Index++;
            CommandCollection.Rows.Add(newRow);
            
        }

        protected void OnRowDataBound(object sender, GridViewRowEventArgs e)
        {
            // Header, footer and other non-data rows have no command behind them.
            if (e.Row.RowType != DataControlRowType.DataRow)
            {
                return;
            }

            TextBox nameTxtBox = (TextBox)e.Row.FindControl("NameTextBox");
            TextBox aliasTxtBox = (TextBox)e.Row.FindControl("AliasTextBox");
            TextBox descrTxtBox = (TextBox)e.Row.FindControl("DescriptionTextBox");

            // Grid rows are matched to table rows by position.
            DataRow currentRow = CommandCollection.Rows[e.Row.RowIndex];
            nameTxtBox.Text = (currentRow[nameColumnName] ?? String.Empty).ToString();
            aliasTxtBox.Text = (currentRow[aliasColumnName] ?? String.Empty).ToString();
            descrTxtBox.Text = (currentRow[descriptionColumnName] ?? String.Empty).ToString();

            Button editButton = (Button)e.Row.FindControl("EditButton");
            
            ShowModalDialogOptions options = new ShowModalDialogOptions(this);
        
            StringBuilder script = new StringBuilder();
            // The callback receives an array from the dialog. When it is defined, its first three
            // items fill the name, alias and description boxes. It returns false so the button
            // does not submit.
            script.Append("function(val){\n if (val != undefined){ \n");
            script.AppendFormat("document.getElementById('{0}').value = val[0];\n", nameTxtBox.ClientID);
            script.AppendFormat("document.getElementById('{0}').value = val[1];\n", aliasTxtBox.ClientID);
            script.AppendFormat("document.getElementById('{0}').value = val[2];\n", descrTxtBox.ClientID);
            script.Append(" }; return false; }\n");
            options.CancelPostBack = true;
            options.ClientCallback = script.ToString();
            options.Width = Unit.Pixel(700);
            options.Height = Unit.Pixel(650);
            options.ShowStatusBar = false;
            options.Scrollable = false;
            options.Center = true;
            // The row's number is passed as Index so the command wizard can address that command.
            options.Url = String.Format("~/Web/UI/Extensions/Activities/Oca/OneClickCommandWizard.aspx?workflowId={0}&activityId={1}&Index={2}",
                    Activity.Workflow.Id, Activity.Id, currentRow[indexColumnName]);
            
           
            editButton.OnClientClick = this.Page.ClientScript.GetShowModalDialogReference(options);

            ImageButton delButton = (ImageButton)e.Row.FindControl("DeleteButton");
            delButton.CommandArgument = currentRow[indexColumnName].ToString();

            // Finds the row added in this request so its editor can be opened automatically.
            if (int.Parse(currentRow[indexColumnName].ToString()) == newRowIndex)
            {
                newRowEditButtonId = editButton.ClientID;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            this.RegisterControlOnClient(AddCommandButton);
            this.RegisterControlOnClient(CommandsGridView);

            // On the first render the expiration and the command table are loaded from the
            // activity. Later renders keep the ViewState copy until Initialized is cleared.
            if (!Initialized)
            {
                expirationTextBox.Text = GetOneClickExtension(Activity).OneClickAction.Expiration.ToString();
                CreateCommandTable();

                Initialized = true;
            }

            

            CommandsGridView.DataSource = CommandCollection;
            // Binding runs OnRowDataBound for each row, which sets newRowEditButtonId before the
            // startup script below uses it.
            CommandsGridView.DataBind();
            
            base.OnPreRender(e);

            if (newRowIndex > -1)
            {
                // Clicks the new row's edit button once the page loads, so the command dialog
                // opens straight after Add.
                this.Page.ClientScript.RegisterStartupScript(typeof(Page), "openWizard", "document.getElementById(\"" 
                    + newRowEditButtonId + "\").click();", true);                
            }
        }

        protected void OnRowCommand(object sender, GridViewCommandEventArgs e)
        {
            try
            {
                Activity activity;
                using (WorkflowEditContext context = Host.GetDesigner().RequestEditContext(out activity))
                {
                    IActivityOneClickActionExtension oca = GetOneClickExtension(activity);
                    if (e.CommandName == "Remove")
                    {
                        OneClickActionCommandCollection commands = oca.OneClickAction.Commands;
                        int indx;
                        // Row numbers from CreateCommandTable match positions in Commands, so the
                        // argument is used as a position.
                        int.TryParse(e.CommandArgument.ToString(), out indx);
                        // A command is removed, validated and submitted only when the position is
                        // below Count.
                        if (commands.Count > indx)
                        {
                            commands.Remove(commands.ElementAt(indx));
                            context.Validate();
                            context.SubmitChanges();
                        }

                        // Clearing Initialized makes the next OnPreRender rebuild the table from
                        // the updated commands.
                        Initialized = false;
                    }
                }
             }
            catch (Exception ex)
            {
                // Failures are only written to the event log and are not shown to the user.
                DiagnosticUtility.EventLog.LogError("OneClickActionDetails.ascx " + ex.Message, ex);
            }
        }

        private void CreateCommandTable()
        {
            // Numbering restarts at 0, so each row's index equals the command's position in
            // Commands.
            Index = 0;
            DataTable table = new DataTable(commandTableName);
            // Columns added without a type hold strings.
            table.Columns.Add(nameColumnName);
            table.Columns.Add(aliasColumnName);
            table.Columns.Add(descriptionColumnName);
            table.Columns.Add(indexColumnName);

            foreach (OneClickActionCommand cmd in GetOneClickExtension(Activity).OneClickAction.Commands)
            {
                DataRow row = table.NewRow();
                row[nameColumnName] = cmd.Name;
                row[aliasColumnName] = cmd.Alias;
                row[descriptionColumnName] = cmd.Description;
                row[indexColumnName] = Index++;
                table.Rows.Add(row);
            }

            CommandCollection = table;
        }

        private IActivityOneClickActionExtension GetOneClickExtension(Activity act)
        {
            return act.Extensions.Find<IActivityOneClickActionExtension>();
        }

        /// <summary>
        /// Only the expiration is written here. Commands are changed by the command wizard and by
        /// the Remove command.
        /// </summary>
        public override void SaveTo(SelleZo.Sequence.Activity workflowElement)
        {
            base.SaveTo(workflowElement);

            IActivityOneClickActionExtension oca = GetOneClickExtension(workflowElement);            

            int expiration = 0;
            // Text that does not parse as an int stores an expiration of 0.
            int.TryParse(expirationTextBox.Text, out expiration);
            oca.OneClickAction.Expiration = expiration;
        }
    }
}
