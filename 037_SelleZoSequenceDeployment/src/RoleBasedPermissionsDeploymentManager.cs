/*
 * Moves the role assignments of a workflow's space between systems through a deployment package.
 * Export reads the role assignments on the space of the workflow named by the export definition
 * and writes them as one XML file into the package. Import reads that file back, filtered by
 * SelectImportItems, and rebuilds each entry. It remaps users and groups through the member
 * mappings, then replaces the role bindings on the space named in the file. Export and Import wrap
 * the work in started and completed events, and CreateDeploymentItemsList offers the whole
 * permission set as one selectable object.
 */
namespace SelleZo.Sequence.Deployment
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml;
    using System.Xml.Linq;
    using System.Xml.XPath;
    using Runtime;
    using Security.AccessControl;
    using Obs;
    using Utility;
    using SelleZo.Sequence.Utility;
    using Mappings;
    using Data;
    using System.Linq;

    internal sealed class RoleBasedPermissionsDeploymentManager : DeploymentManager
    {
        public RoleBasedPermissionsDeploymentManager(DeploymentService service)
            : base(service)
        {
        }

        /// <summary>
        /// Copies the packaged permissions file to writer unchanged, or writes nothing. When the
        /// package lacks the file nothing is written, so the caller's stream stays empty and
        /// ImportPermissions skips the import. When the definition carries an ObjectsXml selection,
        /// the file is copied only if that selection yields at least one role-assignments item.
        /// With no selection, an existing file is always copied.
        /// </summary>
        protected override void SelectImportItems(XmlWriter writer, DeploymentPackage package, ImportDefinitions definition)
        {
            Guard.ArgumentNotNull("writer", writer);
            Guard.ArgumentNotNull("package", package);
            Guard.ArgumentNotNull("definition", definition);

            XmlDocument doc = null;

            if (package.FileExists(Rs.FileNameRoleBasedPermissions))
            {
                doc = new XmlDocument();
                using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(package.GetFileStream(Rs.FileNameRoleBasedPermissions)))
                {
                    doc.Load(reader);
                }

                if (!string.IsNullOrEmpty(definition.ObjectsXml) && doc != null)
                {
                    XPathDocument itemsToImportDoc = null;
                    using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(new StringReader(definition.ObjectsXml)))
                    {
                        itemsToImportDoc = new XPathDocument(reader);
                    }
                    // The selection is all-or-nothing: one matching item brings in the whole file,
                    // and zero items bring in nothing.
                    XPathNodeIterator itemsToImport = GetItemsToImport(itemsToImportDoc, Rs.XmlElementRoleAssignments);
                    if (itemsToImport.Count > 0)
                    {
                        doc.WriteTo(writer);
                    }
                }
                else
                {
                    doc.WriteTo(writer);
                }
            }
        }

        /// <summary>
        /// Lists the permissions as one object in one section. Its type, id and name all equal the
        /// role-assignments element name, the same name SelectImportItems passes to
        /// GetItemsToImport.
        /// </summary>
        internal override void CreateDeploymentItemsList(XmlWriter writer, DeploymentPackage package, ImportType importType)
        {
            writer.WriteStartElement(Rs.XmlElementSection);
            writer.WriteAttributeString(Rs.XmlAttributeName, Rs.XmlElementRoleAssignments);

            writer.WriteStartElement(Rs.XmlElementObject);
            writer.WriteAttributeString(Rs.XmlAttributeType, Rs.XmlElementRoleAssignments);
            writer.WriteAttributeString(Rs.XmlAttributeId, Rs.XmlElementRoleAssignments);
            writer.WriteAttributeString(Rs.XmlAttributeName, Rs.XmlElementRoleAssignments);
            // Priority and the remove flag are fixed constants, not derived from the package
            // contents.
            writer.WriteAttributeString(Rs.XmlAttributePriority, "100");
            writer.WriteAttributeString(Rs.XmlAttributeRemove, bool.FalseString);
            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        /// <summary>
        /// Resets CountProcessedItems, raises ExportStarted, writes the permissions file, then
        /// raises ExportCompleted with Success. On any exception inside the try, ExportCompleted is
        /// raised with Failure and the exception, then the exception is rethrown to the caller.
        /// </summary>
        internal override void Export(DeploymentPackage package, ExportDefinitions definition)
        {
            Guard.ArgumentNotNull("package", package);

            CountProcessedItems = 0;

            try
            {
                DeploymentProcessManagerEventArgs eventArgs =
                    new DeploymentProcessManagerEventArgs()
                    {
                        ItemsProcessedCount = CountProcessedItems,
                        Definition = definition,
                        Status = DeploymentProcessItemStatus.Success
                    };
                OnExportStarted(eventArgs);

                ExportPermissions(package, definition);

                // A fresh event args object is built so the completed event carries the count as
                // it stands after ExportPermissions.
                eventArgs =
                    new DeploymentProcessManagerEventArgs()
                    {
                        ItemsProcessedCount = CountProcessedItems,
                        Definition = definition,
                        Status = DeploymentProcessItemStatus.Success
                    };
                OnExportCompleted(eventArgs);
            }
            catch (Exception ex)
            {
                DeploymentProcessManagerEventArgs eventArgsError =
                    new DeploymentProcessManagerEventArgs()
                    {
                        ItemsProcessedCount = CountProcessedItems,
                        Definition = definition,
                        Status = DeploymentProcessItemStatus.Failure,
                        Error = ex
                    };

                OnExportCompleted(eventArgsError);
                throw;
            }
        }

        /// <summary>
        /// Follows the same event pattern as Export. Once the argument check has passed, a
        /// completed event is raised whether the import succeeds or throws, and a failure is
        /// rethrown after being reported.
        /// </summary>
        internal override void Import(DeploymentPackage package, ImportDefinitions definition)
        {
            Guard.ArgumentNotNull("package", package);

            CountProcessedItems = 0;

            try
            {
                DeploymentProcessManagerEventArgs eventArgs =
                    new DeploymentProcessManagerEventArgs()
                    {
                        ItemsProcessedCount = CountProcessedItems,
                        Definition = definition,
                        Status = DeploymentProcessItemStatus.Success
                    };
                OnImportStarted(eventArgs);

                ImportPermissions(package, definition);

                eventArgs =
                    new DeploymentProcessManagerEventArgs()
                    {
                        ItemsProcessedCount = CountProcessedItems,
                        Definition = definition,
                        Status = DeploymentProcessItemStatus.Success
                    };
                OnImportCompleted(eventArgs);
            }
            catch (Exception ex)
            {
                DeploymentProcessManagerEventArgs eventArgsError =
                    new DeploymentProcessManagerEventArgs()
                    {
                        ItemsProcessedCount = CountProcessedItems,
                        Definition = definition,
                        Status = DeploymentProcessItemStatus.Failure,
                        Error = ex
                    };

                OnImportCompleted(eventArgsError);
                throw;
            }
        }

        /// <summary>
        /// Builds the permissions file in memory and adds it to the package. The workflow is looked
        /// up by definition.WorkflowId, but only its space id is used: the resource security read
        /// is that of the space.
        /// </summary>
        private void ExportPermissions(DeploymentPackage package, ExportDefinitions definition)
        {
            IAccessControlService accessControlService = Service.Engine.GetService<IAccessControlService>();
            IObsService obsService = Service.Engine.GetService<IObsService>();
            Workflow workflow = Service.Engine.GetServiceWithCheck<IWorkflowDefinitionService>().GetWorkflow(definition.WorkflowId);
            Guid workflowSpaceId = workflow.Space.Id;

            using (MemoryStream ms = new MemoryStream())
            {
                XmlWriterSettings writerSettings = new XmlWriterSettings();
                writerSettings.OmitXmlDeclaration = true;

                using (XmlWriter writer = XmlWriter.Create(ms, writerSettings))
                {
                    writer.WriteStartElement(Rs.XmlElementRoleAssignments);
                    // The space id is written in upper case; ImportPermissions reads it back with
                    // Guid.TryParse, which accepts either case.
                    writer.WriteAttributeString(Rs.XmlAttributeWorkflowSpaceId, workflowSpaceId.ToString().ToUpper());

                    using (var roleManager = accessControlService.GetWorkflowRoleManager())
                    using (var resourceSecurity = roleManager.Module.GetResourceSecurity(new ResourceId<Guid>(workflowSpaceId)))
                    {
                        foreach (var roleAssignment in resourceSecurity.RoleAssignments)
                        {
                            Guid roleId = roleAssignment.Role.Id;
                            // The organization role is exported by name, not id, and import
                            // resolves it on the target with GetOrganizationRoleByName. The name
                            // is null when the entry has no RoleInGroupId or when the lookup
                            // yields no role, through the null-conditional.
                            string roleInGroupName = roleAssignment.Entry.RoleInGroupId == null ? null : obsService.GetOrganizationRoleById(roleAssignment.Entry.RoleInGroupId.Value)?.RoleName;

                            OnItemExporting(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success)
                            {
                                Definition = definition,
                                CustomMessage = 
                                    String.Format("Exporting the role based permission. Workflow Space [{0}], Role [{1}], Type [{2}], Group [{3}], Role In Group [{4}], User [{5}]",
                                        workflow.Space.Id, roleId, roleAssignment.Entry.Type, roleAssignment.Entry.GroupId, roleInGroupName, roleAssignment.Entry.UserId)
                            });

                            writer.WriteStartElement(Rs.XmlElementRoleAssignment);
                            writer.WriteAttributeString(Rs.XmlAttributeRoleId, roleId.ToString().ToUpper());
                            // The enum is written by its name, e.g. Group or GroupWithChildren,
                            // and parsed back by name with Enum.TryParse.
                            writer.WriteAttributeString(Rs.XmlAttributeTypeFirstCapital, roleAssignment.Entry.Type.ToString());
                            // A null value passed to WriteAttributeString writes the attribute
                            // with an empty value. GroupId, RoleInGroupName and UserId are
                            // therefore always present, and NullableInt.TryParse turns the empty
                            // string back into null on import.
                            writer.WriteAttributeString(Rs.XmlAttributeGroupId, roleAssignment.Entry.GroupId == null ? null : roleAssignment.Entry.GroupId.ToString());
                            writer.WriteAttributeString(Rs.XmlAttributeRoleInGroupName, roleInGroupName);
                            writer.WriteAttributeString(Rs.XmlAttributeUserId, roleAssignment.Entry.UserId == null ? null : roleAssignment.Entry.UserId.ToString());
                            writer.WriteEndElement();

                            OnItemExported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success)
                            {
                                Definition = definition,
                                CustomMessage =
                                    String.Format("Export of the role based permission was successfully completed. Workflow Space [{0}], Role [{1}], Type [{2}], Group [{3}], Role In Group [{4}], User [{5}]",
                                        workflow.Space.Id, roleId, roleAssignment.Entry.Type, roleAssignment.Entry.GroupId, roleInGroupName, roleAssignment.Entry.UserId)
                            });
                        }
                    }

                    writer.WriteEndElement();
                }

                // The writer has been disposed by this point, so all output is in ms. Rewinding to
                // 0 lets AddFile read the file from its start.
                ms.Flush();
                ms.Seek(0, System.IO.SeekOrigin.Begin);
                package.AddFile(Rs.FileNameRoleBasedPermissions, ms);
            }
        }

        /// <summary>
        /// Reads the filtered permissions back, rebuilds the entries and replaces the space's role
        /// bindings with them. Malformed XML ends the import quietly through the XmlException
        /// catch; other exceptions propagate to Import.
        /// </summary>
        private void ImportPermissions(DeploymentPackage package, ImportDefinitions definition)
        {
            var accessControlService = Service.Engine.GetService<IAccessControlService>();
            var obsService = Service.Engine.GetService<IObsService3>();

            using (MemoryStream ms = new MemoryStream())
            {
                using (XmlWriter writer = XmlWriter.Create(ms))
                {
                    SelectImportItems(writer, package, definition);
                }

                ms.Flush();
                ms.Seek(0, System.IO.SeekOrigin.Begin);
                // An empty stream means SelectImportItems wrote nothing, either because the file
                // is missing or nothing was selected, so the space's bindings are left untouched.
                if (ms.Length > 0)
                {
                    var roleAssignmentEntries = new List<RoleAssignmentEntry>();
                    using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(ms))
                    {
                        try
                        {
                            XDocument roleAssignementsXDoc = XDocument.Load(reader);
                            Guid workflowSpaceId = Guid.Empty;
                            // The target space comes from the file, not from the import
                            // definition. If the attribute does not parse as a Guid, the whole
                            // import is skipped without error.
                            if (Guid.TryParse(roleAssignementsXDoc.Root.Attribute("WorkflowSpaceId").Value, out workflowSpaceId))
                            {
                                using (var roleManager = accessControlService.GetWorkflowRoleManager())
                                using (var resourceSecurity = roleManager.Module.GetResourceSecurity(new ResourceId<Guid>(workflowSpaceId)))
                                {
                                    foreach (XElement roleAssignementXElement in roleAssignementsXDoc.Root.Elements(Rs.XmlElementRoleAssignment))
                                    {
                                        Guid roleId;
                                        RoleAssignmentEntryType roleType;
                                        int? groupId, userId;
                                        // Each RoleAssignment element is expected to carry all
                                        // five attributes, because .Value is read directly. Export
                                        // always writes them, with empty values where the source
                                        // was null.
                                        string roleInGroupName = roleAssignementXElement.Attribute(Rs.XmlAttributeRoleInGroupName).Value;
                                        // All four parses must succeed, or the element is skipped
                                        // silently. Example: GroupId="" parses to null and passes,
                                        // while GroupId="abc" fails and drops the element.
                                        if (Guid.TryParse(roleAssignementXElement.Attribute(Rs.XmlAttributeRoleId).Value, out roleId)
                                            && Enum.TryParse(roleAssignementXElement.Attribute(Rs.XmlAttributeTypeFirstCapital).Value, out roleType)
                                            && NullableInt.TryParse(roleAssignementXElement.Attribute(Rs.XmlAttributeGroupId).Value, out groupId)
                                            && NullableInt.TryParse(roleAssignementXElement.Attribute(Rs.XmlAttributeUserId).Value, out userId))
                                        {
                                            // The role is found by its exported Guid, but the
                                            // entry and later the binding are keyed by the role's
                                            // InternalId.
                                            Role role = roleManager.Roles[roleId];
                                            OrganizationRole roleInGroup = null;
                                            // An empty name means no role in group. If the lookup
                                            // yields null, RoleInGroupId stays null through the ?.
                                            // below.
                                            if (!String.IsNullOrEmpty(roleInGroupName))
                                            {
                                                roleInGroup = obsService.GetOrganizationRoleByName(roleInGroupName);
                                            }

                                            var roleAssignmentEntry = new RoleAssignmentEntry
                                            {
                                                RoleInternalId = role.InternalId,
                                                Type = roleType,
                                                GroupId = groupId,
                                                RoleInGroupId = roleInGroup?.RoleId,
                                                UserId = userId
                                            };

                                            // Mapping runs before the filter below, so a user or
                                            // group with no mapping gets id 0 and is then dropped.
                                            ApplyPermissionMappings(roleAssignmentEntry, definition.MemberMappings);

                                            // Keeps only entries that still name a principal: User
                                            // needs UserId > 0, the four group types need GroupId
                                            // > 0, Anonymous needs nothing, and any other type is
                                            // dropped. A lifted comparison makes null > 0 false,
                                            // so a null id also drops the entry. Example: Type
                                            // Group with GroupId 7 mapped to 0 is skipped.
                                            if ((roleAssignmentEntry.Type == RoleAssignmentEntryType.User && roleAssignmentEntry.UserId > 0)
                                                || ((roleAssignmentEntry.Type == RoleAssignmentEntryType.Group || roleAssignmentEntry.Type == RoleAssignmentEntryType.GroupWithChildren || roleAssignmentEntry.Type == RoleAssignmentEntryType.GroupCompositeRole || roleAssignmentEntry.Type == RoleAssignmentEntryType.GroupWithChildrenCompositeRole) && roleAssignmentEntry.GroupId > 0)
                                                || roleAssignmentEntry.Type == RoleAssignmentEntryType.Anonymous)
                                            {
                                                roleAssignmentEntries.Add(roleAssignmentEntry);
                                            }
                                        }
                                    }

                                    // Existing bindings are deleted only after every element has
                                    // been parsed, and the collected list is then added in their
                                    // place. DeleteAll runs even when that list is empty.
                                    resourceSecurity.RoleBindings.DeleteAll();
                                    foreach (RoleAssignmentEntry roleAssignmentEntry in roleAssignmentEntries)
                                    {
                                        OnItemImporting(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success)
                                        {
                                            Definition = definition,
                                            CustomMessage = 
                                                String.Format("Importing the role based permission. Workflow Space [{0}], Role [{1}], Type [{2}], Group [{3}], Role In Group [{4}], User [{5}]",
                                                    workflowSpaceId, roleAssignmentEntry.RoleInternalId, roleAssignmentEntry.Type, roleAssignmentEntry.GroupId, roleAssignmentEntry.RoleInGroupId, roleAssignmentEntry.UserId)
                                        });

                                        resourceSecurity.RoleBindings[roleAssignmentEntry.RoleInternalId].Add(PrincipalReference.FromEntry(roleAssignmentEntry));

                                        OnItemImported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success)
                                        {
                                            Definition = definition,
                                            CustomMessage =
                                                String.Format("Import of the role based permission was successfully completed. Workflow Space [{0}], Role [{1}], Type [{2}], Group [{3}], Role In Group [{4}], User [{5}]",
                                                    workflowSpaceId, roleAssignmentEntry.RoleInternalId, roleAssignmentEntry.Type, roleAssignmentEntry.GroupId, roleAssignmentEntry.RoleInGroupId, roleAssignmentEntry.UserId)
                                        });
                                    }

                                    // AcceptChanges is called once, after the delete and all the
                                    // adds.
                                    resourceSecurity.AcceptChanges();
                                }
                            }
                        }
                        catch (XmlException)
                        {
                            // An XmlException, such as one from loading the stream, ends the
                            // import without an error, so Import still reports Success.
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rewrites the entry's user or group id from the source system to the target. Only one is
        /// mapped: a non-zero UserId is handled and GroupId is then not looked at. The first
        /// mapping whose source is a UserInfo, or a GroupInfo, with the same id and a non-null
        /// target wins; with none, the id becomes 0. Example: UserId 12 with a mapping 12 to 40
        /// gives 40, and with no mapping for 12 it gives 0. Null or empty mappings leave ids
        /// unchanged.
        /// </summary>
        private void ApplyPermissionMappings(RoleAssignmentEntry roleAssignmentEntry, MemberMappingCollection memberMappings)
        {
            if (memberMappings != null && memberMappings.Count > 0)
            {
                if (roleAssignmentEntry.UserId != null && roleAssignmentEntry.UserId != 0)
                {
                    MemberMapping memberMapping =
                        memberMappings.FirstOrDefault(m => m.SourceMemberInfo is UserInfo
                            && roleAssignmentEntry.UserId == m.SourceMemberInfo.Id
                            && m.TargetMemberInfo != null);

                    if (memberMapping != null)
                    {
                        roleAssignmentEntry.UserId = memberMapping.TargetMemberInfo.Id;
                    }
                    else
                    {
                        roleAssignmentEntry.UserId = 0;
                    }
                }
                else if (roleAssignmentEntry.GroupId != null && roleAssignmentEntry.GroupId != 0)
                {
                    MemberMapping memberMapping =
                        memberMappings.FirstOrDefault(m => m.SourceMemberInfo is GroupInfo
                            && roleAssignmentEntry.GroupId == m.SourceMemberInfo.Id
                            && m.TargetMemberInfo != null);

                    if (memberMapping != null)
                    {
                        roleAssignmentEntry.GroupId = memberMapping.TargetMemberInfo.Id;
                    }
                    else
                    {
                        roleAssignmentEntry.GroupId = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Parses an optional int, where null or empty means no value. Example: "" gives null and
        /// true, "42" gives 42 and true, and "abc" gives null and false, which makes
        /// ImportPermissions skip the element.
        /// </summary>
        private static class NullableInt
        {
            public static bool TryParse(string s, out int? result)
            {
                if (String.IsNullOrEmpty(s))
                {
                    result = null;
                    return true;
                }
                else
                {
                    int resultValue = 0;
                    if (int.TryParse(s, out resultValue))
                    {
                        result = resultValue;
                        return true;
                    }
                    else
                    {
                        result = null;
                        return false;
                    }
                }
            }
        }
    }
}
