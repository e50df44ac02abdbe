/*
 * Runs the add/edit employee form. A zero employee id means a new employee is being added; any
 * other id loads that user for editing. On the first request the page binds its lookup lists and
 * labels, fills the user's data, and then sets control visibility from the permission computed in
 * GetAccessPermission. On every request it writes the alert texts and request values as JavaScript
 * variables. The save handler then creates or updates the user, stores or removes the picture, and
 * emits a startup script that shows one of those alerts.
 */
namespace SelleZo.Sequence.Studio.Tables
{
	using EntityQueryPage = SelleZo.Sequence.Studio.BasePages.EntityQueryPage; // the Studio's own base page, not 039's
	using System;
	using System.Data;
	using System.Data.SqlClient;
	using System.Drawing;
	using System.IO;
	using System.Text;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.ComponentModel;
	using System.Globalization;

	using SelleZo.Rad.Web.UI;
	using SelleZo.Sequence.Administration;
	using SelleZo.Sequence.Common;
	using SelleZo.Sequence.Design.Web.UI;
	using SelleZo.Sequence.Diagnostics;
	using SelleZo.Sequence.Forms.Web.UI.Controls;
	using SelleZo.Sequence.Globalization;
	using SelleZo.Sequence.Obs;
	using SelleZo.Sequence.Runtime;
	using SelleZo.Sequence.Security;
	using SelleZo.Sequence.WorkflowEngine;
	using SelleZo.Sequence.Web.Design;
	using SelleZo.Sequence.Web.Security;
	using SelleZo.Sequence.Studio.Resources;
	using SelleZo.Sequence.Studio.BasePages;
	using SelleZo.Sequence.Studio.TreeGenerator;

	/// <summary>
	///		Summary description for UpdateEmployee.
	/// </summary>
	public class UpdateEmployee : EntityQueryPage
	{
		protected System.Web.UI.WebControls.Label FirstNameLabel;
		protected System.Web.UI.WebControls.TextBox FirstNameTextBox;
		protected System.Web.UI.WebControls.Label LastNameLabel;
		protected System.Web.UI.WebControls.TextBox LastNameTextBox;
		protected System.Web.UI.WebControls.Label TitleLabel;
		protected ComboBox TitleComboBox;
		protected System.Web.UI.WebControls.Label DomainLabel;
		protected System.Web.UI.WebControls.TextBox DomainTextBox;
		protected System.Web.UI.WebControls.Label TimeZoneLabel;
		protected ComboBox TimeZoneComboBox;
		protected System.Web.UI.WebControls.CheckBox ActiveCheckBox;
		protected System.Web.UI.WebControls.Label EmailLabel;
		protected System.Web.UI.WebControls.TextBox EmailTextBox;
		protected System.Web.UI.WebControls.Label CalendarLabel;
		protected ComboBox CalendarComboBox;
		protected System.Web.UI.WebControls.Label UILanguageLabel;
		protected ComboBox UILanguageComboBox;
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
		protected AsyncFileUpload EmployeeImageAsyncUpload;
		protected System.Web.UI.WebControls.LinkButton RemoveImageLinkButton;
		protected System.Web.UI.WebControls.HiddenField RemoveImageHidden;
		protected SelleZo.Sequence.Forms.Web.UI.Controls.Button SaveButton;
		protected System.Web.UI.HtmlControls.HtmlInputButton btnClose;
		protected System.Web.UI.WebControls.Panel EditRolesPanel;
		protected System.Web.UI.WebControls.Label EditEmployeesRoleNoteLabel;
		protected System.Web.UI.WebControls.HyperLink RolesManagementHyperLink;

		#region Employee Properties
		/// <summary>
		/// Set only by FillEmployeeData, so it keeps DateTime.MinValue for a new employee and on
		/// postbacks, because the field is not kept in ViewState.
		/// </summary>
		private DateTime pictureUpdatedAt = DateTime.MinValue;

