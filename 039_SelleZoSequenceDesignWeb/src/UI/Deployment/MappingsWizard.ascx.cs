/*
 * Shows a pageable grid of member mappings loaded from the deployment service: either those
 * matched in the target environment or those not matched. Each row's target can be changed through
 * a MappingTargetSelector dialog. Each row keeps the chosen target's id and display text in two
 * hidden fields, which the dialog callback fills on the client. Save reads those fields back for
 * the rows on the current grid page. It parses the text into user or group parts and replaces each
 * mapping's TargetMemberInfo in the cached collection. Paging calls Save before rebinding, so
 * edits on the page being left are kept.
 */
namespace SelleZo.Sequence.Design.Web.UI.Deployment
{
	using SelleZo.Sequence.Deployment;
	using SelleZo.Sequence.Deployment.Mappings;
	using SelleZo.Rad.Web.UI;
	using System;
	using System.ComponentModel;
	using System.Linq;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	public class MappingsWizard : SequenceUserControl
	{
		protected Label lblDescription;
		protected RadGrid mappingsGrid;

		[Description("Choose whether to map permissions and recipients or just recipients")]
		[Category("Misc")]
		[DefaultValue("Permissions")]
		public bool WithPermissions
		{
			get
			{
				// Stores the default true on first read, so later reads see the same value.
				if (ViewState["WithPermissions"] == null)
					ViewState["WithPermissions"] = true;

				return (bool)ViewState["WithPermissions"];
			}
			set
			{
				ViewState["WithPermissions"] = value;
			}
		}

		[Description("Choose whether to display matched items or not")]
		[Category("Misc")]
		[DefaultValue(false)]
		public bool DisplayMatchedItems
		{
			get
			{
				if (ViewState["DisplayMatchedItems"] == null)
					ViewState["DisplayMatchedItems"] = false;

				return (bool)ViewState["DisplayMatchedItems"];
			}
			set
			{
				ViewState["DisplayMatchedItems"] = value;
			}
		}

		private ImportDefinitions importDefinitions;
		public ImportDefinitions ImportDefinitions
		{
			get
			{
				return importDefinitions;
			}
			set
			{
				importDefinitions = value;
			}
		}
		
		public MemberMappingCollection DataSource
		{
			get
			{
				// Loaded once from the service and then served from ViewState across postbacks.
				// The load happens only while ImportDefinitions is set; otherwise the cached copy,
				// or null, is returned.
				if (importDefinitions != null && ViewState["DataSource"] == null)
				{
					var service = this.GetService<IDeploymentService>();
					var mappings = service.GetMappings(ImportDefinitions, WithPermissions);

					if (DisplayMatchedItems)
						ViewState["DataSource"] = mappings.GetMatchedMappings();
					else
						ViewState["DataSource"] = mappings.GetNotMatchedMappings();
				}

				return (MemberMappingCollection)ViewState["DataSource"];
			}
		}

		public void ResetDataSource()
		{
			// Clearing the cache makes the next DataSource read query the service again with the
			// current WithPermissions and DisplayMatchedItems values.
			ViewState["DataSource"] = null;
		}

		protected override void OnPreRender(EventArgs e)
		{
			if (DisplayMatchedItems)
				lblDescription.Text = "Users/Groups from the source environment that were successfully identified in the target environment.";
			else
				lblDescription.Text = "Users/Groups from the source environment that were not identified in the target environment.";

			base.OnPreRender(e);
		}

		public override void DataBind()
		{
			base.DataBind();
			mappingsGrid.DataSource = DataSource;
			mappingsGrid.DataBind();
		}

		protected void mappingsGrid_ItemDataBound(object sender, GridItemEventArgs e)
		{
			if (e.Item.ItemType == GridItemType.Item || e.Item.ItemType == GridItemType.AlternatingItem)
			{
				var mapping = (MemberMapping)e.Item.DataItem;
				var sourcePanel = e.Item.FindControl<Panel>("pnlSource");
				var targetPanel = e.Item.FindControl<Panel>("pnlTarget");
				var targetValue = e.Item.FindControl<HiddenField>("txtTarget");
				var targetValueId = e.Item.FindControl<HiddenField>("txtTargetId");
				var button = e.Item.FindControl<HtmlInputButton>("btn3Dots");
				var type = e.Item.FindControl<Label>("lblType");

				// The hidden id stays empty when no target exists, and Save then reads it as 0 and
				// leaves that mapping alone.
				targetValueId.Value = mapping.TargetMemberInfo != null ? mapping.TargetMemberInfo.Id.ToString() : null;

				var options = new ShowModalDialogOptions(this);
				options.Width = Unit.Pixel(685);
				options.Height = Unit.Pixel(524);
				options.Center = true;
				options.Scrollable = false;
				options.Resizable = false;
				options.ShowStatusBar = false;
				// The dialog returns an array of id and display text. The callback writes both to
				// the hidden fields and shows the text in the panel, escaped through a jQuery
				// text-then-html round trip. Save reads the fields on the next postback.
				options.ClientCallback = "function(arr){ if (arr != undefined){ document.getElementById(\"" + targetValueId.ClientID + "\").value = arr[0]; document.getElementById(\"" + targetPanel.ClientID + "\").title = arr[1]; document.getElementById(\"" + targetPanel.ClientID + "\").innerHTML = $('<div/>').text(arr[1]).html(); document.getElementById(\"" + targetValue.ClientID + "\").value = arr[1]; }; return false; }";
				options.Url = "~/Web/UI/Deployment/MappingTargetSelector.aspx";
				// Built at click time so the dialog URL carries the row's current hidden values,
				// which MappingTargetSelector uses to preselect its destination list.
				options.ClientUrlModifier = "function(url){ ;";
				options.ClientUrlModifier += " url +='&memberInfoId='+encodeURIComponent(document.getElementById('" + targetValueId.ClientID + "').value);";
				options.ClientUrlModifier += " url +='&memberInfoDisplayName='+encodeURIComponent(document.getElementById('" + targetValue.ClientID + "').value);";
				options.ClientUrlModifier += " url +='&memberInfoFullName='+encodeURIComponent(document.getElementById('" + targetValue.ClientID + "').value);";
				options.ClientUrlModifier += " return url; }";

				if (mapping.SourceMemberInfo is UserInfo)
				{
					var sourceUser = (mapping.SourceMemberInfo as UserInfo);
					var targetUser = (mapping.TargetMemberInfo as UserInfo);

					var sourceFullName = GetUserFullname(sourceUser);
					sourcePanel.Controls.Add(new Literal { Mode = LiteralMode.Encode, Text = sourceFullName });
					sourcePanel.ToolTip = sourceFullName;

					if (targetUser != null)
					{
						var targetFullName = GetUserFullname(targetUser);
						targetPanel.Controls.Add(new Literal { Mode = LiteralMode.Encode, Text = targetFullName });
						targetValue.Value = targetFullName;
						targetPanel.ToolTip = targetFullName;
					}

					type.Text = "User";
					// Code 1 makes the selector list employees; code 2, set for groups below,
					// makes it list departments.
					options.QueryString["memberType"] = "1";
				}
				else if (mapping.SourceMemberInfo is GroupInfo)
				{
					var sourceGroup = (mapping.SourceMemberInfo as GroupInfo);
					var targetGroup = (mapping.TargetMemberInfo as GroupInfo);

					var sourceFullName = GetDisplayNameAndPath(sourceGroup);
					sourcePanel.Controls.Add(new Literal { Mode = LiteralMode.Encode, Text = sourceFullName });
					sourcePanel.ToolTip = sourceFullName;

					if (targetGroup != null)
					{
						var targetFullName = GetDisplayNameAndPath(targetGroup);
						targetPanel.Controls.Add(new Literal { Mode = LiteralMode.Encode, Text = targetFullName });
						targetValue.Value = targetFullName;
						targetPanel.ToolTip = targetFullName;
					}

					type.Text = "Group";
					options.QueryString["memberType"] = "2";
				}

				var manager = ScriptManager.GetCurrent(Page);
				button.Attributes["onclick"] = manager.GetShowModalDialogReference(options);
			}
		}

		private string GetUserFullname(UserInfo userInfo)
		{
			var retVal = string.Empty;
			if(userInfo != null)
			{
				if (!string.IsNullOrEmpty(userInfo.Domain))
				{
					// Example: DisplayName "Ops Lead", Domain "CORP", UserName "olead" gives "Ops
					// Lead (CORP\olead)". Save parses this exact shape back, so both must change
					// together.
					retVal = string.Format("{0} ({1}\\{2})", userInfo.DisplayName, userInfo.Domain, userInfo.UserName);
				}
				else
				{
					retVal = string.Format("{0} ({1})", userInfo.DisplayName, userInfo.UserName);
				}
			}
				
			return retVal;
		}

		private string GetDisplayNameAndPath(GroupInfo groupInfo)
		{
			string retVal = null;
			if (groupInfo != null)
			{
				// Produces "name (path)", the shape Save splits back into display name and path.
				retVal = string.Format("{0} ({1})", groupInfo.DisplayName, groupInfo.Path);
			}
			
			return retVal;
		}

		/// <summary>
		/// Save runs before the page index changes, because Save pairs grid rows with data items
		/// using the current page index.
		/// </summary>
		protected void mappingsGrid_PageIndexChanged(object sender, GridPageChangedEventArgs e)
		{
			//save the changes made on the selected page
			Save();

			// set the new page index
			this.mappingsGrid.CurrentPageIndex = e.NewPageIndex;

			// rebind the grid
			this.DataBind();
		}

		public void Save()
		{
			if (DataSource != null)
			{
				// Example: page index 2 with a page size of 10 skips 20 mappings, so grid row 0
				// pairs with the 21st mapping.
				var skipCount = mappingsGrid.CurrentPageIndex * mappingsGrid.PageSize;
				var mappings = DataSource.Skip(skipCount);
				var counter = 0;
				foreach (var mapping in mappings)
				{
					var item = mappingsGrid.Items[counter];
					var targetValue = item.FindControl<HiddenField>("txtTarget");
					var targetValueId = item.FindControl<HiddenField>("txtTargetId");
					var targetId = 0;
					var value = targetValue.Value;

					// An empty or non-numeric id leaves 0, so the row is skipped and its mapping
					// kept.
					int.TryParse(targetValueId.Value, out targetId);

					if (targetId != 0)
					{
						// Split keeps the captured groups: name up to the first whitespace that
						// still lets the rest match, then the text before and after an optional
						// backslash inside parentheses. "Ops Lead (CORP\olead)" yields the
						// non-empty parts "Ops Lead", "CORP" and "olead".
						var regex = new System.Text.RegularExpressions.Regex(@"^(.*?)\s\(*([^\\\(\)]*)\\*([^\\\(\)]*)\)*$");
						var parsed = regex.Split(value);
						var index = 0;

						if (mapping.SourceMemberInfo is UserInfo)
						{
							string domain = null;
							string userName = null;
							foreach (var part in parsed)
							{
								if (!string.IsNullOrEmpty(part))
								{
									switch (index)
									{
										case 0:
											value = part;
											break;
										case 1:
											domain = part;
											break;
										case 2:
											userName = part;
											break;
									}
									index++;
								}
							}
							// Only two parts means no domain: "Ops Lead (olead)" puts "olead" in
							// domain, so it moves to userName. If the text does not match at all,
							// Split returns it whole as the name and userName stays null.
							if (index < 3)
							{
								userName = domain;
								domain = string.Empty;
							}
							mapping.TargetMemberInfo = new UserInfo(targetId, domain, userName, value);
						}

						if (mapping.SourceMemberInfo is GroupInfo)
						{
							string path = null;
							foreach (var part in parsed)
							{
								if (!string.IsNullOrEmpty(part))
								{
									switch (index)
									{
										case 0:
											// TrimEnd drops trailing spaces from the group's
											// display name.
											value = part.TrimEnd();
											break;
										case 1:
											path = part;
											break;
									}
									index++;
								}
							}

							mapping.TargetMemberInfo = new GroupInfo(targetId, value, path);
						}
					}
					counter++;
					// The skipped sequence runs past the current page, so the loop stops once
					// every grid row on this page has been paired.
					if (counter >= mappingsGrid.Items.Count)
						break;
				}
			}
		}
	}
}
