/*
 * Carries a workflow space's roles and their workflow runtime access rules into and out of a
 * deployment package. Export finds the non-system roles bound on the space and writes each one,
 * with its rule actions and access types, into one XML file, raising item events as it goes.
 * Import reads that file back through SelectImportItems into an in-memory buffer. It then creates
 * or updates each role by id in the space named in the file, and sets the access type of each
 * action the target component already defines.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security.AccessControl;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Deployment.DeploymentManagers
{
	sealed class RoleDeploymentManager : DeploymentManager
	{
		internal RoleDeploymentManager(DeploymentService service)
			: base (service)
		{
		}

		#region Protected members
		/// <summary>
		/// Copies the roles file into the writer unchanged. The definition is only checked for
		/// null, so no per-role selection is applied.
		/// </summary>
		protected override void SelectImportItems(XmlWriter writer, DeploymentPackage package, ImportDefinitions definition)
		{
			Guard.ArgumentNotNull("writer", writer);
			Guard.ArgumentNotNull("package", package);
			Guard.ArgumentNotNull("definition", definition);

			if (package.FileExists(Rs.FileNameRolesAndRules))
			{
				XDocument document = null; 
				using (var reader = package.GetFileStream(Rs.FileNameRolesAndRules).CreateSafeXmlReader())
				{
					document = XDocument.Load(reader);
				}
				if (document != null)
				{
                    
					document.WriteTo(writer);
				}
			}
		}
		#endregion Protected members

		#region Internal members
        /// <summary>
        /// Writes nothing, so roles never appear as an entry in the deployment item list.
        /// </summary>
        internal override void CreateDeploymentItemsList(XmlWriter writer, DeploymentPackage package, ImportType importType)
        {
        }

		/// <summary>
		/// Resets the counter and raises started and completed events around ExportRolesAndRules. A
		/// failure raises completed with Failure status and the error, then rethrows.
		/// </summary>
		internal override void Export(DeploymentPackage package, ExportDefinitions definition)
		{
			Guard.ArgumentNotNull("package", package);

			CountProcessedItems = 0;

			try
			{
				OnExportStarted(new DeploymentProcessManagerEventArgs { ItemsProcessedCount = CountProcessedItems, Definition = definition, Status = DeploymentProcessItemStatus.Success });
				ExportRolesAndRules(package, definition);
				OnExportCompleted(new DeploymentProcessManagerEventArgs { ItemsProcessedCount = CountProcessedItems, Definition = definition, Status = DeploymentProcessItemStatus.Success });
			}
			catch (Exception ex)
			{
				OnExportCompleted(new DeploymentProcessManagerEventArgs { ItemsProcessedCount = CountProcessedItems, Definition = definition, Status = DeploymentProcessItemStatus.Failure, Error = ex });
				throw;
			}
		}

		void ExportRolesAndRules(DeploymentPackage package, ExportDefinitions definition)
		{
			var service = this.Service.Engine.GetService<IAccessControlService>();
			var workflow = Service.Engine.GetServiceWithCheck<Runtime.IWorkflowDefinitionService>().GetWorkflow(definition.WorkflowId);
			// This space id is stored in the root's WorkflowSpaceId attribute, which
			// ImportRolesAndRules uses to pick the space on the target system.
			var spaceId = workflow.Space.Id;

			using (var stream = new MemoryStream())
			{
				var settings = new XmlWriterSettings();
				settings.OmitXmlDeclaration = true;
				using (XmlWriter xr = XmlWriter.Create(stream, settings))
				{
					xr.WriteStartElement(Rs.XmlElementRoles);
					xr.WriteAttributeString(Rs.XmlAttributeWorkflowSpaceId, spaceId.ToString().ToUpper());

					using (var rm = service.GetWorkflowRoleManager())
					using (var security = rm.Module.GetResourceSecurity(new ResourceId<Guid>(spaceId)))
					{
						// A set, so a role bound more than once is exported once.
						var roleIds = new HashSet<Guid>();

						//Find roles with role bindings
						foreach (var roleBinding in security.Roles.Select(r => security.RoleBindings[r.Id]).Where(rb => !rb.Role.IsSystem && rb.Any()))
						{
							// Only roles that are not system roles and have at least one binding
							// on the space are collected here.
							roleIds.Add(roleBinding.Role.Id);
						}

						foreach (var roleId in roleIds)
						{
							// A collected id with no matching role in the role manager is reported
							// as a Warning and written nowhere.
							var role = rm.Roles[roleId];
							if (role != null)
							{
								OnItemExporting(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success) { Definition = definition, CustomMessage = string.Format("Exporting the '{0}' role.", role.Name) });

								xr.WriteStartElement(Rs.XmlElementRole);
								xr.WriteAttributeString(Rs.XmlAttributeIdFirstCapital, role.Id.ToString().ToUpper());
								xr.WriteAttributeString(Rs.XmlAttributeNameFirstCapital, role.Name);
								xr.WriteAttributeString(Rs.XmlAttributeDescription, role.Description);
								xr.WriteAttributeString(Rs.XmlAttributeIsSystem, role.IsSystem.ToString());
								// Only the rule for the workflow runtime component is exported; a
								// role without that rule is written with no Rule element.
								var rule = role.RuleSet[WorkflowAccessControlModuleExtensions.WorkflowRuntimeComponentId];
								if (rule != null)
								{
									xr.WriteStartElement(Rs.XmlElementRule);
									xr.WriteAttributeString(Rs.XmlAttributeComponentId, WorkflowAccessControlModuleExtensions.WorkflowRuntimeComponentId.ToString().ToUpper());
									foreach (var action in rule.Actions)
									{
										OnItemExporting(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success) { Definition = definition, CustomMessage = string.Format("Exporting '{0}' action for '{1}' role.", action.QualifiedName, role.Name) });
										xr.WriteStartElement(Rs.XmlElementAction);
										xr.WriteAttributeString(Rs.XmlAttributeNameFirstCapital, action.QualifiedName.Name);
										// The access type is written by its enum name, which the
										// import parses back with Enum.TryParse.
										xr.WriteAttributeString(Rs.XmlAttributeAccessType, rule[action.QualifiedName.Name].ToString());
										xr.WriteEndElement();
										OnItemExported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success) { Definition = definition, CustomMessage = string.Format("Export of '{0}' action for '{1}' role was successfully completed.", action.QualifiedName, role.Name) });
									}
									xr.WriteEndElement();
								}
								xr.WriteEndElement();
								OnItemExported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success) { Definition = definition, CustomMessage = string.Format("Export of '{0}' role was successfully completed.", role.Name) });
							}
							else
							{
								OnItemExported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Warning) { Definition = definition, CustomMessage = string.Format("Export of '{0}' role failed. There is no role with this ID.", roleId) });
							}
						}
					}
					// Closes the root Roles element, which is written even when no role qualifies,
					// so the file always has a root element.
					xr.WriteEndElement();
				}

				stream.Flush();
				stream.Seek(0, SeekOrigin.Begin);
				package.AddFile(Rs.FileNameRolesAndRules, stream);
			}
		}

		/// <summary>
		/// Same event pattern, wrapped around ImportRolesAndRules. Exceptions other than
		/// XmlException, such as a null reference when a required attribute is absent, are reported
		/// as Failure and rethrown.
		/// </summary>
		internal override void Import(DeploymentPackage package, ImportDefinitions definition)
		{
			Guard.ArgumentNotNull("package", package);
			CountProcessedItems = 0;

			try
			{
				OnImportStarted(new DeploymentProcessManagerEventArgs { ItemsProcessedCount = CountProcessedItems, Definition = definition, Status = DeploymentProcessItemStatus.Success });
				ImportRolesAndRules(package, definition);
				OnImportCompleted(new DeploymentProcessManagerEventArgs { ItemsProcessedCount = CountProcessedItems, Definition = definition, Status = DeploymentProcessItemStatus.Success });
			}
			catch (Exception ex)
			{
				OnImportCompleted(new DeploymentProcessManagerEventArgs { ItemsProcessedCount = CountProcessedItems, Definition = definition, Status = DeploymentProcessItemStatus.Failure, Error = ex });
				throw;
			}
		}

		private void ImportRolesAndRules(DeploymentPackage package, ImportDefinitions definition)
		{
			var service = this.Service.Engine.GetService<IAccessControlService>();

			using (MemoryStream memoryStream = new MemoryStream())
			{
				// SelectImportItems fills this buffer with the roles file as stored in the
				// package.
				using (XmlWriter writerItems = XmlWriter.Create(memoryStream))
				{
					SelectImportItems(writerItems, package, definition);
				}

				memoryStream.Flush();
				memoryStream.Seek(0, SeekOrigin.Begin);

				if (memoryStream.Length > 0)
				{
					using (XmlReader reader = memoryStream.CreateSafeXmlReader())
					{
						// An XmlException stops the import of the remaining roles without an error
						// event; roles already committed by AcceptChanges stay changed.
						try
						{
							XDocument roles = XDocument.Load(reader);
							Guid guid = Guid.Empty;
							// The target space comes from the file's WorkflowSpaceId, not from the
							// import definition; an unparseable value skips every role.
							if (Guid.TryParse(roles.Root.Attribute(Rs.XmlAttributeWorkflowSpaceId).Value, out guid))
							{
								using (var rm = service.GetWorkflowRoleManager())
								using (var security = rm.Module.GetResourceSecurity(new ResourceId<Guid>(guid)))
								{
									foreach (var xrole in roles.Root.Elements(Rs.XmlElementRole))
									{
										Guid roleId;
										// Roles whose Id attribute does not parse as a Guid are
										// skipped without any event.
										if (Guid.TryParse(xrole.Attribute("Id").Value, out roleId))
										{
											//Import roles
											var role = rm.Roles[roleId];
											var roleName = xrole.Attribute(Rs.XmlAttributeNameFirstCapital).Value;
											OnItemImporting(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success) { Definition = definition, CustomMessage = string.Format("Importing '{0}' role.", roleName) });

											// A missing role is created with the packaged id, so
											// the same id names it on both systems. An existing
											// non-system role has its name and description
											// overwritten, while a system role keeps its own.
											if (role == null)
											{
												role = rm.Roles.Add(roleId, roleName, xrole.Attribute(Rs.XmlAttributeDescription).Value);
											}
											else if (!role.IsSystem)
											{
												role.Name = roleName;
												role.Description = xrole.Attribute(Rs.XmlAttributeDescription).Value;
											}
											// Commits the role before its rule is edited; rule
											// changes are committed by the second AcceptChanges
											// below.
											rm.AcceptChanges();

											//Import role rules
											var rule = xrole.Element(Rs.XmlElementRule);
											if (rule != null)
											{
												Guid componentId;
												if (Guid.TryParse(rule.Attribute(Rs.XmlAttributeComponentId).Value, out componentId))
												{
													// Access types are set on the role's existing rule
													// for the packaged component; no action is ever
													// added.
													var runtimeComponentRule = role.RuleSet[componentId];
													foreach (var action in rule.Elements(Rs.XmlElementAction))
													{
														var actionName = action.Attribute(Rs.XmlAttributeNameFirstCapital).Value;
														OnItemImporting(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success) { Definition = definition, CustomMessage = string.Format("Importing '{0}' action for '{1}' role.", actionName, roleName) });
														// An action the component does not define is
														// reported as a Warning and skipped; the role itself
														// is still reported as imported.
														if (runtimeComponentRule.Actions.Any(a => a.QualifiedName.Name == actionName))
														{
															AuthorizedActionAccessType actionAccessType;
															// Enum.TryParse matches names case-sensitively, so
															// the names written by the export parse back; a
															// numeric string is also accepted.
															if (Enum.TryParse<AuthorizedActionAccessType>(action.Attribute(Rs.XmlAttributeAccessType).Value, out actionAccessType))
															{
																runtimeComponentRule[actionName] = actionAccessType;
																OnItemImported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success) { Definition = definition, CustomMessage = string.Format("Import of '{0}' action for '{1}' role  was successfully completed.", actionName, roleName) });
															}
															else
															{
																OnItemImported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Warning) { Definition = definition, CustomMessage = string.Format("Import of '{0}' action for '{1}' role failed because '{2}' is not a valid access type.", actionName, roleName, action.Attribute(Rs.XmlAttributeAccessType).Value) });
															}
														}
														else
														{
															OnItemImported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Warning) { Definition = definition, CustomMessage = string.Format("Import of '{0}' action for '{1}' role failed because this action is not defined on '{2}' component", actionName, roleName, rm.Components[componentId].QualifiedName) });
														}
													}
												}
											}
											rm.AcceptChanges();
											OnItemImported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success) { Definition = definition, CustomMessage = string.Format("Import of '{0}' role was successfully completed.", roleName) });
										} //Each with valid Id
									}//Roles element
								}
							}
						}
						catch (XmlException)
						{ } 
					}
				}
			}
		}
		#endregion Internal members
	}
}