		/// <summary>
		/// True only when a stored picture timestamp was found for an existing employee;
		/// EnableDisableControls uses it to hide the remove-picture controls.
		/// </summary>
		private bool DisplayRemoveImage
		{
			get
			{
				return this.pictureUpdatedAt != DateTime.MinValue && this.EmployeeId != 0;
			}
		}
		#endregion

		/// <summary>
		/// On the first access the id is read from the "Id" query value, or from "EmpId" when "Id"
		/// is empty, and cached in ViewState so postbacks reuse it. Int32.Parse throws when both
		/// are missing or not numeric, e.g. "?Id=abc". A value of 0 selects add mode everywhere in
		/// the page.
		/// </summary>
		private int EmployeeId
		{
			get
			{
				int value = 0;
				if (ViewState["EmpId"] == null)
				{
					string empId = Request["Id"];
					if (string.IsNullOrEmpty(empId))
						empId = Request["EmpId"];

					ViewState["EmpId"] = value = Int32.Parse(empId);
				}
				else
				{
					value = Int32.Parse(ViewState["EmpId"].ToString());
				}

				return value;
			}
		}

		#region Event handlers

		/// <summary>
		/// Raises the Load event.
		/// </summary>
		/// <param name="e">
		/// An <see cref="EventArgs"/> that contains the event data.
		/// </param>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// Set on every request because the id decides between Update and Add, e.g. Id=0 gives
			// the Add caption.
			SaveButton.Text = this.EmployeeId != 0 ? RsButtons.Update : RsButtons.Add;
			btnClose.Value = RsButtons.Close;
			ChangePasswordLinkButton.Text = RsButtons.ChangePassword;

			// Lists, labels and user data are filled only on the first request; on postback the
			// controls keep their values through ViewState, so the posted selections are not
			// overwritten before the save handler reads them.
			if (!IsPostBack)
			{
				FillEmployeeTitles();
				FillLanguages();
				FillLabels();
				FillCalendars();
				FillTimeZones();

				// With no permission the form stays unfilled, and the save and change-password
				// controls are disabled further below.
				if (Permission != TablePermissionAccess.None)
				{
					if (this.EmployeeId == 0)
					{
						// A new employee starts with the current user's interface language and the
						// placeholder picture for user id 0.
						UILanguageComboBox.SelectedValue = CurrentUser.CurrentUserInfo.Culture.Name;
						EmployeeImage.ImageUrl = "DisplayUserPicture.axd?userId=0&width=168&height=168";
					}
					else
					{
						FillEmployeeData();
					}

					if (Permission == TablePermissionAccess.Write)
					{
						// Opens the password popup for this employee on the client; "return false"
						// stops the link button from posting back.
						ChangePasswordLinkButton.Attributes["onclick"] = "window.open('ChangePassword.aspx?EmpId=" + EmployeeId.ToString() + "',null,'height=180,width=450,status=no,toolbar=no,menubar=no,location=no');return false;";
					}
				}

				// Read-only users get no save button and a disabled change-password link, even
				// when the data was shown.
				if (Permission != TablePermissionAccess.Write)
					SaveButton.Visible = ChangePasswordLinkButton.Enabled = false;

				// Must run after FillEmployeeData, because DisplayRemoveImage depends on the
				// picture timestamp that method sets.
				EnableDisableControls();
			}

			// Runs on postbacks too, so the alert variables that btnUpdate_Click's startup script
			// refers to are always defined.
			AddJSVariables();
		}

		/// <summary>
		/// Raises the PreRender event.
		/// </summary>
		/// <param name="e">
		/// An <see cref="EventArgs"/> that contains the event data.
		/// </param>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			//if it opened from root org tree then show the edit roles in group text and link
			if (!IsPostBack && Request["opener"] != null && Request["groupID"] != null)
			{
				RolesManagementHyperLink.NavigateUrl = @"~/Tables/OrgTree/ResAdmin/RolesInGroup.aspx?GroupId=" + Request["groupId"];

				this.EditRolesPanel.Visible = true;
			}

