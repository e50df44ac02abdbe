/*
 * Captures the OBS groups referenced by a HotOperationSolution so that a package can be rebound to
 * equivalent groups on another system. Export reads the solution's root resource group and every
 * group named in each plan's allocation-rule then and else statements. It resolves each one
 * through IObsService and writes them to the package as XML under two sections. GetMappings reads
 * that file back and pairs each exported group with a local group that has the same path. It
 * returns a two-slot array: slot 0 holds the root group mappings and slot 1 holds the
 * allocation-rule mappings. ApplyMappings relies on that slot order to replace group references in
 * a solution with their targets.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

using SelleZo.Sequence.Deployment;
using SelleZo.Sequence.Deployment.Mappings;
using SelleZo.Sequence.Deployment.Utility;
using SelleZo.Sequence.HotOperations;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Deployment.Solutions.DeploymentManagers
{
    internal class HotOperationSolutionObsMappingManagerHelper : SolutionObsMappingManagerHelper
    {
        internal HotOperationSolutionObsMappingManagerHelper(SolutionDeploymentService service)
            : base(service)
        {
        }

        internal override void Export(DeploymentPackage package, SolutionExportDefinition definition)
        {
            // The cast assumes that the manager only picks this helper for HotOperationSolution
            // types. Any other solution type would throw InvalidCastException here.
            HotOperationSolution solution = (HotOperationSolution)this.Service.Engine.GetServiceWithCheck<IWorkflowDefinitionService>().GetSolution(definition.SolutionId);
            MemberMappingCollection rootResourceGroupMappings = new MemberMappingCollection();
            MemberMappingCollection allocationRulesGroupMappings = new MemberMappingCollection();

            // The two collections are filled independently and then written into separate XML
            // sections. That separation lets GetMappings rebuild them into separate slots.
            GetRootResourceGroupMappings(solution, definition, rootResourceGroupMappings);
            GetAllocationRulesGroupMappings(solution, definition, allocationRulesGroupMappings);
            ExportMappings(package, definition, rootResourceGroupMappings, allocationRulesGroupMappings);
        }

        private void GetRootResourceGroupMappings(HotOperationSolution solution, SolutionExportDefinition definition, MemberMappingCollection rootResourceGroupMappings)
        {
            IObsService obsService = this.Service.Engine.GetService<IObsService>();
            // A solution without a root resource group adds nothing, so its section is written
            // empty.
            if (solution.RootResourceGroup != null)
            {
                Group group = obsService.GetGroupById(solution.RootResourceGroup.Id);
                if (group != null)
                {
                    GroupInfo groupInfo = new GroupInfo(group.GroupId, group.DisplayName, group.Path);
                    MemberMapping mapping = new MemberMapping();
                    mapping.SourceMemberInfo = groupInfo;
                    rootResourceGroupMappings.Add(mapping);
                }
                else
                {
                    // A single missing group aborts the whole export. The calling manager reports
                    // that exception as a failed export.
                    throw DeploymentThrowUtil.DeploymentException(string.Format("Group with ID {0} does not exist in the system.", solution.RootResourceGroup.Id));
                }
            }
        }

        private void GetAllocationRulesGroupMappings(HotOperationSolution solution, SolutionExportDefinition definition, MemberMappingCollection allocationRulesGroupMappings)
        {
            IObsService obsService = this.Service.Engine.GetService<IObsService>();
            foreach (Plan plan in solution.Plans)
            {
                // Every rule is expected to carry a ThenStatement of type
                // ResourceGroupAllocationStatement. The else branch is optional and is skipped
                // when it is null.
                foreach (AllocationRule allocationRule in plan.AllocationRuleSet.Items)
                {
                    ResourceGroupAllocationStatement thenStatement = (ResourceGroupAllocationStatement)allocationRule.ThenStatement;
                    ResourceGroupAllocationStatement elseStatement = (ResourceGroupAllocationStatement)allocationRule.ElseStatement;
                    GetResourceGroupAllocationStatementMappings(thenStatement, allocationRulesGroupMappings);
                    if (elseStatement != null)
                    {
                        GetResourceGroupAllocationStatementMappings(elseStatement, allocationRulesGroupMappings);
                    }
                }
            }
        }

        private void GetResourceGroupAllocationStatementMappings(ResourceGroupAllocationStatement allocationStatement, MemberMappingCollection allocationRulesGroupMappings)
        {
            IObsService obsService = this.Service.Engine.GetService<IObsService>();
            // Groups are not de-duplicated. If group 12 appears in two rules, it yields two
            // mappings and two GroupMapping elements.
            foreach (ResourceGroup resourceGroup in allocationStatement.Groups)
            {
                Group group = obsService.GetGroupById(resourceGroup.Id);
                if (group != null)
                {
                    GroupInfo groupInfo = new GroupInfo(group.GroupId, group.DisplayName, group.Path);
                    MemberMapping mapping = new MemberMapping();
                    mapping.SourceMemberInfo = groupInfo;
                    allocationRulesGroupMappings.Add(mapping);
                }
                else
                {
                    throw DeploymentThrowUtil.DeploymentException(string.Format("Group with ID {0} does not exist in the system.", resourceGroup.Id));
                }
            }
        }

        private void ExportMappings(DeploymentPackage package, SolutionExportDefinition definition, MemberMappingCollection rootResourceGroupMappings, MemberMappingCollection allocationRulesGroupMappings)
        {
            // The writer must be disposed, which closes the open elements and flushes them, before
            // the stream is rewound. XmlWriter.Create leaves the MemoryStream open by default, so
            // the stream is still usable afterwards.
            using (MemoryStream stream = new MemoryStream())
            {
                using (XmlWriter writer = XmlWriter.Create(stream))
                {
                    writer.WriteStartElement(Rs.XmlElementObsMappings);
                    writer.WriteStartElement(Rs.XmlElementRootResourceGroupMappings);
                    this.WriteMappings(writer, rootResourceGroupMappings);
                    writer.WriteEndElement();
                    writer.WriteStartElement(Rs.XmlElementAllocationRulesGroupMappings);
                    this.WriteMappings(writer, allocationRulesGroupMappings);
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }

                stream.Flush();
                // The stream is rewound so that the package reads the XML from its first byte
                // rather than from the end of the written data.
                stream.Seek(0, SeekOrigin.Begin);
                package.AddFile(Rs.FileNameObsMappings, stream);
            }
        }

        private void WriteMappings(XmlWriter writer, MemberMappingCollection mappings)
        {
            // Only mappings whose source is a GroupInfo are written and counted. Any other
            // mappings are skipped silently.
            foreach (MemberMapping mapping in mappings.Where(m => m.SourceMemberInfo is GroupInfo))
            {
                GroupInfo groupInfo = mapping.SourceMemberInfo as GroupInfo;
                writer.WriteStartElement(Rs.XmlElementGroupMapping);
                writer.WriteAttributeString(Rs.XmlAttributeId, groupInfo.Id.ToString());
                writer.WriteAttributeString(Rs.XmlAttributeDisplayName, groupInfo.DisplayName);
                writer.WriteAttributeString(Rs.XmlAttributePath, groupInfo.Path);
                writer.WriteEndElement();
                // The counter accumulates across both WriteMappings calls. One root group and
                // three allocation groups therefore leave CountProcessedItems at 4.
                this.CountProcessedItems = this.CountProcessedItems + 1;
            }
        }

        internal override MemberMappingCollection[] GetMappings(DeploymentPackage package)
        {
            // Slot 0 holds root mappings and slot 1 holds allocation-rule mappings. When the
            // package has no OBS mappings file, both slots stay null.
            MemberMappingCollection[] mappings = new MemberMappingCollection[2];
            MemberMappingCollection rootResourceGroupMappings = null;

            if (package.FileExists(Rs.FileNameObsMappings))
            {
                XDocument document = null;
                using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(package.GetFileStream(Rs.FileNameObsMappings)))
                {
                    document = XDocument.Load(reader);
                }

                if (document != null)
                {
                    XElement rootResourceGroupMapping = document.Root.Element(Rs.XmlElementRootResourceGroupMappings);
                    rootResourceGroupMappings = new MemberMappingCollection();
                    mappings[0] = rootResourceGroupMappings;

                    if (rootResourceGroupMapping != null)
                    {
                        // Only the first GroupMapping in the root section is read, which matches
                        // Export writing at most one.
                        rootResourceGroupMapping = rootResourceGroupMapping.Element(Rs.XmlElementGroupMapping);
                        if (rootResourceGroupMapping != null)
                        {
                            int groupId = 0;
                            string displayName = rootResourceGroupMapping.Attribute(Rs.XmlAttributeDisplayName).Value;
                            string path = rootResourceGroupMapping.Attribute(Rs.XmlAttributePath).Value;
                            // When the id does not parse, TryParse sets groupId to 0.
                            int.TryParse(rootResourceGroupMapping.Attribute(Rs.XmlAttributeId).Value, out groupId);
                            MemberMapping mapping = new MemberMapping();
                            GroupInfo groupInfo = new GroupInfo(groupId, displayName, path);
                            mapping.SourceMemberInfo = groupInfo;
                            // The target group is found by path, not by id. For example, a group
                            // exported with id 12 and path P maps to whichever local group holds
                            // P, say id 40, while the source keeps id 12 for matching in
                            // ApplyMappings.
                            Group groupByPath = this.Service.Engine.GetService<IObsService>().GetGroupByPath(path);

                            // When no local group has this path, TargetMemberInfo stays null, and
                            // ApplyMappings leaves that reference unchanged.
                            if (groupByPath != null)
                            {
                                GroupInfo targetGroupInfo = new GroupInfo(groupByPath.GroupId, groupByPath.DisplayName, groupByPath.Path);
                                mapping.TargetMemberInfo = targetGroupInfo;
                            }

                            rootResourceGroupMappings.Add(mapping);
                        }
                    }

                    XElement allocationRulesGroupsMapping = document.Root.Element(Rs.XmlElementAllocationRulesGroupMappings);
                    // The variable is reused, and from here on it is the allocation-rule
                    // collection stored in slot 1.
                    rootResourceGroupMappings = new MemberMappingCollection();
                    mappings[1] = rootResourceGroupMappings;

                    if (allocationRulesGroupsMapping != null)
                    {
                        foreach (XElement allocationRuleGroup in allocationRulesGroupsMapping.Elements(Rs.XmlElementGroupMapping))
                        {
                            int groupId = 0;
                            string displayName = allocationRuleGroup.Attribute(Rs.XmlAttributeDisplayName).Value;
                            string path = allocationRuleGroup.Attribute(Rs.XmlAttributePath).Value;
                            int.TryParse(allocationRuleGroup.Attribute(Rs.XmlAttributeId).Value, out groupId);
                            MemberMapping mapping = new MemberMapping();
                            GroupInfo groupInfo = new GroupInfo(groupId, displayName, path);
                            mapping.SourceMemberInfo = groupInfo;
                            Group groupByPath = this.Service.Engine.GetService<IObsService>().GetGroupByPath(path);

                            if (groupByPath != null)
                            {
                                GroupInfo targetGroupInfo = new GroupInfo(groupByPath.GroupId, groupByPath.DisplayName, groupByPath.Path);
                                mapping.TargetMemberInfo = targetGroupInfo;
                            }

                            rootResourceGroupMappings.Add(mapping);
                        }
                    }
                }
            }

            return mappings;
        }

        internal override void ApplyMappings(Solution solution, MemberMappingCollection[] mappings)
        {
            // A missing array, or one without exactly the two expected slots, leaves the solution
            // untouched.
            if (mappings == null || mappings.Length != 2)
            {
                return;
            }

            HotOperationSolution hotOperationSolution = (HotOperationSolution)solution;
            MemberMappingCollection rootResourceGroupMapping = mappings[0];
            // The code takes the first mapping whose source id equals the current root group id
            // and that has a target. Mappings whose target is null are ignored.
            MemberMapping mapping = rootResourceGroupMapping.FirstOrDefault<MemberMapping>(m => m.SourceMemberInfo.Id == hotOperationSolution.RootResourceGroup.Id && m.TargetMemberInfo != null);
            if (mapping != null)
            {
                // The root group is replaced by a new ObsResourceGroup that carries only the
                // target GroupId.
                hotOperationSolution.RootResourceGroup = new ObsResourceGroup { GroupId = mapping.TargetMemberInfo.Id };
            }

            // From here the variable refers to the allocation-rule mappings in slot 1.
            rootResourceGroupMapping = mappings[1];
            foreach (Plan plan in hotOperationSolution.Plans)
            {
                foreach (AllocationRule allocationRule in plan.AllocationRuleSet.Items)
                {
                    ResourceGroupAllocationStatement thenStatement = (ResourceGroupAllocationStatement)allocationRule.ThenStatement;
                    ResourceGroupAllocationStatement elseStatement = (ResourceGroupAllocationStatement)allocationRule.ElseStatement;
                    ApplyMappings(thenStatement, rootResourceGroupMapping);
                    if (elseStatement != null)
                    {
                        ApplyMappings(elseStatement, rootResourceGroupMapping);
                    }
                }
            }
        }

        private void ApplyMappings(ResourceGroupAllocationStatement allocationStatement, MemberMappingCollection mappings)
        {
            // ToList takes a snapshot, so ReplaceItem can change Groups without disturbing the
            // enumeration.
            foreach (ResourceGroup resourceGroup in allocationStatement.Groups.ToList())
            {
                // If a mapping has source 12 and target 40, the group with id 12 is swapped for an
                // ObsResourceGroup with GroupId 40. Groups without a usable mapping keep their
                // original reference.
                MemberMapping mapping = mappings.FirstOrDefault<MemberMapping>(m => m.SourceMemberInfo.Id == resourceGroup.Id && m.TargetMemberInfo != null);
                if (mapping != null)
                {
                    ResourceGroup updatedResourceGroup = new ObsResourceGroup { GroupId = mapping.TargetMemberInfo.Id };
                    allocationStatement.Groups.ReplaceItem(resourceGroup, updatedResourceGroup);
                }
            }
        }
    }
}
