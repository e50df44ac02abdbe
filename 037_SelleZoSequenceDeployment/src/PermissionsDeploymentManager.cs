/*
 * Moves a workflow's permissions into and out of a deployment package as one XML file named by
 * Rs.FileNamePermissions. Export reads the workflow-level and per-activity permissions from the
 * authorization service, serializes them under one root element and adds the file to the package;
 * CreateDeploymentItemsList later offers that file as a single selectable object when it holds any
 * permission entries. Import filters the file through SelectImportItems into a memory stream, then
 * deserializes each entry, remaps its member and element ids, and adds it through the
 * authorization service. Both Export and Import are framed by Started and Completed events, with
 * per-item events around each permission.
 */
using System;
using System.Linq;
using SelleZo.Sequence.Security;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Linq;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Deployment.Mappings;
using SelleZo.Sequence.Security.Serialization;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Deployment
{
    sealed class PermissionsDeploymentManager : DeploymentManager
    {
        #region Constructors

        internal PermissionsDeploymentManager(DeploymentService service)
            : base(service)
        {
        }

        #endregion

        #region Main Methods

        /// <summary>
        /// Raises ExportStarted, writes the permissions file, then raises ExportCompleted with
        /// Success. An exception from any of these steps is reported through ExportCompleted with
        /// Failure and the exception, then rethrown with its stack intact, so subscribers get a
        /// Completed event whichever way the call ends.
        /// </summary>
        internal override void Export(DeploymentPackage package, ExportDefinitions definition)
        {
            Guard.ArgumentNotNull("package", package);

            // Reset on every run; the Started and Completed event args report this value.
            CountProcessedItems = 0;

            try
            {

                OnExportStarted(new DeploymentProcessManagerEventArgs()
                {
                    ItemsProcessedCount = CountProcessedItems,
                    Definition = definition,
                    Status = DeploymentProcessItemStatus.Success
                });

                ExportPermissions(package, definition);

                OnExportCompleted(new DeploymentProcessManagerEventArgs()
                {
                    ItemsProcessedCount = CountProcessedItems,
                    Definition = definition,
                    Status = DeploymentProcessItemStatus.Success
                });
            }
            catch (Exception ex)
            {
                OnExportCompleted(new DeploymentProcessManagerEventArgs()
                {
                    ItemsProcessedCount = CountProcessedItems,
                    Definition = definition,
                    Status = DeploymentProcessItemStatus.Failure,
                    Error = ex
                });
                throw;
            }
        }

        /// <summary>
        /// Mirrors Export: ImportStarted, then the permission import, then ImportCompleted with
        /// Success, or ImportCompleted with Failure and the error before the exception is rethrown.
        /// </summary>
        internal override void Import(DeploymentPackage package, ImportDefinitions definition)
        {
            Guard.ArgumentNotNull("package", package);

            CountProcessedItems = 0;

            try
            {

                OnImportStarted(new DeploymentProcessManagerEventArgs()
                {
                    ItemsProcessedCount = CountProcessedItems,
                    Definition = definition,
                    Status = DeploymentProcessItemStatus.Success
                });

                ImportPermissions(package, definition);

                OnImportCompleted(new DeploymentProcessManagerEventArgs()
                {
                    ItemsProcessedCount = CountProcessedItems,
                    Definition = definition,
                    Status = DeploymentProcessItemStatus.Success
                });
            }
            catch (Exception ex)
            {
                OnImportCompleted(new DeploymentProcessManagerEventArgs()
                {
                    ItemsProcessedCount = CountProcessedItems,
                    Definition = definition,
                    Status = DeploymentProcessItemStatus.Failure,
                    Error = ex
                });
                throw;
            }

        }

        /// <summary>
        /// Adds a section to the items list only when the package's permissions file has at least
        /// one child entry; a missing file, a document without a root, or containers with no
        /// children add nothing.
        /// </summary>
        internal override void CreateDeploymentItemsList(XmlWriter writer, DeploymentPackage package, ImportType importType)
        {
            bool hasPermissionsElements = false;
            if (package.FileExists(Rs.FileNamePermissions))
            {
                XDocument permissionsDocument = null;

                using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(package.GetFileStream(Rs.FileNamePermissions)))
                {
                    permissionsDocument = XDocument.Load(reader);
                }

                if (permissionsDocument != null && permissionsDocument.Root != null)
                {
                    // Only the first WorkflowPermissions element is checked, but every
                    // ActivityPermissions element is: a file whose workflow list is empty and
                    // whose second activity list holds one entry still counts as having
                    // permissions.
                    if ((permissionsDocument.Root.Element("WorkflowPermissions") != null && permissionsDocument.Root.Element("WorkflowPermissions").HasElements)
                         ||
                         permissionsDocument.Root.Elements("ActivityPermissions").Any(element => element.HasElements))
                    {
                        hasPermissionsElements = true;
                    }
                }
            }

            if (hasPermissionsElements)
            {
                // The section name and the object type are both XmlElementWorkflowPermissions, and
                // remove is written as bool.FalseString ("False"). SelectImportItems later calls
                // GetItemsToImport with this section name and removed false, which formats the
                // same "False" through bool.ToString, so an items list that keeps this object
                // selects the permissions for import.
                writer.WriteStartElement(Rs.XmlElementSection);
                writer.WriteAttributeString(Rs.XmlAttributeName, Rs.XmlElementWorkflowPermissions);

                writer.WriteStartElement(Rs.XmlElementObject);
                writer.WriteAttributeString(Rs.XmlAttributeType, Rs.XmlElementWorkflowPermissions);
                writer.WriteAttributeString(Rs.XmlAttributeId, Rs.XmlElementPermissions);
                writer.WriteAttributeString(Rs.XmlAttributeName, Rs.XmlElementPermissions);
                writer.WriteAttributeString(Rs.XmlAttributePriority, "100");
                writer.WriteAttributeString(Rs.XmlAttributeRemove, bool.FalseString);
                writer.WriteEndElement();

                writer.WriteEndElement();
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Writes the selected permissions XML into a memory stream, then walks it element by
        /// element, handing each WorkflowPermissions and ActivityPermissions container to the
        /// serializer. Each deserialized permission first has its user or organization mapped, then
        /// its element ids remapped, and only then is it added through the authorization service.
        /// </summary>
        private void ImportPermissions(DeploymentPackage package, ImportDefinitions definition)
        {
            var authorizationService = Service.Engine.GetService<IAuthorizationService>();

            var permissionSerializer = new XmlPermissionSerializer();
            permissionSerializer.PermissionDeserialized += new EventHandler<XmlPermissionSerializationEventArgs>(PermissionDeserialized);

            using (MemoryStream importStream = new MemoryStream())
            {
                // The writer must be disposed before the seek below so that all of its buffered
                // output has reached the stream; reading earlier could see a truncated document.
                using (XmlWriter writer = XmlWriter.Create(importStream))
                {
                    SelectImportItems(writer, package, definition);
                }

                importStream.Flush();
                importStream.Seek(0, SeekOrigin.Begin);

                // Reading is skipped only when nothing at all reached the stream.
                if (importStream.Length > 0)
                {
                    using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(importStream))
                    {
                        try
                        {
                            // MoveToContent lands on the root element; its name is kept so the
                            // loop stops when the reader reaches that element's end tag, which
                            // carries the same name, or the end of the input.
                            reader.MoveToContent();

                            string name = reader.Name;
                            do
                            {
                                reader.Read();
                                if (reader.Name == Rs.XmlElementWorkflowPermissions)
                                {
                                    // A non-empty container is stepped into so the serializer
                                    // starts on its first child; an empty one is passed on still
                                    // positioned on its self-closing tag.
                                    if (!reader.IsEmptyElement)
                                    {
                                        reader.Read();

                                    }

                                    // Each permission raises ItemImporting before the add and
                                    // ItemImported after it; if the add throws, no ItemImported is
                                    // raised for that permission.
                                    foreach (var permission in permissionSerializer.Deserialize(reader, Rs.XmlElementWorkflowPermissions))
                                    {
                                        // Captured before remapping so the event messages can show
                                        // both the packaged WorkflowElementId and the new one.
                                        var originalWorkflowElementId = permission.WorkflowElementId;
                                        ApplyPermissionMappings(permission, definition.MemberMappings);
                                        FixWorkflowElementId(definition, permission);

                                        OnItemImporting(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success)
                                            {
                                                Definition = definition,
                                                CustomMessage = string.Format("Importing workflow permission. Original WorkflowElementId: {0}, new WorkflowElementId: {1}, UserId: {2}, OrgId: {3}, ProcessRole: {4}, PublicMode: {5}, RoleActivityId: {6}, PermissionAccess: {7}, IsEntireOrganization: {8}",
                                                    originalWorkflowElementId, permission.WorkflowElementId, permission.UserId, permission.OrgId, permission.ProcessRole, permission.PublicMode, permission.RoleActivityId, permission.PermissionAccess, permission.IsEntireOrganization)
                                            });

                                        authorizationService.AddWorkflowPermission(permission);

                                        OnItemImported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success)
                                            {
                                                Definition = definition,
                                                CustomMessage = string.Format("Import of workflow permission was successfully completed. Original WorkflowElementId: {0}, new WorkflowElementId: {1}, UserId: {2}, OrgId: {3}, ProcessRole: {4}, PublicMode: {5}, RoleActivityId: {6}, PermissionAccess: {7}, IsEntireOrganization: {8}",
                                                    originalWorkflowElementId, permission.WorkflowElementId, permission.UserId, permission.OrgId, permission.ProcessRole, permission.PublicMode, permission.RoleActivityId, permission.PermissionAccess, permission.IsEntireOrganization)
                                            });
                                    }
                                }
                                else if (reader.Name == Rs.XmlElementActivityPermissions)
                                {
                                    if (!reader.IsEmptyElement)
                                    {
                                        reader.Read();

                                    }

                                    // Same steps as the workflow branch, except that permissions
                                    // are added through AddActivityPermission.
                                    foreach (var permission in permissionSerializer.Deserialize(reader, Rs.XmlElementActivityPermissions))
                                    {
                                        var originalWorkflowElementId = permission.WorkflowElementId;
                                        ApplyPermissionMappings(permission, definition.MemberMappings);
                                        FixWorkflowElementId(definition, permission);

                                        OnItemImporting(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success)
                                            {
                                                Definition = definition,
                                                CustomMessage = string.Format("Importing activity permission. Original WorkflowElementId: {0}, new WorkflowElementId: {1}, UserId: {2}, OrgId: {3}, ProcessRole: {4}, PublicMode: {5}, RoleActivityId: {6}, PermissionAccess: {7}, IsEntireOrganization: {8}",
                                                    originalWorkflowElementId, permission.WorkflowElementId, permission.UserId, permission.OrgId, permission.ProcessRole, permission.PublicMode, permission.RoleActivityId, permission.PermissionAccess, permission.IsEntireOrganization)
                                            });

                                        authorizationService.AddActivityPermission(permission);
                                        OnItemImported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success)
                                            {
                                                Definition = definition,
                                                CustomMessage = string.Format("Import of activity permission was successfully completed. Original WorkflowElementId: {0}, new WorkflowElementId: {1}, UserId: {2}, OrgId: {3}, ProcessRole: {4}, PublicMode: {5}, RoleActivityId: {6}, PermissionAccess: {7}, IsEntireOrganization: {8}",
                                                    originalWorkflowElementId, permission.WorkflowElementId, permission.UserId, permission.OrgId, permission.ProcessRole, permission.PublicMode, permission.RoleActivityId, permission.PermissionAccess, permission.IsEntireOrganization)
                                            });
                                    }

                                }
                            } while (reader.Name != name && !reader.EOF);
                        }
                        catch (XmlException)
                        {

                        }
                    }
                }
            }

            // Removing a newly created delegate works because delegates compare equal by target
            // and method; this line is not reached when an exception leaves the method earlier.
            permissionSerializer.PermissionDeserialized -= new EventHandler<XmlPermissionSerializationEventArgs>(PermissionDeserialized);
        }

        /// <summary>
        /// Only for ImportAsDuplicatedWorkflow with a mapping present: the permission's
        /// WorkflowElementId, and its RoleActivityId when set and not Guid.Empty, are replaced by
        /// their mapped ids, so a packaged element id A that maps to B becomes B. For any other
        /// import type the ids stay as packaged.
        /// </summary>
        private void FixWorkflowElementId(ImportDefinitions definition, Permission permission)
        {
            if (definition.ImportType == ImportType.ImportAsDuplicatedWorkflow
                &&
                definition.WorkflowElementIdsMapping != null)
            {
                permission.WorkflowElementId = definition.WorkflowElementIdsMapping[permission.WorkflowElementId];

                if (permission.RoleActivityId != null
                    &&
                    permission.RoleActivityId != Guid.Empty)
                {
                    permission.RoleActivityId = definition.WorkflowElementIdsMapping[permission.RoleActivityId];
                }
            }
        }

        /// <summary>
        /// Retargets a permission's user or, when no user is set, its organization through the
        /// member mappings. The first mapping whose source is a UserInfo (or GroupInfo) with the
        /// same id and which has a target wins: UserId 5 with a mapping from 5 to 12 becomes 12 and
        /// takes the target's display name. With no usable mapping the access is set to None, yet
        /// the permission is still imported. A null or empty collection, or a permission with both
        /// ids 0, leaves it unchanged.
        /// </summary>
        private void ApplyPermissionMappings(Permission permission, MemberMappingCollection permissionMappings)
        {
            if (permissionMappings != null
                &&
                permissionMappings.Count > 0)
            {
                // UserId takes precedence: when it is non-zero, OrgId is not looked at even if it
                // is also set.
                if (permission.UserId != 0)
                {
                    MemberMapping member = permissionMappings.FirstOrDefault(memberItem => memberItem.SourceMemberInfo is UserInfo
                                                                           && permission.UserId == memberItem.SourceMemberInfo.Id
                                                                           && memberItem.TargetMemberInfo != null);
                    if (member != null)
                    {
                        permission.UserId = member.TargetMemberInfo.Id;
                        permission.UserDisplayName = member.TargetMemberInfo.DisplayName;
                    }
                    else
                    {
                        permission.PermissionAccess = ActivityPermissionAccess.None;
                    }
                }
                else if (permission.OrgId != 0)
                {
                    MemberMapping member = permissionMappings.FirstOrDefault(memberItem => memberItem.SourceMemberInfo is GroupInfo
                                                                           && permission.OrgId == memberItem.SourceMemberInfo.Id
                                                                           && memberItem.TargetMemberInfo != null);
                    if (member != null)
                    {
                        permission.OrgId = member.TargetMemberInfo.Id;
                        permission.OrgName = member.TargetMemberInfo.DisplayName;
                    }
                    else
                    {
                        permission.PermissionAccess = ActivityPermissionAccess.None;
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing unless the workflow's space uses OrganizationBased authorization, in which
        /// case no permissions file is added and CreateDeploymentItemsList later writes no section.
        /// Otherwise it writes one root element holding a WorkflowPermissions element for the
        /// workflow's own permissions, then one ActivityPermissions element per activity, each
        /// written even when it has no entries, and adds the result to the package.
        /// </summary>
        private void ExportPermissions(DeploymentPackage package, ExportDefinitions definition)
        {
            var authorizationService = Service.Engine.GetService<IAuthorizationService>();

            var workflow = Service.Engine.GetServiceWithCheck<IWorkflowDefinitionService>().GetWorkflow(definition.WorkflowId);

            if (workflow.Space.Authorization.AuthorizationMode == WorkflowSpaceAuthorizationMode.OrganizationBased)
            {
                var permissionSerializer = new XmlPermissionSerializer();
                permissionSerializer.PermissionSerialized += new EventHandler<XmlPermissionSerializationEventArgs>(PermissionSerialized);

                using (MemoryStream exportStream = new MemoryStream())
                {
                    XmlWriterSettings settings = new XmlWriterSettings();
                    // Without a declaration the stored file begins directly with the root element.
                    settings.OmitXmlDeclaration = true;

                    using (XmlWriter writer = XmlWriter.Create(exportStream, settings))
                    {
                        var workflowPermissions = authorizationService.GetWorkflowPermissions(definition.WorkflowId);

                        // The root stays open until the final WriteEndElement, while
                        // WorkflowPermissions closes before the activity elements start, so all
                        // containers are siblings under the root; this is the layout
                        // ImportPermissions walks.
                        writer.WriteStartElement(Rs.XmlElementPermissions);
                        writer.WriteStartElement(Rs.XmlElementWorkflowPermissions);
                        writer.WriteAttributeString("workflowId", definition.WorkflowId.ToString().ToLower());
                    
                        foreach (var permission in workflowPermissions)
                        {
                            // Every exported permission is bracketed by ItemExporting and
                            // ItemExported, both with Success status and a message listing its ids
                            // and access.
                            OnItemExporting(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success)
                                {
                                    Definition = definition,
                                    CustomMessage = string.Format("Exporting workflow permission. Id: {0}, WorkflowElementId: {1}, UserId: {2}, OrgId: {3}, ProcessRole: {4}, PublicMode: {5}, RoleActivityId: {6}, PermissionAccess: {7}, IsEntireOrganization: {8}",
                                        permission.Id, permission.WorkflowElementId, permission.UserId, permission.OrgId, permission.ProcessRole, permission.PublicMode, permission.RoleActivityId, permission.PermissionAccess, permission.IsEntireOrganization)
                                });

                            permissionSerializer.Serialize(writer, permission);

                            OnItemExported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success)
                                {
                                    Definition = definition,
                                    CustomMessage = string.Format("Export of workflow permission was successfully completed. Id: {0}, WorkflowElementId: {1}, UserId: {2}, OrgId: {3}, ProcessRole: {4}, PublicMode: {5}, RoleActivityId: {6}, PermissionAccess: {7}, IsEntireOrganization: {8}",
                                        permission.Id, permission.WorkflowElementId, permission.UserId, permission.OrgId, permission.ProcessRole, permission.PublicMode, permission.RoleActivityId, permission.PermissionAccess, permission.IsEntireOrganization)
                                });
                        }


                        writer.WriteEndElement();

                        var activities = workflow.Activities;
                        if (activities.Count > 0)
                        {
                            foreach (var activity in activities)
                            {
                                // Activity permissions are fetched per activity id, whereas the
                                // workflow-level list above is fetched by the workflow id.
                                var activityPermissions = authorizationService.GetActivityPermissions(activity.Id);
                                
                                writer.WriteStartElement(Rs.XmlElementActivityPermissions);
                                writer.WriteAttributeString("attributeId", activity.Id.ToString().ToLower());

                                foreach (var permission in activityPermissions)
                                {
                                    OnItemExporting(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success)
                                        {
                                            Definition = definition,
                                            CustomMessage = string.Format("Exporting activity permission. Id: {0}, WorkflowElementId: {1}, UserId: {2}, OrgId: {3}, ProcessRole: {4}, PublicMode: {5}, RoleActivityId: {6}, PermissionAccess: {7}, IsEntireOrganization: {8}",
                                                permission.Id, permission.WorkflowElementId, permission.UserId, permission.OrgId, permission.ProcessRole, permission.PublicMode, permission.RoleActivityId, permission.PermissionAccess, permission.IsEntireOrganization)
                                        });

                                    permissionSerializer.Serialize(writer, permission);
                                    
                                    OnItemExported(new DeploymentProcessItemEventArgs(DeploymentProcessItemStatus.Success)
                                        {
                                            Definition = definition,
                                            CustomMessage = string.Format("Export of activity permission was successfully completed. Id: {0}, WorkflowElementId: {1}, UserId: {2}, OrgId: {3}, ProcessRole: {4}, PublicMode: {5}, RoleActivityId: {6}, PermissionAccess: {7}, IsEntireOrganization: {8}",
                                                permission.Id, permission.WorkflowElementId, permission.UserId, permission.OrgId, permission.ProcessRole, permission.PublicMode, permission.RoleActivityId, permission.PermissionAccess, permission.IsEntireOrganization)
                                        });

                                }
                                writer.WriteEndElement();
                            }
                        }

                        writer.WriteEndElement();

                    }
                    // The writer was disposed at the end of its using block, so the stream is
                    // complete; rewinding lets AddFile read it from the start.
                    exportStream.Flush();
                    exportStream.Seek(0, SeekOrigin.Begin);
                    package.AddFile(Rs.FileNamePermissions, exportStream);
                }

                permissionSerializer.PermissionSerialized -= new EventHandler<XmlPermissionSerializationEventArgs>(PermissionSerialized);
            }
        }

        private void PermissionSerialized(object sender, XmlPermissionSerializationEventArgs e)
        {
        }

        private void PermissionDeserialized(object sender, XmlPermissionSerializationEventArgs e)
        {
        }


        #endregion

        #region Overrides

        /// <summary>
        /// Copies the package's permissions document into writer, or writes nothing. With no
        /// ObjectsXml the whole file is copied; with ObjectsXml it is copied only when the items
        /// list still selects a non-removed object in the WorkflowPermissions section, as
        /// CreateDeploymentItemsList writes it, so selection is all or nothing. A package without
        /// the file writes nothing.
        /// </summary>
        protected override void SelectImportItems(XmlWriter writer, DeploymentPackage package, ImportDefinitions definition)
        {
            Guard.ArgumentNotNull("writer", writer);
            Guard.ArgumentNotNull("package", package);
            Guard.ArgumentNotNull("definition", definition);

            XmlDocument permissions = null;

            if (package.FileExists(Rs.FileNamePermissions))
            {
                permissions = new XmlDocument();

                using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(package.GetFileStream(Rs.FileNamePermissions)))
                {
                    permissions.Load(reader);
                }

                if (!String.IsNullOrEmpty(definition.ObjectsXml) && permissions != null)
                {
                    XPathNavigator permissionsNavigator = permissions.CreateNavigator();

                    XPathDocument xpathObjects = null;

                    using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(new StringReader(definition.ObjectsXml)))
                    {
                        xpathObjects = new XPathDocument(reader);
                    }

                    // GetItemsToImport selects elements under the ObjectsList root's section whose
                    // name matches and whose remove attribute is "False"; a single match keeps the
                    // whole file.
                    if (GetItemsToImport(xpathObjects, Rs.XmlElementWorkflowPermissions).Count > 0)
                    {
                        permissions.WriteTo(writer);
                    }
                }
                else
                {
                    permissions.WriteTo(writer);
                }
            }
        }

        #endregion
    }
}