			this.RegisterControlOnClient(this.FirstNameTextBox);
			this.RegisterControlOnClient(this.LastNameTextBox);
			this.RegisterControlOnClient(this.UserNameTextBox);
			this.RegisterControlOnClient(this.SetPasswordTextBox);
			this.RegisterControlOnClient(this.ConfirmPasswordTextBox);
		}
		#endregion

		#region Web Form Designer generated code
		/// <summary>
		/// Raises OnInit event.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}

		/// <summary>
		/// 	Required method for Designer support - do not modify
		/// 	the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
		}
		#endregion

		/// <summary>
		/// Binds the title list from the reader. Any error is logged and leaves the list unbound,
		/// and the reader is closed in every case.
		/// </summary>
		protected void FillEmployeeTitles()
		{
			IDataReader dr = null;
			try
			{
				dr = AdministrationService.GetEmployeeTitles();
				TitleComboBox.DataSource = dr;
				TitleComboBox.DataBind();
			}
			catch (Exception ex)
			{
				Util.LogError(ex, "Tables/UpdateEmployee.aspx", "FillEmployeeTitles");
			}
			finally
			{
				if (dr != null)
					dr.Close();
			}
		}

		/// <summary>
		/// Values are culture names, which FillEmployeeData matches against user.Culture.Name and
		/// the save handler passes to new CultureInfo.
		/// </summary>
		protected void FillLanguages()
		{
			string procName = "spDev_GetLanguages";
			SqlDataReader dr = null;
			try
			{
				dr = Util.GetDataReader(procName);
				UILanguageComboBox.DataTextField = "fldName";
				UILanguageComboBox.DataValueField = "fldCulture";
				UILanguageComboBox.DataSource = dr;
				UILanguageComboBox.DataBind();
			}
			catch (Exception ex)
			{
				Util.LogError(ex, "Tables/UpdateEmployee.aspx", "FillLanguages");
			}
			finally
			{
				if (dr != null)
					dr.Close();
			}
		}

		/// <summary>
		/// Same pattern as FillEmployeeTitles; the reader is closed only if it is still open. The
		/// bound values must parse as a Guid, because the save handler does new Guid on the
		/// selected value.
		/// </summary>
		protected void FillCalendars()
		{
			IDataReader dr = null;
			try
			{
				dr = AdministrationService.GetCalendars();
				CalendarComboBox.DataSource = dr;
				CalendarComboBox.DataBind();
			}
			catch (Exception exception)
			{
				Util.LogError(exception, "Tables/UpdateEmployee.aspx", "FillCalendars");
			}
			finally
			{
				if (dr != null && !dr.IsClosed)
					dr.Close();
			}
		}

		/// <summary>
		/// Sets all captions from resources. Any failure, including the cast of Master to
		/// ObsMaster, is logged and leaves the remaining captions unset.
		/// </summary>
		protected void FillLabels()
		{
			try
			{
				FirstNameLabel.Text = RsFieldLabels.FirstName;
				LastNameLabel.Text = RsFieldLabels.LastName;
				UserNameLabel.Text = RsFieldLabels.UserName;
				PasswordLabel.Text = RsFieldLabels.Password;
				SetPasswordLabel.Text = RsFieldLabels.Password;
				ConfirmPasswordLabel.Text = RsFieldLabels.ConfirmPassword;
				TitleLabel.Text = RsFieldLabels.Title;
				EmailLabel.Text = RsFieldLabels.Email;
				GlobalAdministratorCheckBox.Text = RsFieldLabels.GlobalAdministrator;
				DomainLabel.Text = RsFieldLabels.Domain;
				ActiveCheckBox.Text = RsFieldLabels.Active;
				UILanguageLabel.Text = RsFieldLabels.InterfaceLanguage;
				CalendarLabel.Text = RsFieldLabels.Calendar;
				TimeZoneLabel.Text = RsFieldLabels.TimeZone;

				// The page title follows the same zero-id rule as the save button caption.
				if (this.EmployeeId == 0)
				{
					((ObsMaster)this.Master).PageTitle = RsFieldLabels.AddNewEmployee;
				}
				else
				{
					((ObsMaster)this.Master).PageTitle = RsFieldLabels.EditEmployeeDetails;
				}

				RemoveImageLinkButton.Text = RsFieldLabels.Remove;

				EditEmployeesRoleNoteLabel.Text = RsFieldLabels.EditRolesInGroup;
				RolesManagementHyperLink.Text = RsFieldLabels.EditRolesInGroupLink;
			}
			catch (Exception ex)
			{
				Util.LogError(ex, "Tables/UpdateEmployee.aspx", "FillLabels");
			}
		}

		/// <summary>
		/// Binds the server's system time zones. The save handler resolves the selected value with
		/// FindSystemTimeZoneById and treats "0" as no time zone.
		/// </summary>
		protected void FillTimeZones()
		{
			this.TimeZoneComboBox.DataSource = TimeZoneInfo.GetSystemTimeZones();
			this.TimeZoneComboBox.DataBind();
		}

		/// <summary>
		/// Enable/disable controls by permission
		/// </summary>
		protected void EnableDisableControls()
		{
			// Only an administrator can change the global administrator flag; the current user is
			// reloaded from the service to check this.
			IUserInfo user = ObsService.GetUserByUserId(CurrentUser.CurrentUserInfo.UserId);
			GlobalAdministratorCheckBox.Enabled = user.IsAdministrator;
			// For a new employee the password is entered directly. For an existing one it is
			// changed only through the popup.
			if (this.EmployeeId == 0)
			{
				ChangePasswordPlaceHolder.Visible = false;
				SetPasswordPlaceHolder.Visible = true;
			}

			// Both the link and the hidden flag are hidden, so SavePicture's remove branch needs
			// the hidden field to be rendered.
			if (!this.DisplayRemoveImage)
			{
				this.RemoveImageLinkButton.Visible = false;
				this.RemoveImageHidden.Visible = false;
			}
		}

		/// <summary>
		/// Get and show employee data
		/// </summary>
		protected void FillEmployeeData()
		{
			try
			{
				// The whole fill is inside one try, so an exception logs the error and skips every
				// later assignment.
				int empId = this.EmployeeId;
				// get user image
				IObsPictureService pictureService = Engine.GetService<IObsPictureService>();
				SelleZo.Sequence.Obs.User user = ObsService.GetUserByUserId(empId);

				// Kept for DisplayRemoveImage and for the cache-busting value in the image URL
				// below.
				this.pictureUpdatedAt = pictureService.GetUserPictureUpdatedAt(empId);

				FirstNameTextBox.Text = user.FirstName;
				UserNameTextBox.Text = user.UserName;
				LastNameTextBox.Text = user.LastName;
				// SelectedValue throws when the value is not in the bound list. For the title and
				// language this is logged and the remaining fields are still filled.
				TrySelectValue(TitleComboBox, user.Title.ToString());
				EmailTextBox.Text = user.Email;
				GlobalAdministratorCheckBox.Checked = user.IsAdministrator;
				DomainTextBox.Text = user.Domain;
				ActiveCheckBox.Checked = user.IsActive;
				TrySelectValue(UILanguageComboBox, user.Culture.Name);
				// Unlike title and language, a calendar id missing from the bound list throws
				// here, so the image URL and time zone are not set.
				CalendarComboBox.SelectedValue = user.CalendarId.ToString();

				// The updatedAt ticks change the URL whenever the picture changes, so a browser
				// does not reuse an older cached image. For example, two uploads give two
				// different tick values.
				EmployeeImage.ImageUrl = string.Format("DisplayUserPicture.axd?userId={0}&width=168&height=168&updatedAt={1}",
					empId, this.pictureUpdatedAt.Ticks);

				// A user without a time zone keeps the list's default selection.
				if (user.TimeZone != null)
				{
					this.TimeZoneComboBox.SelectedValue = user.TimeZone.Id;
				}
			}
			catch (Exception ex)
			{
				Util.LogError(ex, "Tables/UpdateEmployee.aspx", "FillEmployeeData");
			}
		}

		/// <summary>
		/// Logs a failed selection under FillEmployeeData and leaves the previous selection in
		/// place, so one unknown value does not stop the rest of the fill.
		/// </summary>
		private static void TrySelectValue(ComboBox comboBox, string value)
		{
			try
			{
				comboBox.SelectedValue = value;
			}
			catch (Exception ex)
			{
				Util.LogError(ex, "Tables/UpdateEmployee.aspx", "FillEmployeeData");
			}
		}

		/// <summary>
		/// Builds one startup script. On success it runs btnClose_onclick() and then the success
		/// alert; on failure only the failure alert runs. An id of 0 creates a user, and any other
		/// id updates the loaded one.
		/// </summary>
		protected void btnUpdate_Click(object sender, EventArgs e)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("\n<script type=\"text/javascript\">\n<!--\n\t");

			string message = string.Empty;
			SelleZo.Sequence.Obs.User user = null;

			try
			{
				// The stored user is loaded first, and only the form's fields are overwritten, so
				// properties the form does not show keep their stored values.
				if (this.EmployeeId != 0)
				{
					int userId = this.EmployeeId;

					user = ObsService.GetUserByUserId(userId);

					user.FirstName = FirstNameTextBox.Text;
					user.LastName = LastNameTextBox.Text;
					user.UserName = UserNameTextBox.Text;
					user.Email = EmailTextBox.Text;
					user.Domain = DomainTextBox.Text;
					// Throws for an unknown culture name. That case falls to the general catch and
					// shows updateFailed.
					user.Culture = new CultureInfo(UILanguageComboBox.SelectedValue);
					// "0" clears the time zone; any other value must be a system time zone id.
					user.TimeZone = this.TimeZoneComboBox.SelectedValue == "0" ? null : TimeZoneInfo.FindSystemTimeZoneById(this.TimeZoneComboBox.SelectedValue);
					user.Title = Convert.ToInt32(TitleComboBox.SelectedValue);
					user.IsActive = ActiveCheckBox.Checked;
					user.CalendarId = new Guid(CalendarComboBox.SelectedValue);

					// The administrator flag is saved by a separate call after the user update, so
					// the update can succeed while this call fails.
					ObsService.UpdateUser(user);
					ObsService.SetGlobalAdministrator(user.UserId, GlobalAdministratorCheckBox.Checked);

					// Runs only after the user save has succeeded, so a failed save leaves the
					// picture unchanged.
					SavePicture(user.UserId);

					message = "alert(updateSuccess);\n";

				}
				else
				{
					// The password from SetPasswordTextBox is used only here, since that field is
					// shown only in add mode.
					string timeZoneId = this.TimeZoneComboBox.SelectedValue == "0" ? null : this.TimeZoneComboBox.SelectedValue;
					user = ObsService.CreateUser(FirstNameTextBox.Text, LastNameTextBox.Text, UserNameTextBox.Text, EmailTextBox.Text,
						DomainTextBox.Text, SetPasswordTextBox.Text, UILanguageComboBox.SelectedValue, timeZoneId, Convert.ToInt32(TitleComboBox.SelectedValue), GlobalAdministratorCheckBox.Checked,
						false, ActiveCheckBox.Checked, new Guid(CalendarComboBox.SelectedValue), VacationApprovers.AllGroupOwners);

					SavePicture(user.UserId);

					message = "alert(addSuccess);\n";
				}

				// Appended only when no exception was thrown, so the window is closed only on
				// success.
				sb.Append("//-->\n\tbtnClose_onclick();\n\t");
			}
			catch (LicenseException ex)
			{
				// The exception message is used as a resource key; the resource text is formatted
				// with the lower-case operation name ("update" or "add") in place of {0}.
				message = string.Format("alert(\"{0}\");\n",
					string.Format(RsAlerts.ResourceManager.GetString(ex.Message),
						this.EmployeeId != 0 ? RsText.UpdateOperation.ToLower() : RsText.AddOperation.ToLower()));

				Util.LogError(ex, "Tables/UpdateEmployee.aspx", "btnUpdate_Click");
			}
			catch (SqlException ex)
			{
				// A unique-constraint error is reported as a duplicate user name and not logged;
				// other SQL errors are logged and reported as a failed update.
				if (ex.Message.IndexOf("UNIQUE", StringComparison.InvariantCultureIgnoreCase) != -1)
					message = "alert(uniqueUsername);\n";
				else
				{
					Util.LogError(ex, "Tables/UpdateEmployee.aspx", "btnUpdate_Click");
					message = "alert(updateFailed);\n";
				}
			}
			catch (Exception ex)
			{
				// Also catches format errors from Convert.ToInt32 or new Guid, e.g. when the title
				// or calendar list has no selection.
				DiagnosticUtility.Designtime.TraceErrorData(ex);
				message = "alert(updateFailed);\n";
				Util.LogError(ex, "Tables/UpdateEmployee.aspx", "btnUpdate_Click");
			}

			// The message is placed last, so on success the close call runs before the alert.
			sb.AppendFormat("{0}</script>\n", message);
			ClientScript.RegisterStartupScript(typeof(Page), "UpdateMessage", sb.ToString());
		}

		/// <summary>
		/// An upload takes precedence: when exactly one file was uploaded, it is stored and any
		/// remove request is ignored. Otherwise the picture is removed only if the hidden flag is
		/// "1".
		/// </summary>
		private void SavePicture(int userId)
		{
			IObsPictureService pictureService = Engine.GetService<IObsPictureService>();
			// if there are uploaded files, which means only one file
			if (EmployeeImageAsyncUpload.UploadedFiles.Count == 1)
			{
				// Only the single-file case is handled; zero or several files skip the upload.
				UploadedFile uploadedFile = EmployeeImageAsyncUpload.UploadedFiles[0];
				Stream s = uploadedFile.InputStream;
				// The buffer is sized from the stream length, e.g. a 20,000-byte upload gives a
				// 20,000-byte array. The length is cast to int for Read.
				byte[] logo = new byte[s.Length];
				s.Seek(0, SeekOrigin.Begin);
				s.Read(logo, 0, (int)s.Length);
				// Rewinds after reading so later readers of the upload stream start at the
				// beginning.
				s.Seek(0, SeekOrigin.Begin);
				string fileName = uploadedFile.FileName;
				string contentType = uploadedFile.ContentType;
				int contentLength = uploadedFile.ContentLength;
				ObsImage image = new ObsImage(fileName, contentType, contentLength, logo);
				pictureService.SetUserPicture(userId, image);
				// The current UTC ticks give a new URL, so the new picture is shown instead of a
				// cached one.
				EmployeeImage.ImageUrl = string.Format("DisplayUserPicture.axd?userId={0}&width=168&height=168&updatedAt={1}", userId, DateTime.UtcNow.Ticks);
			}
			else if (RemoveImageHidden.Value == "1")
			{
				// The flag is reset to "0" so a later save does not remove the picture again, and
				// the image falls back to the user-0 placeholder.
				pictureService.RemoveUserPicture(userId);
				RemoveImageHidden.Value = "0";
				EmployeeImage.ImageUrl = "DisplayUserPicture.axd?userId=0&width=168&height=168";
			}
		}

		/// <summary>
		/// Add JS variables
		/// we put here the texts of the dialogs that displayed when employee update fail/succeess
		/// because it is faster than to get the text from the database with ajax
		/// </summary>
		protected void AddJSVariables()
		{
			// Emitted with RegisterClientScriptBlock, which renders before the startup script
			// added by btnUpdate_Click, so the variables exist when its alert runs. Text values
			// and request values are JavaScript-encoded before being placed in quotes.
			StringBuilder sb = new StringBuilder();
			string[] RsIds = { "300300", "300301", "300302", "300303", "300304", "300305" };

			string[] RsFieldsErrIds = { "115", "116", "119" };
			AdministrationService.GetGlobalPageTexts(RsIds, null, RsFieldsErrIds, GlobalizationInfo.Current.UICulture.Name,
				"EmpList.aspx");

			try
			{
				sb.Append("\n<script type=\"text/javascript\">\n<!--\n\t");
				sb.AppendFormat("var uniqueUsername = '{0}';\n\t",
					AntiXss.JavaScriptEncode(RsAlerts.EmployeeNameUniqueInDomain, false));
				sb.AppendFormat("var updateFailed = '{0}';\n\t",
					AntiXss.JavaScriptEncode(RsAlerts.EmployeeUpdateFailed, false));
				sb.AppendFormat("var updateSuccess = '{0}';\n\t",
					AntiXss.JavaScriptEncode(RsAlerts.EmployeeUpdatedSuccessfully, false));
				sb.AppendFormat("var addSuccess = '{0}';\n\t",
					AntiXss.JavaScriptEncode(RsAlerts.EmployeeAddedSuccessfully, false));
				sb.AppendFormat("var exceededNumberOfUsers = '{0}';\n\t",
					AntiXss.JavaScriptEncode(RsIds[4], false));
				sb.AppendFormat("var exceededNumberOfDevelopers = '{0}';\n\t",
					AntiXss.JavaScriptEncode(RsIds[5], false));
				sb.AppendFormat("var bothFieldsEmpty = '{0}';\n\t",
					AntiXss.JavaScriptEncode(RsAlerts.BothFieldsEmpty, false));
				sb.AppendFormat("var passwordsDontMatch = '{0}';\n\t",
					AntiXss.JavaScriptEncode(RsAlerts.PasswordsDoNotMatch, false));
				sb.AppendFormat("var fNameErr = '{0}';\n\t",
					AntiXss.JavaScriptEncode(RsFieldsErrIds[0], false));
				sb.AppendFormat("var lNameErr = '{0}';\n\t",
					AntiXss.JavaScriptEncode(RsFieldsErrIds[1], false));
				sb.AppendFormat("var uNameErr1 = '{0}';\n\t",
					AntiXss.JavaScriptEncode(RsFieldsErrIds[2], false));

				// Written without quotes; it is always a parsed integer.
				sb.AppendFormat("var EmpId = {0};\n\t", EmployeeId);
				// Raw request values, possibly missing, are passed to the client scripts after
				// encoding.
				sb.AppendFormat("var groupId = \"{0}\";\n\t", AntiXss.JavaScriptEncode(Request["groupID"], false));
				sb.AppendFormat("var pageNum = \"{0}\";\n\t", AntiXss.JavaScriptEncode(Request["PageNum"], false));
				sb.AppendFormat("var tableId = \"{0}\";\n\t", AntiXss.JavaScriptEncode(Request["tableId"], false));
				sb.AppendFormat("var openerPage = '{0}';\n", AntiXss.JavaScriptEncode(Request["opener"], false));
				sb.AppendFormat("var queryPath = '{0}';\n", AntiXss.JavaScriptEncode(Request["queryPath"], false));
				sb.Append("//-->\n</script>\n");
			}
			catch (Exception ex)
			{
				Util.LogError(ex, "Tables/UpdateEmployee.aspx", "AddJSVariables");
			}
			// Registered even when building the script failed, with whatever text was appended
			// before the error.
			ClientScript.RegisterClientScriptBlock(typeof(Page), "AddJSVariables", sb.ToString());
		}
		/// <summary>
		/// gets the table permission of the current user
		/// </summary>
		/// <returns></returns>
		protected override TablePermissionAccess GetAccessPermission()
		{

			// Starts at None, so a table that is neither a system nor a user table grants no
			// access. It reads EmployeeId, which needs "Id" or "EmpId" in the request.
			TablePermissionAccess tp = TablePermissionAccess.None;
			int empId = this.EmployeeId;

			// Checks in order: administrator, or developer on a user table; then manager of a
			// group containing the employee; then the stored table permission. The first match
			// wins.
			if (IsSystemTable || IsUserTable)
			{
				if (CurrentUser.IsAdministrator || (IsUserTable && CurrentUser.IsDeveloper))
				{ tp = TablePermissionAccess.Write; }

				else if (ObsInternalService.IsGroupManagerOfUserInObsHierarchy(this.CurrentUser.UserId, empId))
				{ tp = TablePermissionAccess.Write; }

				else
					tp = AuthorizationService.GetTablePermission(CurrentUser.UserId, TableId);
			}

			return tp;
		}
	}
}
