/*
 * Drives a five-page wizard that uploads a solution package as a zip, lets the user edit member
 * mappings, validates the package and then imports or restores it. Page 0 takes the upload, pages
 * 1 and 2 hold the root and plan mapping wizards, page 3 offers validation and the import button,
 * and page 4 shows the result. The server validator on page 0 checks the package and moves the
 * wizard forward. The uploaded file's path and whether the package has any mappings are kept in
 * view state, so later postbacks can rebuild the import definition. When a package has no
 * mappings, both Next and Back jump over pages 1 and 2.
 */
using SelleZo.Rad.Web.UI.AsyncUpload;
using SelleZo.Sequence.Deployment.Mappings;
using SelleZo.Sequence.Deployment.Solutions;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Web.Security;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using RadAsyncUpload = SelleZo.Rad.Web.UI.RadAsyncUpload;

namespace SelleZo.Sequence.Design.Web.UI.Deployment
{
	public class RestoreSolution : DeploymentPage
	{
		/// <summary>
		/// A plain instance field, so its value lasts only for the current request; handlers set it
		/// before they change the page so that page-change logic can tell which page was left.
		/// </summary>
		private int previousActivePageIndex;
		private SolutionImportDefinition importDefinition;

		/// <summary>
		/// Built lazily and at most once per request from ViewState["fileName"]. That key must
		/// already be set before this is read, or ToString on the null entry throws.
		/// </summary>
		private SolutionImportDefinition ImportDefinition
		{
			get
			{
				if (importDefinition == null)
				{
					importDefinition = this.GetImportDefinition();
				}

				return importDefinition;
			}
		}

		/// <summary>
		/// Cached in view state so the deployment service is asked only once per uploaded file;
		/// OnNextClick clears the entry when a new file arrives so that it is worked out again.
		/// </summary>
		private bool HasMappings
		{
			get
			{
				if (ViewState["HasMappings"] == null)
				{
					ViewState["HasMappings"] = this.CheckIfHasMappings(this.ImportDefinition);
				}

				return (bool)ViewState["HasMappings"];
			}
		}

		protected System.Web.UI.UpdatePanel propertiesPanel;
		protected WizardForm WizardForm;

