// The permission serializer that PermissionsDeploymentManager names. It writes a workflow or activity
// permission as one XML element and reads the elements back from the reader's position up to the end of
// the enclosing section.
using System;
using System.Collections.Generic;
using System.Xml;

namespace SelleZo.Sequence.Security.Serialization
{
    /// <summary>
    /// Carries the permission just written or just read to the serializer's events.
    /// </summary>
    public class XmlPermissionSerializationEventArgs : EventArgs
    {
        public XmlPermissionSerializationEventArgs(Permission permission)
        {
            Permission = permission;
        }

        public Permission Permission { get; private set; }
    }

    public class XmlPermissionSerializer
    {
        /// <summary>
        /// The single element name that Serialize writes and Deserialize looks for. Changing it
        /// stops existing files from being read.
        /// </summary>
        internal const string ElementPermission = "Permission";

        public event EventHandler<XmlPermissionSerializationEventArgs> PermissionSerialized;

        public event EventHandler<XmlPermissionSerializationEventArgs> PermissionDeserialized;

        /// <summary>
        /// Writes the permission as one empty element whose attributes hold every field, then
        /// raises PermissionSerialized. Guids, ints and booleans go through XmlConvert, and enums
        /// are written by member name for Enum.Parse to read back.
        /// </summary>
        public void Serialize(XmlWriter writer, Permission permission)
        {
            writer.WriteStartElement(ElementPermission);
            writer.WriteAttributeString("Id", XmlConvert.ToString(permission.Id));
            writer.WriteAttributeString("WorkflowElementId", XmlConvert.ToString(permission.WorkflowElementId));
            writer.WriteAttributeString("UserId", XmlConvert.ToString(permission.UserId));
            // A null display name, org name or org path is written as an empty attribute. After a
            // round trip it therefore comes back as an empty string, not null.
            writer.WriteAttributeString("UserDisplayName", permission.UserDisplayName ?? string.Empty);
            writer.WriteAttributeString("OrgId", XmlConvert.ToString(permission.OrgId));
            writer.WriteAttributeString("OrgName", permission.OrgName ?? string.Empty);
            writer.WriteAttributeString("OrgPath", permission.OrgPath ?? string.Empty);
            writer.WriteAttributeString("PermissionAccess", permission.PermissionAccess.ToString());
            writer.WriteAttributeString("RoleActivityId", XmlConvert.ToString(permission.RoleActivityId));
            writer.WriteAttributeString("ProcessRole", permission.ProcessRole.ToString());
            writer.WriteAttributeString("IsEntireOrganization", XmlConvert.ToString(permission.IsEntireOrganization));
            writer.WriteAttributeString("CascadeType", permission.CascadeType.ToString());
            writer.WriteAttributeString("PublicMode", XmlConvert.ToString(permission.PublicMode));
            writer.WriteAttributeString("EntireWorkflow", XmlConvert.ToString(permission.EntireWorkflow));
            writer.WriteEndElement();

            if (PermissionSerialized != null)
                PermissionSerialized(this, new XmlPermissionSerializationEventArgs(permission));
        }

        /// <summary>
        /// Reads the permission elements from the reader's position until the end element named
        /// <paramref name="sectionName"/> (or the end of the document).
        /// </summary>
        public IEnumerable<Permission> Deserialize(XmlReader reader, string sectionName)
        {
            // Builds the full list before returning. By the time the caller gets the result, the
            // reader has reached the section end and every PermissionDeserialized event has fired.
            List<Permission> permissions = new List<Permission>();

            // Stops on the end element named sectionName, leaving the reader on it for the caller,
            // or at the end of the document. Nodes other than Permission elements are passed over.
            while (!reader.EOF && !(reader.NodeType == XmlNodeType.EndElement && reader.Name == sectionName))
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == ElementPermission)
                {
                    // A missing Guid, int, boolean or enum attribute makes its conversion throw,
                    // while a missing string attribute is stored as null.
                    Permission permission = new Permission
                    {
                        Id = XmlConvert.ToGuid(reader.GetAttribute("Id")),
                        WorkflowElementId = XmlConvert.ToGuid(reader.GetAttribute("WorkflowElementId")),
                        UserId = XmlConvert.ToInt32(reader.GetAttribute("UserId")),
                        UserDisplayName = reader.GetAttribute("UserDisplayName"),
                        OrgId = XmlConvert.ToInt32(reader.GetAttribute("OrgId")),
                        OrgName = reader.GetAttribute("OrgName"),
                        OrgPath = reader.GetAttribute("OrgPath"),
                        PermissionAccess = (ActivityPermissionAccess)Enum.Parse(typeof(ActivityPermissionAccess), reader.GetAttribute("PermissionAccess")),
                        RoleActivityId = XmlConvert.ToGuid(reader.GetAttribute("RoleActivityId")),
                        ProcessRole = (ProcessRole)Enum.Parse(typeof(ProcessRole), reader.GetAttribute("ProcessRole")),
                        IsEntireOrganization = XmlConvert.ToBoolean(reader.GetAttribute("IsEntireOrganization")),
                        CascadeType = (CascadeType)Enum.Parse(typeof(CascadeType), reader.GetAttribute("CascadeType")),
                        PublicMode = XmlConvert.ToBoolean(reader.GetAttribute("PublicMode")),
                        EntireWorkflow = XmlConvert.ToBoolean(reader.GetAttribute("EntireWorkflow"))
                    };

                    permissions.Add(permission);

                    // Raised once per permission, right after it is added to the list.
                    if (PermissionDeserialized != null)
                        PermissionDeserialized(this, new XmlPermissionSerializationEventArgs(permission));
                }

                // Advances one node per pass, including past a Permission element after it has
                // been read.
                reader.Read();
            }

            return permissions;
        }
    }
}
