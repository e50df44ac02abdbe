/*
 * Carries the users and groups a workflow refers to from one environment to another through a
 * deployment package. Export raises a started event and collects permission holders according to
 * the space's authorization mode. It then collects message and social-feature recipients with
 * repeats removed by id, writes both lists as two sections of one XML file in the package, and
 * raises a completed event. If any step throws, the completed event reports Failure with the
 * exception and the exception is rethrown. GetMappings reads that file back and pairs each stored
 * member with a current user, matched by user name, or a current group, matched by path.
 * CountProcessedItems is inherited from the base and grows by one for each member element written,
 * and each event reports its value at that moment.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Deployment.Mappings;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.SocialFeatures;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Security.AccessControl;
using System.Xml.Serialization;

namespace SelleZo.Sequence.Deployment
{
	internal class ObsMappingsDeploymentManager : DeploymentManager
	{
		#region Constructors

		/// <summary>
		/// Only hands the service to the base class; this class declares no fields of its own.
		/// </summary>
		internal ObsMappingsDeploymentManager(DeploymentService service)
			: base(service)
		{
		}

		#endregion

		#region Export

		/// <summary>
		/// The steps run in a fixed order: permissions are collected, then recipients, and both are
		/// written in one pass. The started event therefore reports the counter before this export
		/// writes anything, and the completed event reports it after WriteMappings has added one
		/// per element.
		/// </summary>
		internal override void Export(DeploymentPackage package, ExportDefinitions definition)
		{
			// A null package or definition fails here, before any event is raised.
			Guard.ArgumentNotNull("package", package);
			Guard.ArgumentNotNull("definition", definition);

			MemberMappingCollection permissionMappings = new MemberMappingCollection();
			MemberMappingCollection recipientMappings = new MemberMappingCollection();

			try
			{
				this.OnExportStarted(new DeploymentProcessManagerEventArgs()
				{
					ItemsProcessedCount = CountProcessedItems,
					Definition = definition,
					Status = DeploymentProcessItemStatus.Success
				});

				// Permission and recipient members go into separate collections so they end up in
				// separate XML sections. GetMappings depends on that split to leave permissions
				// out on request.
				this.GetPermissionsMappings(definition, permissionMappings);
				this.GetRecipientsMappings(definition, recipientMappings);
				this.ExportMappings(package, definition, permissionMappings, recipientMappings);

				this.OnExportCompleted(new DeploymentProcessManagerEventArgs()
				{
					ItemsProcessedCount = CountProcessedItems,
					Definition = definition,
					Status = DeploymentProcessItemStatus.Success
				});
			}   // try
			catch (Exception e)
			{
				// The failure path still raises the completed event, with the exception attached.
				// The bare throw then rethrows the exception with its original stack trace.
				this.OnExportCompleted(new DeploymentProcessManagerEventArgs()
				{
					ItemsProcessedCount = CountProcessedItems,
					Definition = definition,
					Status = DeploymentProcessItemStatus.Failure,
					Error = e
				});

				throw;
			}   // catch
		}	// Export()

		private void GetPermissionsMappings(ExportDefinitions definition, MemberMappingCollection memberMappings)
		{
			var iAuthSvc = ((IServiceProviderEx)Service.Engine).GetService<IAuthorizationService>();
			var obsSvc = ((IServiceProviderEx)Service.Engine).GetService<IObsService>();
			var defnSvc = Service.Engine.GetServiceWithCheck<IWorkflowDefinitionService>();
			var workflow = defnSvc.GetWorkflow(definition.WorkflowId);

			// Only organization-based and role-based spaces add members; any other mode leaves the
			// collection empty.
			switch (workflow.Space.Authorization.AuthorizationMode)
			{
				case WorkflowSpaceAuthorizationMode.OrganizationBased:
					this.GetOrganizationBasedPermissionMappings(definition, workflow, memberMappings);
					break;
				case WorkflowSpaceAuthorizationMode.RoleBased:
					this.GetRoleBasedPermissionMappings(definition, workflow, memberMappings);
					break;
			}
		}	// GetPermissionsMappings()

		/// <summary>
		/// Reads workflow-level permissions first and then the permissions of each activity.
		/// Repeats are not removed, so a user granted on the workflow and on two activities yields
		/// three mappings, and later three user elements.
		/// </summary>
		private void GetOrganizationBasedPermissionMappings(ExportDefinitions definition, Workflow workflow, 
			MemberMappingCollection memberMappings)
		{
			var iAuthSvc = ((IServiceProviderEx)Service.Engine).GetService<IAuthorizationService>();
			var obsSvc = ((IServiceProviderEx)Service.Engine).GetService<IObsService>();

			#region Workflow permissions

			foreach (var wfPerm in iAuthSvc.GetWorkflowPermissions(definition.WorkflowId))
			{
				// When an entry carries a positive user id, the user wins; the org id is looked at
				// only otherwise. An entry with neither id positive adds nothing.
				if (wfPerm.UserId > 0)
				{
					var user = obsSvc.GetUserByUserId(wfPerm.UserId);
					var userInfo = new UserInfo(user.UserId, user.Domain, user.UserName, user.DisplayName);
					MemberMapping mapping = new MemberMapping();
					mapping.SourceMemberInfo = userInfo;
					memberMappings.Add(mapping);
				}
				else if (wfPerm.OrgId > 0)
				{
					var group = obsSvc.GetGroupById(wfPerm.OrgId);
					var groupInfo = new GroupInfo(group.GroupId, group.DisplayName, group.Path);
					MemberMapping mapping = new MemberMapping();
					mapping.SourceMemberInfo = groupInfo;
					memberMappings.Add(mapping);
				}	// else
			}	// foreach (wfPerm)
			#endregion

			#region Activity permissions

			var activities = workflow.Activities;

			if (activities.Count > 0)
			{	// has activities

				// for each activity included 
				foreach (Activity activity in activities)
				{
					// get activity permissions
					foreach (var actPerm in iAuthSvc.GetActivityPermissions(activity.Id))
					{
						// At activity level any nonzero user id is taken as a user, and a user the
						// directory cannot find is skipped with continue.
						if (actPerm.UserId != 0)
						{
							var user = obsSvc.GetUserByUserId(actPerm.UserId);
							if (user == null) continue;
							var userInfo = new UserInfo(user.UserId, user.Domain, user.UserName, user.DisplayName);
							MemberMapping mapping = new MemberMapping();
							mapping.SourceMemberInfo = userInfo;
							memberMappings.Add(mapping);
						}
						else if (actPerm.OrgId > 0)
						{
							var group = obsSvc.GetGroupById(actPerm.OrgId);
							// A group the directory cannot find is skipped rather than added.
							if (group != null)
							{
								var groupInfo = new GroupInfo(group.GroupId, group.DisplayName, group.Path);
								MemberMapping mapping = new MemberMapping();
								mapping.SourceMemberInfo = groupInfo;
								memberMappings.Add(mapping);
							}	// if (group)
						}	// else
					}	// foreach (actPerm)
				}	// foreach (activity)
			}	// if (hasActivities)
			#endregion
		}	// GetOrganizationBasedPermissionMappings()

		/// <summary>
		/// Collects members from the space's role assignments. As with organization-based
		/// permissions, repeats are not removed.
		/// </summary>
		private void GetRoleBasedPermissionMappings(ExportDefinitions definition, Workflow workflow, MemberMappingCollection memberMappings)
		{
			var iSecSvc = ((IServiceProviderEx)Service.Engine).GetService<IAccessControlService>();
			var obsSvc = ((IServiceProviderEx)Service.Engine).GetService<IObsService>();
			// The role manager and the resource security are disposable.
			using (var roleMgr = iSecSvc.GetWorkflowRoleManager())
			{
				// Role assignments are read from the workflow's space as a resource, identified by
				// the space's Guid.
				var resourceId = new ResourceId<Guid>(workflow.Space.Id);
				using (var resourceSecurity = roleMgr.Module.GetResourceSecurity(resourceId))
				{
					// The filter drops entries that have neither a group nor a user id. Entries
					// that have either one go on to the checks below.
					foreach (var entry in resourceSecurity.RoleAssignments
							.Select(ra => ra.Entry)
							.Where(entry => entry.GroupId.HasValue || entry.UserId.HasValue))
					{
						// An entry with both ids is treated as a user when its user id is
						// positive; the group id is used only when the user id is absent or not
						// positive.
						if (entry.UserId.HasValue && entry.UserId.Value > 0)
						{
							var user = obsSvc.GetUserByUserId(entry.UserId.Value);
							var userInfo = new UserInfo(user.UserId, user.Domain, user.UserName, user.DisplayName);
							MemberMapping mapping = new MemberMapping();
							mapping.SourceMemberInfo = userInfo;
							memberMappings.Add(mapping);
						}
						else if (entry.GroupId.HasValue && entry.GroupId.Value > 0)
						{
							var group = obsSvc.GetGroupById(entry.GroupId.Value);
							var groupInfo = new GroupInfo(group.GroupId, group.DisplayName, group.Path);
							MemberMapping mapping = new MemberMapping();
							mapping.SourceMemberInfo = groupInfo;
							memberMappings.Add(mapping);
						}
					}	// foreach (entry)
				}	// using (resourceSecurity)
			}	// using (roleMgr)

		}	// GetRoleBasedPermissionMappings()

		/// <summary>
		/// Both recipient sources share the same two dictionaries, keyed by user id and group id. A
		/// member named in a message and again in a social feature therefore becomes a single
		/// mapping.
		/// </summary>
		private void GetRecipientsMappings(ExportDefinitions definition, MemberMappingCollection memberMappings)
		{
			Dictionary<int, UserInfo> userDictionary = new Dictionary<int, UserInfo>();
			Dictionary<int, GroupInfo> groupDictionary = new Dictionary<int, GroupInfo>();

			var workflowDefinitionService = Service.Engine.GetServiceWithCheck<IWorkflowDefinitionService>();
			var workflow = workflowDefinitionService.GetWorkflow(definition.WorkflowId);

			#region Get recipients from workflow
			// Message activities are scanned before social features. Because every add first
			// checks whether the id is already present, the first entry found for an id is the one
			// kept.
			GetRecipientsFromMessageActivities(workflow, userDictionary, groupDictionary);

			GetRecipientsFromSocialFeatures(workflow, userDictionary, groupDictionary);
			#endregion

			// All users are appended before any group, so the collection holds users first.
			foreach (var user in userDictionary.Values)
			{
				MemberMapping mapping = new MemberMapping();
				mapping.SourceMemberInfo = user;
				memberMappings.Add(mapping);
			}	// foreach (user)

			foreach (var group in groupDictionary.Values)
			{
				MemberMapping mapping = new MemberMapping();
				mapping.SourceMemberInfo = group;
				memberMappings.Add(mapping);
			}	// foreach (group)
		}	// GetRecipientsMappings()

		private void GetRecipientsFromSocialFeatures(Workflow workflow, Dictionary<int, UserInfo> userDictionary,
			Dictionary<int, GroupInfo> groupDictionary)
		{
			var obsService = ((IServiceProviderEx)Service.Engine).GetService<IObsService>();

			#region Get recipients from social features

			// Without the social feature extension this method adds nothing.
			var socialExtension = workflow.Extensions.Find<WorkflowSocialFeatureExtension>();
			List<PredefinedUserRecipientsPickerList> pickerLists = new List<PredefinedUserRecipientsPickerList>();

			if (socialExtension != null)
			{
				if (socialExtension.Answer != null && socialExtension.Answer.RecipientPicker != null)
				{
					// OfType keeps only predefined user picker lists from the answer, question and
					// comment pickers; picker lists of other kinds add no recipients.
					pickerLists.AddRange(socialExtension.Answer.RecipientPicker.RecipientPickerLists.OfType<PredefinedUserRecipientsPickerList>());
				}
				if (socialExtension.Question != null && socialExtension.Question.RecipientPicker != null)
				{
					pickerLists.AddRange(socialExtension.Question.RecipientPicker.RecipientPickerLists.OfType<PredefinedUserRecipientsPickerList>());
				}
				if (socialExtension.Comment != null && socialExtension.Comment.RecipientPicker != null)
				{
					pickerLists.AddRange(socialExtension.Comment.RecipientPicker.RecipientPickerLists.OfType<PredefinedUserRecipientsPickerList>());
				}

				// Only ObsRecipient items are read, and of those only UserRecipient and
				// DepartmentRecipient are handled; any other recipient kind is passed over.
				foreach (var recipient in pickerLists.SelectMany(pickerList => pickerList.Recipients.OfType<ObsRecipient>()))
				{
					var userRecipient = recipient as UserRecipient;
					var departmentRecipient = recipient as DepartmentRecipient;

					if (userRecipient != null)
					{
						// The dictionary is checked before the directory call, so a repeated user
						// id costs no lookup. The entry is stored under the id of the user
						// returned by the directory.
						if (!userDictionary.ContainsKey(userRecipient.UserId))
						{
							var user = obsService.GetUserByUserId(userRecipient.UserId);
							if (user != null)
							{
								UserInfo userInfo = new UserInfo(user.UserId, user.Domain, user.UserName, user.DisplayName);
								userDictionary.Add(userInfo.Id, userInfo);
							}
						}   // if
					}	// if
					else if (departmentRecipient != null)
					{
						// Same rule for departments: a known org id skips the lookup, and an
						// unknown group is not added.
						if (!groupDictionary.ContainsKey(departmentRecipient.OrgId))
						{
							var group = obsService.GetGroupById(departmentRecipient.OrgId);
							if (group != null)
							{
								GroupInfo groupInfo = new GroupInfo(group.GroupId, group.DisplayName, group.Path);
								groupDictionary.Add(groupInfo.Id, groupInfo);
							}
						}   // if
					}
				}   // foreach (userRecipient)
			}   // if (socialExtension)
			#endregion
		}	// GetRecipientsFromSocialFeatures()

		/// <summary>
		/// For each message activity, this reads the message's direct recipient sets first and then
		/// its recipient picker.
		/// </summary>
		private void GetRecipientsFromMessageActivities(Workflow workflow, Dictionary<int, UserInfo> userDictionary,
			Dictionary<int, GroupInfo> groupDictionary)
		{
			var obsService = ((IServiceProviderEx)Service.Engine).GetService<IObsService>();

			// get users/groups from Messages
			var pickerLists = new List<PredefinedUserRecipientsPickerList>();

			foreach (var messageActivity in workflow.Activities.OfType<IMessageActivity>())
			{
				foreach (var recipient in messageActivity.Message.Recipients.SelectMany(recipientSet => recipientSet.Recipients.OfType<ObsRecipient>()))
				{
					var userRecipient = recipient as UserRecipient;
					var departmentRecipient = recipient as DepartmentRecipient;

					if (userRecipient != null)
					{
						if (!userDictionary.ContainsKey(userRecipient.UserId))
						{
							var user = obsService.GetUserByUserId(userRecipient.UserId);
							if (user != null)
							{
								UserInfo userInfo = new UserInfo(user.UserId, user.Domain, user.UserName, user.DisplayName);
								userDictionary.Add(userInfo.Id, userInfo);
							}
						}   // if
					}	// if
					else if (departmentRecipient != null)
					{
						// Here the group is looked up before the duplicate check, so a repeated
						// department id still calls the directory but is not added a second time.
						var group = obsService.GetGroupById(departmentRecipient.OrgId);
						if (group != null && !groupDictionary.ContainsKey(departmentRecipient.OrgId))
						{
							GroupInfo groupInfo = new GroupInfo(group.GroupId, group.DisplayName, group.Path);
							groupDictionary.Add(groupInfo.Id, groupInfo);
						}
					}
				}	// foreach (recipientSet)

				// A message without a recipient picker contributes only its direct recipients.
				if (messageActivity.Message.RecipientPicker != null)
				{
					pickerLists.AddRange(messageActivity.Message.RecipientPicker.RecipientPickerLists.OfType<PredefinedUserRecipientsPickerList>());

					foreach (var recipient in pickerLists.SelectMany(pickerList => pickerList.Recipients.OfType<ObsRecipient>()))
					{
						var userRecipient = recipient as UserRecipient;
						var departmentRecipient = recipient as DepartmentRecipient;

						if (userRecipient != null)
						{
							if (!userDictionary.ContainsKey(userRecipient.UserId))
							{
								var user = obsService.GetUserByUserId(userRecipient.UserId);
								if (user != null)
								{
									UserInfo userInfo = new UserInfo(user.UserId, user.Domain, user.UserName, user.DisplayName);
									userDictionary.Add(userInfo.Id, userInfo);
								}
							}   // if
						}	// if
						else if (departmentRecipient != null && !groupDictionary.ContainsKey(departmentRecipient.OrgId))
						{
							var group = obsService.GetGroupById(departmentRecipient.OrgId);
							if (group != null)
							{
								GroupInfo groupInfo = new GroupInfo(group.GroupId, group.DisplayName, group.Path);
								groupDictionary.Add(groupInfo.Id, groupInfo);
							}
						}
					}   // foreach (userRecipient)
				}	// if (RecipientPicker)
			}	// foreach (messageActivity)
		}	// GetRecipientsFromMessageActivities()


		/// <summary>
		/// The file has one root element holding a permission section and then a recipient section,
		/// each filled by WriteMappings.
		/// </summary>
		private void ExportMappings(DeploymentPackage package, ExportDefinitions definition,
			MemberMappingCollection permissionMappings, MemberMappingCollection recipientMappings)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				// The writer must be disposed before the stream is rewound. Disposing flushes its
				// buffered output into the stream, so rewinding first could leave the package file
				// short.
				using (XmlWriter writer = XmlWriter.Create(ms))
				{
					#region Create Xml

					writer.WriteStartElement(Rs.XmlElementObsMappings);
					writer.WriteStartElement(Rs.XmlElementPermissionMappings);

					// write permission mappings
					this.WriteMappings(writer, permissionMappings);

					writer.WriteEndElement();		// </PermissionMappings>

					writer.WriteStartElement(Rs.XmlElementRecipientMappings);

					// write recipient mappings
					this.WriteMappings(writer, recipientMappings);

					writer.WriteEndElement();		// </RecipientMappings>

					writer.WriteEndElement();		// </ObsMappings>
					#endregion
				}	// using (xmlWriter)

				ms.Flush();
				// Rewinding makes AddFile read the stream from its first byte instead of from the
				// end where writing stopped.
				ms.Seek(0, SeekOrigin.Begin);
				package.AddFile(Rs.FileNameObsMappings, ms);
			}	// using (ms)

		}	// ExportMappings()

		/// <summary>
		/// Writes two passes over the collection, users first and then groups, whatever order the
		/// collection holds them in. Each written element adds one to CountProcessedItems, so 3
		/// users and 2 groups add 5. A mapping whose source is neither a user nor a group writes
		/// nothing.
		/// </summary>
		private void WriteMappings(XmlWriter writer, MemberMappingCollection mappings)
		{
			#region UserInfo
			foreach (var mapping in mappings.Where(m => m.SourceMemberInfo is UserInfo))
			{
				var users = (mapping.SourceMemberInfo as UserInfo);
				writer.WriteStartElement(Rs.XmlElementUserMapping);
				// User elements carry id, domain, user name and display name; GetMappings reads
				// back exactly these attributes.
				writer.WriteAttributeString(Rs.XmlAttributeId, users.Id.ToString());
				writer.WriteAttributeString(Rs.XmlAttributeDomain, users.Domain);
				writer.WriteAttributeString(Rs.XmlAttributeUserName, users.UserName);
				writer.WriteAttributeString(Rs.XmlAttributeDisplayName, users.DisplayName);
				writer.WriteEndElement();
				this.CountProcessedItems++;
			}	// foreach (user)
			#endregion

			#region Group

			foreach (var mapping in mappings.Where(m => m.SourceMemberInfo is GroupInfo))
			{
				var group = (mapping.SourceMemberInfo as GroupInfo);
				writer.WriteStartElement(Rs.XmlElementGroupMapping);
				// Group elements carry id, display name and path; on import the path is the key
				// used to find the target group.
				writer.WriteAttributeString(Rs.XmlAttributeId, group.Id.ToString());
				writer.WriteAttributeString(Rs.XmlAttributeDisplayName, group.DisplayName);
				writer.WriteAttributeString(Rs.XmlAttributePath, group.Path);
				writer.WriteEndElement();
				this.CountProcessedItems++;
			}	// foreach (group)
			#endregion
		}	// WriteMappings()

		/// <summary>
		/// Returns an empty collection when the package has no mappings file. With withPermissions
		/// false, only the recipient section is read.
		/// </summary>
		internal MemberMappingCollection GetMappings(DeploymentPackage package, bool withPermissions)
		{
			MemberMappingCollection mappings = new MemberMappingCollection();

			if (package.FileExists(Rs.FileNameObsMappings))
			{	// check for the existence of the file

				// The XML is read through the shared safe reader factory instead of a plain
				// XmlReader.Create.
				using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(package.GetFileStream(Rs.FileNameObsMappings)))
				{
					XDocument xDoc = XDocument.Load(reader);

					List<XElement> userMappingItems = new List<XElement>();
					List<XElement> groupMappingItems = new List<XElement>();

					// Either section may be missing, and each is read only if present.
					var permissionMappingsItem = xDoc.Root.Element(Rs.XmlElementPermissionMappings);
					var recipientMappingsItem = xDoc.Root.Element(Rs.XmlElementRecipientMappings);

					if (withPermissions && permissionMappingsItem != null)
					{
						userMappingItems.AddRange(permissionMappingsItem.Elements(Rs.XmlElementUserMapping));
						groupMappingItems.AddRange(permissionMappingsItem.Elements(Rs.XmlElementGroupMapping));
					}

					if (recipientMappingsItem != null)
					{
						userMappingItems.AddRange(recipientMappingsItem.Elements(Rs.XmlElementUserMapping));
						groupMappingItems.AddRange(recipientMappingsItem.Elements(Rs.XmlElementGroupMapping));
					}

					// When neither section exists, user and group elements placed directly under
					// the root are read instead.
					if (permissionMappingsItem == null && recipientMappingsItem == null)
					{
						userMappingItems.AddRange(xDoc.Root.Elements(Rs.XmlElementUserMapping));
						groupMappingItems.AddRange(xDoc.Root.Elements(Rs.XmlElementGroupMapping));
					}

					// Every user element must have domain, user name, display name and id
					// attributes. A missing one makes Attribute return null, and the Value read
					// then throws.
					foreach (var item in userMappingItems)
					{
						int userId = 0;
						string domain = item.Attribute(Rs.XmlAttributeDomain).Value;
						string userName = item.Attribute(Rs.XmlAttributeUserName).Value;
						string displayName = item.Attribute(Rs.XmlAttributeDisplayName).Value;
						// If the id text is not an integer, TryParse leaves userId at 0 and no
						// error is raised; for example, "abc" gives a source id of 0.
						int.TryParse(item.Attribute(Rs.XmlAttributeId).Value, out userId);

						// create mapping
						MemberMapping mapping = new MemberMapping();
						UserInfo source = new UserInfo(userId, domain, userName, displayName);
						mapping.SourceMemberInfo = source;

						// The target is found by user name alone; the stored domain and id play no
						// part. The first active user with that name wins, and if there is none,
						// TargetMemberInfo stays unset.
						var user = ((IServiceProviderEx)Service.Engine).GetService<IObsService>().GetUsersByUserName(userName).FirstOrDefault(u => u.IsActive);
						if (user != null)
						{
							UserInfo target = new UserInfo(user.UserId, user.Domain, user.UserName, user.DisplayName);
							mapping.TargetMemberInfo = target;
						}

						// add to collection
						mappings.Add(mapping);
					}	// foreach (user)


					foreach (var item in groupMappingItems)
					{
						int groupId = 0;
						string displayName = item.Attribute(Rs.XmlAttributeDisplayName).Value;
						string path = item.Attribute(Rs.XmlAttributePath).Value;
						// A non-numeric group id likewise becomes 0 without an error.
						int.TryParse(item.Attribute(Rs.XmlAttributeId).Value, out groupId);

						// create mapping
						MemberMapping mapping = new MemberMapping();
						GroupInfo source = new GroupInfo(groupId, displayName, path);
						mapping.SourceMemberInfo = source;

						// The group target is matched by path only. The stored id and display name
						// fill only the source side, and an unmatched path leaves the target
						// unset.
						var group = ((IServiceProviderEx)Service.Engine).GetService<IObsService>().GetGroupByPath(path);
						if (group != null)
						{
							GroupInfo target = new GroupInfo(group.GroupId, group.DisplayName, group.Path);
							mapping.TargetMemberInfo = target;
						}


						// add to collection
						mappings.Add(mapping);
					}	// foreach (group)
				}	// using (reader)
			}	// if (FileExists)

			// The result holds every user mapping before any group mapping, in the order the
			// elements were collected.
			return mappings;
		}	// GetMappings()
		#endregion

		#region Import

		internal override void Import(DeploymentPackage package, ImportDefinitions definition)
		{

		}	// Import()

		internal override void CreateDeploymentItemsList(XmlWriter writer, DeploymentPackage package, ImportType importType)
		{

		}	// CreateDeploymentItemsList()

		protected override void SelectImportItems(XmlWriter writer, DeploymentPackage package, ImportDefinitions definition)
		{

		}	// SelectImportItems()
		#endregion
	}	// class ObsMappingsDeploymentManager
}	// namespace SelleZo.Sequence.Deployment
