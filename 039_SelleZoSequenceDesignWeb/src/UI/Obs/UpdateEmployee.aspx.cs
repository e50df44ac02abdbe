/*
 * Shows an employee record for editing, or a blank form for adding one when the Id (or EmpId)
 * request value is zero. On the first request OnLoad localizes the labels, binds the calendar,
 * time zone, language and title lists, loads the employee's fields and picture, and then decides
 * which controls are usable. OnPreRender and AddJSVariables run on every request and push values
 * to the client. A save postback runs btnUpdate_Click, which updates or inserts through
 * ObsService, stores or removes the picture, and answers with a startup script that shows an
 * alert. GetAccessPermission computes the access level for the edited employee.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Resources;
using System.ComponentModel;
using System.Text;
using System.Drawing;
using System.IO;

using Resources = SelleZo.Sequence.Design.Web.UI.Tables.Resources;

using SelleZo.Sequence;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Design.Utils;
using SelleZo.Sequence.Design.Web.UI.Tables;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Web.Security;

namespace SelleZo.Sequence.Design.Web.UI.Obs
{
    // Inside the namespace, so that it is found before the SelleZo.Sequence.Resources namespace.
    using Resources = SelleZo.Sequence.Design.Web.UI.Tables.Resources;

    /// <summary>
    /// UpdateEmployee is used in the OBS management for adding Employee or making changes
    /// to an existing one. It manages database communication and UI interaction.
    /// </summary>
    public class UpdateEmployee : Tables.EntityQueryPage
    {
        #region Declarations

        protected SelleZo.Sequence.Web.UI.DataManagerControl dmDataManager;

        protected System.Web.UI.WebControls.Label FirstNameLabel;
        protected System.Web.UI.WebControls.TextBox FirstNameTextBox;

        protected System.Web.UI.WebControls.Label LastNameLabel;
        protected System.Web.UI.WebControls.TextBox LastNameTextBox;

        protected System.Web.UI.WebControls.Label TitleLabel;
        protected SelleZo.Sequence.Forms.Web.UI.Controls.ComboBox TitleComboBox;
        protected SelleZo.Sequence.Forms.Web.UI.Controls.DataSource EmployeeTitles;

        protected System.Web.UI.WebControls.Label DomainLabel;
        protected System.Web.UI.WebControls.TextBox DomainTextBox;

        protected System.Web.UI.WebControls.Label TimeZoneLabel;
        protected SelleZo.Sequence.Forms.Web.UI.Controls.ComboBox TimeZoneComboBox;

        protected System.Web.UI.WebControls.CheckBox ActiveCheckBox;

        protected System.Web.UI.WebControls.Label EmailLabel;
        protected System.Web.UI.WebControls.TextBox EmailTextBox;

        protected System.Web.UI.WebControls.Label CalendarLabel;
        protected SelleZo.Sequence.Forms.Web.UI.Controls.ComboBox CalendarComboBox;

        protected System.Web.UI.WebControls.Label UILanguageLabel;
        protected SelleZo.Sequence.Forms.Web.UI.Controls.ComboBox UILanguageComboBox;
        protected SelleZo.Sequence.Forms.Web.UI.Controls.DataSource Languages;

        protected System.Web.UI.WebControls.Label UserNameLabel;
        protected System.Web.UI.WebControls.TextBox UserNameTextBox;

        protected System.Web.UI.WebControls.PlaceHolder ChangePasswordPlaceHolder;
        protected System.Web.UI.WebControls.Label PasswordLabel;
        protected System.Web.UI.WebControls.LinkButton ChangePasswordLinkButton;

        protected System.Web.UI.WebControls.PlaceHolder SetPasswordPlaceHolder;
        protected System.Web.UI.WebControls.Label SetPasswordLabel;
        protected System.Web.UI.WebControls.TextBox SetPasswordTextBox;

        protected System.Web.UI.WebControls.Label ConfirmPasswordLabel;
        protected System.Web.UI.WebControls.TextBox ConfirmPasswordTextBox;

        protected System.Web.UI.WebControls.CheckBox GlobalAdministratorCheckBox;

        protected System.Web.UI.WebControls.Image EmployeeImage;
        protected SelleZo.Sequence.Forms.Web.UI.Controls.AsyncFileUpload EmployeeImageAsyncUpload;
        protected System.Web.UI.WebControls.LinkButton RemoveImageLinkButton;
        /// <summary>
        /// Carries the client's request to drop the picture. SavePicture removes the picture only
        /// when this value is "1" and no single new file was uploaded, then resets it to "0".
        /// </summary>
        protected System.Web.UI.WebControls.HiddenField RemoveImageHidden;

        protected SelleZo.Sequence.Forms.Web.UI.Controls.Button SaveButton;

        protected SelleZo.Sequence.Forms.Web.UI.Controls.Button btnClose;

        /// <summary>
        /// Time of the stored picture's last change, set only by FillEmployeeData.
        /// DateTime.MinValue means none is known, which hides the Remove link. It is a plain field,
        /// not view state, so it holds a value only during the request that called
        /// FillEmployeeData.
        /// </summary>
        private DateTime pictureUpdatedAt = DateTime.MinValue;

        protected System.Web.UI.WebControls.Panel EditRolesPanel;

        protected System.Web.UI.WebControls.Label EditEmployeesRoleNoteLabel;

        protected System.Web.UI.WebControls.HyperLink RolesManagementHyperLink;

        #endregion Declarations

        #region EmployeeID property

        /// <summary>
        /// Returns the int representation of request parameter 'Id' (or 'EmpId'),
        /// kept in the view state. Is 0 when a new record is added.
        /// </summary>
        private int EmployeeId
        {
            get
            {
                int empId = 0;

                // The id is parsed from the request once and cached in view state, so postbacks
                // read it back from there. For example, ?Id=42 gives 42, and ?EmpId=7 is used only
                // when Id is absent or empty. int.Parse throws when neither value is present or
                // the value is not an integer, and every caller of this property then sees that
                // exception.
                if (ViewState["EmpId"] == null)
                {
                    string st = Request["Id"];
                    if (String.IsNullOrEmpty(st))
                    {
                        st = Request["EmpId"];
                    }

                    ViewState["EmpId"] = empId = int.Parse(st);
                }
                else
                {
                    empId = int.Parse(ViewState["EmpId"].ToString());
                }
                return empId;
            }
        }
        #endregion EmployeeID property

        private bool DisplayRemoveImage
        {
            // True only for an existing employee whose picture timestamp was loaded. Because only
            // FillEmployeeData sets the timestamp, EnableDisableControls must run after it for the
            // Remove link to appear.
            get { return (this.pictureUpdatedAt != DateTime.MinValue && this.EmployeeId != 0); }
        }

        #region Table data manipulation

        protected void dmDataManager_DataContextManagerCreating(object sender, SelleZo.Sequence.Web.UI.DataManagerControlEventArgs e)
        {
            // The model is looked up by the page's EntityNamespace and handed to a
            // TableDataContextManager, so queries made through the data manager use its extended
            // load options.
            EntityDataModel dataModel = Engine.GetService<IEntityDataModelService>().GetDataModel(EntityNamespace);

            e.DataContextManager = new TableDataContextManager(dataModel, Engine);
        }

        /// <summary>
        /// Context manager whose query providers include, in their load options, every association
        /// of each default-container query's element type. Related entities are therefore requested
        /// together with the query results.
        /// </summary>
        private class TableDataContextManager : DataContextManager
        {
            internal TableDataContextManager(DataModel primaryModel, IServiceProvider serviceProvider)
                : base(primaryModel, serviceProvider)
            {
            }

            protected override IEntityProvider CreateQueryProvider(EntityModel model)
            {
                // The base provider is kept and only its LoadOptions are extended. For example, a
                // query over an element type with two associations adds both of them to the same
                // options object.
                IEntityProvider provider = base.CreateQueryProvider(model);
                EntityLoadOptions loadOptions = provider.LoadOptions;
                foreach (EntityQuery query in model.DefaultContainer.Queries)
                {
                    foreach (var association in query.ElementType.Associations)
                    {
                        loadOptions.Include(association);
                    }
                }
                return provider;
            }
        }

        #endregion

        #region Events

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Button captions are set on every request, outside the first-request block. A nonzero
            // id labels the save button Update, and zero labels it Add.
            if (EmployeeId != 0)
            {
                SaveButton.Text = Resources.RsButtons.Update;
            }
            else
            {
                SaveButton.Text = Resources.RsButtons.Add;
            }
            btnClose.Value = Resources.RsButtons.Close;
            ChangePasswordLinkButton.Text = Resources.RsButtons.ChangePassword;

            if (!IsPostBack)
            {                
                // Lists are bound only on the first request and before FillEmployeeData, because
                // selecting the employee's title, language, calendar and time zone needs the items
                // to be there first.
                FillLabels();
                FillCalendars();
                FillTimeZones();

                UILanguageComboBox.DataBind();
                TitleComboBox.DataBind();

                // With no permission the form stays empty. Otherwise a new employee gets the
                // current user's UI culture as default language and the default picture URL for
                // user id 0, while an existing employee is loaded from the database.
                if (this.Permission != TablePermissionAccess.None)
                {
                    if (EmployeeId == 0)
                    {
                        this.UILanguageComboBox.SelectedValue = this.CurrentUser.CurrentUserInfo.Culture.Name;

                        this.EmployeeImage.ImageUrl = "DisplayUserPicture.axd?userId=0&width=168&height=168";
                    }
                    else
                    {
                        FillEmployeeData();
                    }
                    // Only writers get the client handler that opens ChangePassword.aspx for this
                    // id in a modal dialog. Returning false keeps the link from posting back.
                    if (this.Permission == TablePermissionAccess.Write)
                        ChangePasswordLinkButton.Attributes["onclick"] = "top.showModalDialog('Web/UI/Obs/ChangePassword.aspx?EmpId=" + EmployeeId + "',null,'height=188" + ",width=450" + ",status=no" + ",toolbar=no" + ",menubar=no" + ",location=no');return false;";
                }

                // Anyone without write access loses the save button and the change-password link,
                // so no update postback is offered to them.
                if (this.Permission != TablePermissionAccess.Write)
                {
                    this.SaveButton.Visible = this.ChangePasswordLinkButton.Enabled = false;
                }
                // Must follow FillEmployeeData, because DisplayRemoveImage depends on the picture
                // timestamp that FillEmployeeData sets.
                EnableDisableControls();
            }
            // Runs on every request, postbacks included, so the alert texts used by
            // btnUpdate_Click's startup script are defined on every response.
            AddJSVariables();
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // The link to role management for the group is shown only on the first request, and
            // only when both opener and groupID are passed.
            if (!this.IsPostBack && this.Request["opener"] != null && this.Request["groupID"] != null)
            {
                this.RolesManagementHyperLink.NavigateUrl = String.Format("~/Web/UI/Obs/OrganizationTree/RolesInGroup.aspx?GroupId={0}", Request["groupId"]);
                this.EditRolesPanel.Visible = true;
            }

            // Done on every request, so the registration is present after postbacks as well.
            this.RegisterControlOnClient(this.FirstNameTextBox);
            this.RegisterControlOnClient(this.LastNameTextBox);
            this.RegisterControlOnClient(this.UserNameTextBox);
            this.RegisterControlOnClient(this.SetPasswordTextBox);
            this.RegisterControlOnClient(this.ConfirmPasswordTextBox);
        }

        protected override void SetStyles()
        {
            DesignUtils.RegisterStyleSheet(Page, "obscss", "~/Web/UI/Resources/Styles/Obs/Obs.css");
        }

        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {

        }

        #endregion

        #region Functions

        /// <summary>
        /// Fill CalendarComboBox with descriptions from the database.
        /// </summary>
        protected void FillCalendars()
        {
            IDataReader reader = null;
            try
            {
                // The reader is bound directly and closed in finally whether binding worked or
                // not. A failure is only logged and leaves the calendar list unbound.
                reader = AdministrationService.GetCalendars();
                CalendarComboBox.DataSource = reader;
                CalendarComboBox.DataBind();
            }
            catch (Exception ex)
            {
                Util.LogError(ex, "Tables/UpdateEmployee.aspx", "FillCalendars");
            }
            finally
            {
                if (reader != null && !reader.IsClosed)
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// Fill all labels in the pages with specified text from the resources.
        /// </summary>
        protected void FillLabels()
        {
            try
            {
                FirstNameLabel.Text = Resources.RsFieldLabels.FirstName;
                LastNameLabel.Text = Resources.RsFieldLabels.LastName;
                UserNameLabel.Text = Resources.RsFieldLabels.UserName;
                PasswordLabel.Text = Resources.RsFieldLabels.Password;
                SetPasswordLabel.Text = Resources.RsFieldLabels.Password;
                ConfirmPasswordLabel.Text = Resources.RsFieldLabels.ConfirmPassword;
                TitleLabel.Text = Resources.RsFieldLabels.Title;
                EmailLabel.Text = Resources.RsFieldLabels.Email;
                GlobalAdministratorCheckBox.Text = Resources.RsFieldLabels.GlobalAdministrator;
                DomainLabel.Text = Resources.RsFieldLabels.Domain;
                ActiveCheckBox.Text = Resources.RsFieldLabels.Active;
                UILanguageLabel.Text = Resources.RsFieldLabels.InterfaceLanguage;
                CalendarLabel.Text = Resources.RsFieldLabels.Calendar;

                TimeZoneLabel.Text = Resources.RsFieldLabels.TimeZone;

                // The master page may lack a title label, so the title is set only when the label
                // is found. Its text depends on whether a new employee is being added.
                Label TableTitleLabel = Master.FindControl<Label>("TableTitleLabel");
                if (TableTitleLabel != null)
                {
                    if (EmployeeId == 0)
                    {
                        TableTitleLabel.Text = Resources.RsFieldLabels.AddNewEmployee;
                    }
                    else
                    {
                        TableTitleLabel.Text = Resources.RsFieldLabels.EditEmployeeDetails;
                    }
                }
                RemoveImageLinkButton.Text = Resources.RsFieldLabels.Remove;

                this.EditEmployeesRoleNoteLabel.Text = Resources.RsFieldLabels.EditRolesInGroup;
                this.RolesManagementHyperLink.Text = Resources.RsFieldLabels.EditRolesInGroupLink;
            }
            catch (Exception ex)
            {
                // Any resource or control failure is logged, and the labels after the failing one
                // stay unset.
                Util.LogError(ex, "Tables/UpdateEmployee.aspx", "FillLabels");
            }
        }

        protected void FillTimeZones()
        {
            // Items come from the time zones installed on the server, as returned by
            // TimeZoneInfo.GetSystemTimeZones.
            TimeZoneComboBox.DataSource = TimeZoneInfo.GetSystemTimeZones();
            TimeZoneComboBox.DataBind();
        }

        /// <summary>
        /// Enables or hides controls according to the current user and the edited employee.
        /// </summary>
        protected void EnableDisableControls()
        {
            // The administrator flag comes from a fresh lookup of the signed-in user. Only an
            // administrator can therefore change the global administrator checkbox of the edited
            // employee.
            IUserInfo senderUser = ObsService.GetUserByUserId(this.CurrentUser.CurrentUserInfo.UserId);

            GlobalAdministratorCheckBox.Enabled = senderUser.IsAdministrator;

            // A new employee needs an initial password typed here, so the set-password fields
            // replace the change-password link. For an existing employee both placeholders keep
            // their markup defaults.
            if (EmployeeId == 0)
            {
                ChangePasswordPlaceHolder.Visible = false;
                SetPasswordPlaceHolder.Visible = true;
            }

            if (!this.DisplayRemoveImage)
            {
                RemoveImageLinkButton.Visible = false;
                RemoveImageHidden.Visible = false;
            }
        }

        /// <summary>
        /// Get employee data from the database and fill all controls on the form.
        /// </summary>
        protected void FillEmployeeData()
        {
            try
            {
                int empid = EmployeeId;

                IObsPictureService pictureService = this.Engine.GetService<IObsPictureService>();

                SelleZo.Sequence.Obs.User employee = ObsService.GetUserByUserId(empid);

                // The timestamp drives both DisplayRemoveImage and the updatedAt part of the image
                // URL, so a changed picture gets a new URL.
                this.pictureUpdatedAt = pictureService.GetUserPictureUpdatedAt(empid);

                FirstNameTextBox.Text = employee.FirstName;
                UserNameTextBox.Text = employee.UserName;
                LastNameTextBox.Text = employee.LastName;

                TitleComboBox.TrySetSelectedValue(employee.Title.ToString());
                EmailTextBox.Text = employee.Email;
                GlobalAdministratorCheckBox.Checked = employee.IsAdministrator;
                DomainTextBox.Text = employee.Domain;
                ActiveCheckBox.Checked = employee.IsActive;

                UILanguageComboBox.TrySetSelectedValue(employee.Culture.Name);

                CalendarComboBox.SelectedValue = employee.CalendarId.ToString();

                this.EmployeeImage.ImageUrl = String.Format("DisplayUserPicture.axd?userId={0}&width=168&height=168&updatedAt={1}", empid, this.pictureUpdatedAt.Ticks);

                // A stored null time zone leaves the list's current selection unchanged.
                if (employee.TimeZone != null)
                {
                    TimeZoneComboBox.SelectedValue = employee.TimeZone.Id;
                }

            }
            catch (Exception ex)
            {
                // Errors are logged, and the form stays partly filled with whatever fields were
                // set before the failure.
                Util.LogError(ex, "Tables/UpdateEmployee.aspx", "FillEmployeeData");
            }
        }

        /// <summary>
        /// Update the employee in the database and give a feedback to the user about the operation.
        /// </summary>
        protected void btnUpdate_Click(object sender, EventArgs e)
        {
            // The reply is built as one script block. Its opening is written first, the success
            // path adds a btnClose_onclick call, and the alert chosen by the outcome is appended
            // last, before the closing tag.
            StringBuilder retVal = new StringBuilder();
            retVal.Append("\n<script type=\"text/javascript\">\n<!--\n\t");
            string jScript = string.Empty;

            SelleZo.Sequence.Obs.User employee = null;

            try
            {
                if (EmployeeId != 0)
                {
                    // UPDATE
                    int empid = EmployeeId;

                    employee = ObsService.GetUserByUserId(empid);

                    employee.FirstName = FirstNameTextBox.Text;
                    employee.LastName = LastNameTextBox.Text;
                    employee.UserName = UserNameTextBox.Text;
                    employee.Email = EmailTextBox.Text;
                    employee.Domain = DomainTextBox.Text;
                    // Selected values are converted as they are saved. The language value becomes
                    // a CultureInfo, a time zone value of "0" becomes null and any other is looked
                    // up by system id, the title is parsed as an int and the calendar as a Guid. A
                    // value that cannot be converted throws and ends in the general catch.
                    employee.Culture = new System.Globalization.CultureInfo(UILanguageComboBox.SelectedValue);

                    employee.TimeZone = TimeZoneComboBox.SelectedValue == "0" ? null : TimeZoneInfo.FindSystemTimeZoneById(TimeZoneComboBox.SelectedValue);
                    employee.Title = System.Convert.ToInt32(TitleComboBox.SelectedValue);

                    employee.IsActive = ActiveCheckBox.Checked;
                    employee.CalendarId = new Guid(CalendarComboBox.SelectedValue);

                    // The user record, the administrator flag and the picture are saved by
                    // separate calls in this order. An exception in any of them skips the success
                    // alert and is reported through the catch blocks.
                    ObsService.UpdateUser(employee);
                    ObsService.SetGlobalAdministrator(employee.UserId, GlobalAdministratorCheckBox.Checked);

                    this.SavePicture(employee.UserId);

                    jScript = "alert(updateSuccess);\n";
                }
                else
                {
                    // INSERT
                    string timeZone = TimeZoneComboBox.SelectedValue == "0" ? null : TimeZoneComboBox.SelectedValue;

                    employee = ObsService.CreateUser(
                        FirstNameTextBox.Text,
                        LastNameTextBox.Text,
                        UserNameTextBox.Text,
                        EmailTextBox.Text,
                        DomainTextBox.Text,
                        SetPasswordTextBox.Text,
                        UILanguageComboBox.SelectedValue,
                        timeZone,
                        System.Convert.ToInt32(TitleComboBox.SelectedValue),
                        GlobalAdministratorCheckBox.Checked,
                        false,
                        ActiveCheckBox.Checked,
                        new Guid(CalendarComboBox.SelectedValue),
                        7
                        );

                    // The picture is stored under the id returned by CreateUser, since the page's
                    // EmployeeId is still 0 here.
                    this.SavePicture(employee.UserId);

                    jScript = "alert(addSuccess);\n";
                }
                // Reached only when every save call returned, so the btnClose_onclick call is
                // written only after a successful save.
                retVal.Append("//-->\n\tbtnClose_onclick();\n\t");
            }
            catch (LicenseException lex)
            {
                // The exception message is used as a key into the alerts resources, and the text
                // found there is formatted with the lower-cased operation name. An existing
                // employee gets the update wording in {0}, a new one the add wording.
                jScript = String.Format("alert(\"{0}\");\n", String.Format(Resources.RsAlerts.ResourceManager.GetString(lex.Message), EmployeeId != 0 ? Resources.RsText.UpdateOperation.ToLower() : Resources.RsText.AddOperation.ToLower()));

                Util.LogError(lex, "Tables/UpdateEmployee.aspx", "btnUpdate_Click");
            }
            catch (SqlException sqlEx)
            {
                // A SQL error that mentions UNIQUE, in any letter case, is taken as a duplicate
                // user name and is not logged. Every other SQL error is logged and reported as a
                // failed update.
                if (sqlEx.Message.IndexOf("UNIQUE", StringComparison.InvariantCultureIgnoreCase) != -1)
                {
                    jScript = "alert(uniqueUsername);\n";
                }
                else
                {
                    Util.LogError(sqlEx, "Tables/UpdateEmployee.aspx", "btnUpdate_Click");
                    jScript = "alert(updateFailed);\n";
                }
            }
            catch (Exception ex)
            {
                // Any other failure is traced, logged and shown as a failed update. The page stays
                // open because no close call was added.
                Diagnostics.DiagnosticUtility.Designtime.TraceErrorData(ex);
                jScript = "alert(updateFailed);\n";
                Util.LogError(ex, "Tables/UpdateEmployee.aspx", "btnUpdate_Click");
            }

            retVal.AppendFormat("{0}</script>\n", jScript);
            Page.ClientScript.RegisterStartupScript(typeof(Page), "UpdateMessage", retVal.ToString());
        }

        private void SavePicture(int userId)
        {
            IObsPictureService pictureService = Engine.GetService<IObsPictureService>();
            // A new upload takes priority over a removal request. Exactly one uploaded file is
            // stored, and the removal flag is checked only when no file, or more than one, was
            // uploaded.
            if (this.EmployeeImageAsyncUpload.UploadedFiles.Count == 1)
            {
                SelleZo.Rad.Web.UI.UploadedFile uploadedFile = this.EmployeeImageAsyncUpload.UploadedFiles[0];

                Stream stream = uploadedFile.InputStream;
                // The whole upload stream is copied into a buffer sized from its length. The
                // position is reset to the start before and after the read.
                byte[] buffer = new byte[(int)stream.Length];
                stream.Seek(0, SeekOrigin.Begin);
                stream.Read(buffer, 0, (int)stream.Length);
                stream.Seek(0, SeekOrigin.Begin);

                string fileName = uploadedFile.FileName;
                string contentType = uploadedFile.ContentType;
                int contentLength = (int)uploadedFile.ContentLength;
                ObsImage obsImage = new ObsImage(fileName, contentType, contentLength, buffer);

                pictureService.SetUserPicture(userId, obsImage);

                // Current UTC ticks in updatedAt give the refreshed image a new URL. For example,
                // userId 5 yields DisplayUserPicture.axd?userId=5&width=168&height=168&updatedAt=
                // followed by the tick count.
                this.EmployeeImage.ImageUrl = String.Format("DisplayUserPicture.axd?userId={0}&width=168&height=168&updatedAt={1}", userId, DateTime.UtcNow.Ticks);
            }
            else
            {
                if (this.RemoveImageHidden.Value == "1")
                {
                    pictureService.RemoveUserPicture(userId);

                    // The flag is reset so a later save on the same page does not remove the
                    // picture again. The image falls back to the default URL for user id 0.
                    this.RemoveImageHidden.Value = "0";
                    this.EmployeeImage.ImageUrl = "DisplayUserPicture.axd?userId=0&width=168&height=168";
                }
            }
        }

        /// <summary>
        /// Add Java Script client variables used in code behind/external js files.
        /// </summary>
        protected void AddJSVariables()
        {
            StringBuilder retVal = new StringBuilder();
            string[] moduleCodes = new string[] { "300300", "300301", "300302", "300303", "300304", "300305" };
            string[] tableCodes = new string[] { "115", "116", "119" };

            AdministrationService.GetGlobalPageTexts(moduleCodes, null, tableCodes, GlobalizationInfo.Current.UICulture.Name, "EmpList.aspx");

            try
            {
                retVal.Append("\n<script type=\"text/javascript\">\n<!--\n\t");
                // Every value is passed through AntiXss.JavaScriptEncode before being placed
                // inside a quoted script string, so quotes and line breaks in it are escaped
                // rather than ending the string.
                retVal.AppendFormat("var uniqueUsername = '{0}';\n\t", AntiXss.JavaScriptEncode(Resources.RsAlerts.EmployeeNameUniqueInDomain, false));
                retVal.AppendFormat("var updateFailed = '{0}';\n\t", AntiXss.JavaScriptEncode(Resources.RsAlerts.EmployeeUpdateFailed, false));
                retVal.AppendFormat("var updateSuccess = '{0}';\n\t", AntiXss.JavaScriptEncode(Resources.RsAlerts.EmployeeUpdatedSuccessfully, false));
                retVal.AppendFormat("var addSuccess = '{0}';\n\t", AntiXss.JavaScriptEncode(Resources.RsAlerts.EmployeeAddedSuccessfully, false));
                // These variables receive the code strings themselves, taken by index from the
                // arrays above: indexes 4 and 5 of the module codes, and 0 to 2 of the table
                // codes.
                retVal.AppendFormat("var exceededNumberOfUsers = '{0}';\n\t", AntiXss.JavaScriptEncode(moduleCodes[4], false));
                retVal.AppendFormat("var exceededNumberOfDevelopers = '{0}';\n\t", AntiXss.JavaScriptEncode(moduleCodes[5], false));
                retVal.AppendFormat("var bothFieldsEmpty = '{0}';\n\t", AntiXss.JavaScriptEncode(Resources.RsAlerts.BothFieldsEmpty, false));
                retVal.AppendFormat("var passwordsDontMatch = '{0}';\n\t", AntiXss.JavaScriptEncode(Resources.RsAlerts.PasswordsDoNotMatch, false));

                retVal.AppendFormat("var fNameErr = '{0}';\n\t", AntiXss.JavaScriptEncode(tableCodes[0], false));
                retVal.AppendFormat("var lNameErr = '{0}';\n\t", AntiXss.JavaScriptEncode(tableCodes[1], false));
                retVal.AppendFormat("var uNameErr1 = '{0}';\n\t", AntiXss.JavaScriptEncode(tableCodes[2], false));

                // EmpId is written unquoted as a number, while the request values are written as
                // quoted strings.
                retVal.AppendFormat("var EmpId = {0};\n\t", EmployeeId);
                retVal.AppendFormat("var groupId = \"{0}\";\n\t", AntiXss.JavaScriptEncode(Request["groupID"], false));
                retVal.AppendFormat("var pageNum = \"{0}\";\n\t", AntiXss.JavaScriptEncode(Request["PageNum"], false));
                retVal.AppendFormat("var tableId = \"{0}\";\n\t", AntiXss.JavaScriptEncode(Request["tableId"], false));
                retVal.AppendFormat("var openerPage = '{0}';\n", AntiXss.JavaScriptEncode(Request["opener"], false));
                retVal.AppendFormat("var queryPath = '{0}';\n", AntiXss.JavaScriptEncode(Request["queryPath"], false));

                retVal.Append("//-->\n</script>\n");
            }
            catch (Exception ex)
            {
                Util.LogError(ex, "Tables/UpdateEmployee.aspx", "AddJSVariables");
            }

            // RegisterClientScriptBlock emits this block ahead of startup scripts, so
            // uniqueUsername, updateFailed, updateSuccess and addSuccess are defined before the
            // alert from btnUpdate_Click runs.
            Page.ClientScript.RegisterClientScriptBlock(typeof(Page), "AddJSVariables", retVal.ToString());
        }

        protected override TablePermissionAccess GetAccessPermission()
        {
            // Starts from None, which remains the result for tables that are neither system nor
            // user tables.
            TablePermissionAccess accessPermission = TablePermissionAccess.None;

            int empId = EmployeeId;

            if (this.IsSystemTable || this.IsUserTable)
            {
                // Administrators get write access on both table kinds, developers only on user
                // tables. For example, a developer on a system table falls through to the
                // group-manager check.
                if (CurrentUser.IsAdministrator || (this.IsUserTable && CurrentUser.IsDeveloper))
                {
                    accessPermission = TablePermissionAccess.Write;
                }
                else if (this.ObsInternalService.IsGroupManagerOfUserInObsHierarchy(CurrentUser.UserId, empId))
                {
                    accessPermission = TablePermissionAccess.Write;
                }
                else
                {
                    // Otherwise the level that the authorization service grants for this table
                    // applies.
                    accessPermission = AuthorizationService.GetTablePermission(CurrentUser.UserId, this.TableId);
                }
            }

            return accessPermission;
        }

        #endregion Functions
    }
}