		protected override string GetPermissionViolationMessage()
		{
			// Enum.Parse ignores case here but throws if importType is missing or not a member
			// name; members other than Import and RestoreFrom yield no message.
			switch (((SolutionImportType)Enum.Parse(typeof(SolutionImportType), Request["importType"], true)))
			{
				case SolutionImportType.Import:
					return "You don't have sufficient permissions to import a solution.";
				case SolutionImportType.RestoreFrom:
					return "You don't have sufficient permissions to restore a solution.";
				default:
					return null;
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			this.RegisterJavascriptVariables();
			// Runs on every load, so the upload control always allows exactly one file input with
			// multiple selection turned off.
			var packageUpload = this.WizardForm.WizardPages[0].FindControl<RadAsyncUpload>("rauPackageUpload");
			packageUpload.MaxFileInputsCount = 1;
			packageUpload.InitialFileInputsCount = 1;
			packageUpload.MultipleFileSelection = MultipleFileSelection.Disabled;
			RegisterControlsOnClient();
		}

		private void RegisterJavascriptVariables()
		{
			var script = new StringBuilder();

			script.Append("<script type=\"text/javascript\">\n<!--\n\t");
			// The two request values are JavaScript-encoded before being placed inside the string
			// literals; the resource messages below are inserted as they are.
			script.AppendFormat("var solutionId = \"{0}\";\n\t", AntiXss.JavaScriptEncode(Request["solutionId"], false));
			script.AppendFormat("var importType = \"{0}\";\n", AntiXss.JavaScriptEncode(Request["importType"], false));
			script.AppendFormat("var notAZipFileErrorMesage = \"{0}\";\n", DesignRs.ExNotAZipFile);
			script.AppendFormat("var specifiedFileEmpty = \"{0}\";\n", DesignRs.SpecifiedFileEmpty);
			script.AppendFormat("var noFileChosen = \"{0}\";\n", DesignRs.NoFileChosen);
			script.Append("//-->\n</script>\n");
			// Registration under a fixed type and key means the block is emitted only once per
			// page.
			this.ClientScript.RegisterClientScriptBlock(typeof(Page), "RegisterJavascriptVariables", script.ToString());
		}

		private void RegisterControlsOnClient()
		{
			// These buttons on page 3 are looked up and registered on every load, whichever page
			// is active.
			WizardButton wizardButtonImport = WizardForm.WizardPages[3].FindControl<WizardButton>("WizardButtonImport");
			WizardButton wizardButtonBack = WizardForm.WizardPages[3].FindControl<WizardButton>("btnBack");
			WizardButton wizardButtonCancel = WizardForm.WizardPages[3].FindControl<WizardButton>("btnCancel");

			ScriptManager.GetCurrent(this).RegisterControlOnClient(wizardButtonImport);
			ScriptManager.GetCurrent(this).RegisterControlOnClient(wizardButtonBack);
			ScriptManager.GetCurrent(this).RegisterControlOnClient(wizardButtonCancel);
		}

		protected void OnNextClick(object sender, EventArgs e)
		{
			if (Page.IsValid)
			{
				// By the time this runs, cvalAttachment_ServerValidate has already moved
				// ActivePageIndex from 0 to 1 for a valid, non-empty package.
				if (previousActivePageIndex == 0)
				{
					RadAsyncUpload rauPackageUpload = WizardForm.WizardPages[0].FindControl<RadAsyncUpload>("rauPackageUpload");
					CustomValidator valAttachment = WizardForm.WizardPages[0].FindControl<CustomValidator>("cvalAttachment");
					Label lblMessage = WizardForm.WizardPages[0].FindControl<System.Web.UI.WebControls.Label>("lblMessage");
					PlanMappingsWizard rootMappingWizard = WizardForm.WizardPages[1].FindControl<PlanMappingsWizard>("rootMappingWizard");
					PlanMappingsWizard planMappingsWizard = WizardForm.WizardPages[2].FindControl<PlanMappingsWizard>("planMappingsWizard");
					try
					{
						var f = rauPackageUpload.UploadedFiles[0];
						string fileName = Path.Combine(Server.MapPath(rauPackageUpload.TargetFolder), f.GetName());
						// Both mapping wizards drop their data, so mappings from an earlier
						// package do not carry over to the new file.
						rootMappingWizard.ResetDataSource();
						planMappingsWizard.ResetDataSource();
						ViewState["fileName"] = fileName;
						// Check again if import has Mappings
						ViewState["HasMappings"] = null;
					}
					catch (Exception ex)
					{
						valAttachment.ErrorMessage = ex.Message;
						valAttachment.IsValid = false;
					}

					// With mappings, the wizard for the page now active (page 1) is bound; without
					// any, the wizard jumps straight to page 3.
					if (HasMappings)
					{
						PlanMappingsWizard mappingsWizard = this.GetMappingsWizard();
						this.BindMappingWizard(mappingsWizard);
					}
					else
					{
						WizardForm.ActivePageIndex = 3;
					}
				}

				previousActivePageIndex = WizardForm.ActivePageIndex;
			}
		}

		/// <summary>
		/// Rebuilds a fresh import definition from the stored file path, attaches the mappings
		/// collected on pages 1 and 2, runs the import and moves to the status page, which shows
		/// either success or the innermost exception message.
		/// </summary>
		protected void WizardButtonImport_OnClick(object sender, EventArgs e)
		{
			if (Page.IsValid)
			{
				previousActivePageIndex = WizardForm.ActivePageIndex;
				RadAsyncUpload rauPackageUpload = WizardForm.WizardPages[0].FindControl<RadAsyncUpload>("rauPackageUpload");
				ActionStatus actionStatus = WizardForm.WizardPages[4].FindControl<ActionStatus>("actionStatus");
				PlanMappingsWizard rootMappingWizard = WizardForm.WizardPages[1].FindControl<PlanMappingsWizard>("rootMappingWizard");
				PlanMappingsWizard planMappingsWizard = WizardForm.WizardPages[2].FindControl<PlanMappingsWizard>("planMappingsWizard");
				if (ViewState["fileName"] != null)
				{
					try
					{
						// Import
						var solutionsPath = Server.MapPath("~/Shared Resources");
						// The definition used for the actual import is built with the importType
						// the request carried, as the validation and the mappings are.
						var importType = (SolutionImportType)Enum.Parse(typeof(SolutionImportType), Request["importType"], true);
						var fileName = ViewState["fileName"].ToString();
						var deploymentService = this.GetService<ISolutionDeploymentService>();
						var definition = (SolutionImportDefinition)deploymentService.CreateImportDefinitions(fileName, solutionsPath, importType);
						MemberMappingCollection[] mappings = null;
						if (HasMappings)
						{
							// The root mappings come first and the plan mappings second; with no
							// mappings a null array is passed to SetMappings.
							mappings = new MemberMappingCollection[] { rootMappingWizard.DataSource, planMappingsWizard.DataSource };
						}

						definition.SetMappings(mappings);
						actionStatus.ViewLogCommandArgument = definition.LogFile;
						actionStatus.ElementName = ((ISolutionDeploymentServiceInternal)deploymentService).GetSolutionNameFromPackage(fileName);
						deploymentService.Import(definition);
						SuccessScreen();
					}
					catch (Exception ex)
					{
						// Walks down to the innermost exception so that the error screen shows its
						// message rather than the outer wrapper's.
						for (; ex.InnerException != null; ex = ex.InnerException) { }
						ErrorScreen(ex.Message);
					}
					finally
					{
						// The view-log link shows only when a log path was set before the failure
						// and that file exists on disk.
						actionStatus.ShowViewLogLink = !string.IsNullOrEmpty(actionStatus.ViewLogCommandArgument)
							&& new FileInfo(actionStatus.ViewLogCommandArgument).Exists;
					}

					// Runs after success or failure alike, moving from page 3 to page 4.
					WizardForm.ActivePageIndex++;
				}
			}
		}

		protected void btnBack_OnClick(object sender, EventArgs e)
		{
			previousActivePageIndex = WizardForm.ActivePageIndex;
			// Mirrors OnNextClick: going back from page 3 lands on page 2 when there are mappings
			// and on page 0 when the mapping pages were skipped.
			if (previousActivePageIndex == 3)
			{
				if (HasMappings)
				{
					WizardForm.ActivePageIndex--;
				}
				else
				{
					WizardForm.ActivePageIndex = 0;
				}
			}
			else
			{
				WizardForm.ActivePageIndex--;
			}
		}

		protected void btnNext_OnClick(object sender, EventArgs e)
		{
			if (Page.IsValid)
			{
				previousActivePageIndex = WizardForm.ActivePageIndex;
				WizardForm.ActivePageIndex++;
			}
		}

		protected void WizardForm_ActivePageChanged(object sender, EventArgs e)
		{
			// Saving the page being left runs first, before the root wizard's data is read below.
			this.SaveMappings();
			var mappingsWizard = GetMappingsWizard();

			// Only when stepping forward from the root mappings to the plan mappings: if the first
			// root member's target is a GroupInfo, its Id and Path become the parent group for the
			// plan wizard.
			if (previousActivePageIndex == 1 && WizardForm.ActivePageIndex == 2)
			{
				var previousWizard = GetPreviousMappingsWizard();
				if (previousWizard.DataSource != null)
				{
					var rootMember = previousWizard.DataSource.FirstOrDefault();
					if (rootMember != null)
					{
						var info = rootMember.TargetMemberInfo as GroupInfo;
						if (info != null)
						{
							mappingsWizard.ParentGroupId = info.Id;
							mappingsWizard.ParentGroupPath = info.Path;
						}
					}
				}
			}

			if (ViewState["fileName"] != null)
			{
				// The wizard is bound only on the two mapping pages and only once a file has been
				// uploaded.
				if (WizardForm.ActivePageIndex == 1 || WizardForm.ActivePageIndex == 2)
				{
					BindMappingWizard(mappingsWizard);
				}
			}
		}

		protected void lbtnDownloadLog_Click(object sender, EventArgs e)
		{
			byte[] fileBytes;
			// The log is always sent as a generic binary download, whatever the file holds.
			string contentType = "application/octet-stream";

			WizardButton button = (WizardButton)sender;
			string logPath = button.CommandArgument;
			FileInfo file = new FileInfo(logPath);

			// A missing file leaves the response alone and the page simply renders again.
			if (file.Exists)
			{
				fileBytes = File.ReadAllBytes(file.FullName);
				string contentDisposition = string.Format("attachment;filename={0}", HttpUtility.UrlPathEncode(file.Name));

				Response.ClearHeaders();
				Response.ClearContent();
				Response.ContentType = contentType;
				Response.AddHeader("content-disposition", contentDisposition);
				Response.BinaryWrite(fileBytes);
				// Response.End stops the rest of the page from running, so only the log bytes
				// reach the client.
				Response.End();
			}
		}

		/// <summary>
		/// Precondition: ViewState["fileName"] is set; otherwise ToString on the null entry throws.
		/// </summary>
		private SolutionImportDefinition GetImportDefinition()
		{
			var solutionsPath = Server.MapPath("~/Shared Resources");
			var importType = (SolutionImportType)Enum.Parse(typeof(SolutionImportType), Request["importType"], true);
			var deploymentService = this.GetService<ISolutionDeploymentService>();
			return (SolutionImportDefinition)deploymentService.CreateImportDefinitions(ViewState["fileName"].ToString(), solutionsPath, importType);
		}

		private void BindMappingWizard(PlanMappingsWizard mappingsWizard)
		{
			if (mappingsWizard != null)
			{
				// A new definition is attached only while the wizard has no data, so mappings
				// already loaded or edited survive later binds.
				if (mappingsWizard.DataSource == null)
				{
					mappingsWizard.Definition = GetImportDefinition();
				}

				mappingsWizard.DataBind();
			}
		}

		/// <summary>
		/// Returns null on any page but 1 or 2; callers such as BindMappingWizard accept null.
		/// </summary>
		private PlanMappingsWizard GetMappingsWizard()
		{
			PlanMappingsWizard mappingsWizard = null;

			if (WizardForm.ActivePageIndex == 1)
			{
				mappingsWizard = WizardForm.WizardPages[WizardForm.ActivePageIndex].FindControl<PlanMappingsWizard>("rootMappingWizard");
			}
			else if (WizardForm.ActivePageIndex == 2)
			{
				mappingsWizard = WizardForm.WizardPages[WizardForm.ActivePageIndex].FindControl<PlanMappingsWizard>("planMappingsWizard");
			}

			return mappingsWizard;
		}

		/// <summary>
		/// Same lookup as GetMappingsWizard, but keyed on the page being left.
		/// </summary>
		private PlanMappingsWizard GetPreviousMappingsWizard()
		{
			PlanMappingsWizard mappingsWizard = null;

			if (previousActivePageIndex == 1)
			{
				mappingsWizard = WizardForm.WizardPages[previousActivePageIndex].FindControl<PlanMappingsWizard>("rootMappingWizard");
			}
			else if (previousActivePageIndex == 2)
			{
				mappingsWizard = WizardForm.WizardPages[previousActivePageIndex].FindControl<PlanMappingsWizard>("planMappingsWizard");
			}

			return mappingsWizard;
		}

		private void SaveMappings()
		{
			var mappingsWizard = this.GetPreviousMappingsWizard();
			if (previousActivePageIndex == 1 || previousActivePageIndex == 2)
			{
				if (mappingsWizard != null)
				{
					mappingsWizard.Save();
				}
			}
		}

		private void SuccessScreen()
		{
			ActionStatus actionStatus = this.WizardForm.WizardPages[4].FindControl<ActionStatus>("actionStatus");
			this.WizardForm.WizardPages[4].Title = "Solution Import - Confirmation";
			actionStatus.DisplaySuccess();
			// Back is hidden on the success screen only; ErrorScreen leaves it as it was.
			this.WizardForm.WizardPages[4].FindControl<Button>("btnBack").Visible = false;
		}

		private void ErrorScreen(string msg)
		{
			ActionStatus actionStatus = this.WizardForm.WizardPages[4].FindControl<ActionStatus>("actionStatus");
			this.WizardForm.WizardPages[4].Title = "Solution Import - Error";
			actionStatus.DisplayFailure(msg);
		}

		public void ImportScreen()
		{
			this.WizardForm.WizardPages[4].FindControl<ActionStatus>("actionStatus").Visible = false;
			this.WizardForm.WizardPages[4].FindControl<Button>("btnBack").Visible = true;
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			if (WizardForm.ActivePageIndex == 0)
			{
				RadAsyncUpload rauPackageUpload = WizardForm.WizardPages[0].FindControl<RadAsyncUpload>("rauPackageUpload");
				// Only the upload control on page 0 is registered here, and only while that page
				// is shown.
				this.RegisterControlOnClient(rauPackageUpload);
			}

			if (WizardForm.ActivePageIndex == 3)
			{
				WizardButton btnValidate = WizardForm.WizardPages[3].FindControl<WizardButton>("btnValidate");
				OpenWindowOptions openWindowOptions = new OpenWindowOptions(this);
				// The package path is encrypted and every query value is URL-encoded; this needs
				// ViewState["fileName"], which is set before page 3 can be reached.
				openWindowOptions.Url = String.Format("~/Web/UI/Deployment/SolutionDeploymentPackageValidation.aspx?packagePath={0}&importType={1}&solutionId={2}",
					AntiXss.UrlEncode(SelleZo.Sequence.Security.Cryptography.Encrypt(ViewState["fileName"].ToString())),
					AntiXss.UrlEncode(Request["importType"]),
					AntiXss.UrlEncode(Request["solutionId"]));
				openWindowOptions.Width = Unit.Pixel(800);
				openWindowOptions.Height = Unit.Pixel(600);
				openWindowOptions.Center = true;
				openWindowOptions.ShowToolBar = false;
				openWindowOptions.ShowLocation = false;
				openWindowOptions.ShowDirectories = false;
				openWindowOptions.ShowStatusBar = false;
				openWindowOptions.Scrollable = true;
				openWindowOptions.Resizable = true;
				openWindowOptions.CopyHistory = false;
				btnValidate.OnClientClick = ScriptManager.GetCurrent(this).GetOpenWindowReference(openWindowOptions);
			}

			// On the first plain GET, each page title is treated as a format string whose {0}
			// receives the solution name; new Guid throws if solutionId is missing or not a GUID.
			if (!IsPostBack && !IsAsync)
			{
				IWorkflowDefinitionService workflowService = this.GetService<IWorkflowDefinitionService>();
				Guid workflowId = new Guid(Request["solutionId"]);
				Solution Solution = workflowService.GetSolution(workflowId);

				foreach (WizardPage page in WizardForm.WizardPages)
				{
					page.Title = String.Format(page.Title, Solution.Name);
				}
			}
		}

		protected void cvalAttachment_ServerValidate(object source, ServerValidateEventArgs args)
		{
			// Starts valid, so the validator blocks progress only while page 0 is active.
			args.IsValid = true;

			if (WizardForm.ActivePageIndex == 0)
			{
				RadAsyncUpload rauPackageUpload = WizardForm.WizardPages[0].FindControl<RadAsyncUpload>("rauPackageUpload");
				CustomValidator valAttachment = WizardForm.WizardPages[0].FindControl<CustomValidator>("cvalAttachment");

				// Exactly one non-null uploaded file is required; none, or more than one, reports
				// NoFileChosen.
				if (rauPackageUpload.UploadedFiles.Count == 1 && (rauPackageUpload.UploadedFiles[0] != null))
				{
					try
					{
						var file = rauPackageUpload.UploadedFiles[0];

						// The extension check ignores case, so "PACKAGE.ZIP" passes.
						if (file.FileName.EndsWith(".zip", StringComparison.InvariantCultureIgnoreCase))
						{
							string targetPath = Server.MapPath(rauPackageUpload.TargetFolder);
							string filePath = Path.Combine(targetPath, file.GetName());

							// Convert.ToInt32 throws OverflowException above int.MaxValue; the
							// catch below turns that into the validator message.
							int fileContentLength = Convert.ToInt32(file.ContentLength);
							// Unlike the other parses in this page, this one is case-sensitive, so
							// a differently cased importType throws and is reported through the
							// catch.
							SolutionImportType importType = (SolutionImportType)Enum.Parse(typeof(SolutionImportType), Request["importType"]);
							Guid solutionId = Guid.Empty;
							if (Request["solutionId"] != null)
							{
								solutionId = new Guid(Request["solutionId"]);
							}

							var deploymentService = this.GetService<ISolutionDeploymentService>();
							if (deploymentService.ValidateImportedPackage(filePath, solutionId, importType))
							{
								// The empty-file check runs only after the package validates, and
								// an empty file leaves the page index where it is.
								if (fileContentLength == 0)
								{
									valAttachment.ErrorMessage = DesignRs.SpecifiedFileEmpty;
									args.IsValid = false;
								}
								else
								{
									// Advancing here, inside validation, is what moves the wizard
									// from page 0 to page 1.
									WizardForm.ActivePageIndex++;
								}
							}
							else
							{
								// A failed check is reported differently for a restore than for
								// any other import type.
								if (importType == SolutionImportType.RestoreFrom)
								{
									args.IsValid = false;
									valAttachment.ErrorMessage = DesignRs.PackageDoesNotContainWorkflow;
								}
								else
								{
									args.IsValid = false;
									valAttachment.ErrorMessage = DesignRs.ShouldBeImportedIntoExistingSpace;
								}
							}
						}
						else
						{
							args.IsValid = false;
							valAttachment.ErrorMessage = DesignRs.OnlyZipAllowed;
						}
					}
					catch (Exception ex)
					{
						args.IsValid = false;
						valAttachment.ErrorMessage = ex.Message;
					}
				}
				else
				{
					args.IsValid = false;
					valAttachment.ErrorMessage = DesignRs.NoFileChosen;
				}
			}
		}

		/// <summary>
		/// True when the service returns at least one non-null collection with one or more entries;
		/// a null result, or only null or empty collections, gives false.
		/// </summary>
		private bool CheckIfHasMappings(SolutionImportDefinition definition)
		{
			var deploymentService = this.GetService<ISolutionDeploymentService>();
			var mappings = deploymentService.GetMappings(definition);
			if (mappings != null)
			{
				if (mappings.Any(m => m != null && m.Count > 0))
				{
					return true;
				}
			}

			return false;
		}

	}

}
