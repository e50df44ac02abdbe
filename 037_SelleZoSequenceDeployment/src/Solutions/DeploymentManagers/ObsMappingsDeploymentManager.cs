/*
 * Handles export of OBS group mappings by delegating to a helper that matches the solution's type.
 * An embedded XML resource lists pairs of solution type and helper type. The matching helper is
 * created by reflection with the shared service and performs the actual work. Export wraps the
 * helper's work in started and completed events, and GetMappings uses the solution type recorded
 * in the package to ask the same kind of helper for its mappings. Import performs no work.
 */
using SelleZo.Sequence.Deployment.Mappings;
using SelleZo.Sequence.Deployment.Utility;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;

namespace SelleZo.Sequence.Deployment.Solutions.DeploymentManagers
{
    internal class ObsMappingsDeploymentManager : DeploymentManager
    {
        #region Constructor's

        internal ObsMappingsDeploymentManager(SolutionDeploymentService service)
            : base(service)
        {
        }

        #endregion Constructor's

        internal override void Export(DeploymentPackage package, SolutionExportDefinition definition)
        {
            Guard.ArgumentNotNull("package", package);
            Guard.ArgumentNotNull("definition", definition);

            // The solution's runtime type, not the declared type, selects the helper.
            Solution solution = this.Service.Engine.GetService<IWorkflowDefinitionService>().GetSolution(definition.SolutionId);
            // The helper is resolved before the try block. If the resource lookup fails, the
            // exception propagates without an ExportCompleted event.
            SolutionObsMappingManagerHelper helper = this.GetSolutionObsMappingManagerHelper(solution.GetType());

            try
            {
                OnExportStarted(new DeploymentProcessManagerEventArgs()
                {
                    ItemsProcessedCount = CountProcessedItems,
                    Definition = definition,
                    Status = DeploymentProcessItemStatus.Success
                });

                // When no helper is registered for this solution type, nothing is written and
                // completion reports 0 items.
                if (helper != null)
                {
                    helper.Export(package, definition);
                }

                OnExportCompleted(new DeploymentProcessManagerEventArgs()
                {
                    ItemsProcessedCount = helper != null ? helper.CountProcessedItems : 0,
                    Definition = definition,
                    Status = DeploymentProcessItemStatus.Success
                });
            }
            catch (Exception e)
            {
                OnExportCompleted(new DeploymentProcessManagerEventArgs()
                {
                    ItemsProcessedCount = helper != null ? helper.CountProcessedItems : 0,
                    Definition = definition,
                    Status = DeploymentProcessItemStatus.Failure,
                    Error = e
                });

                // The bare throw rethrows the original exception with its stack intact after the
                // failure has been reported.
                throw;
            }
        }

        internal override void Import(DeploymentPackage package, SolutionImportDefinition definition)
        {
        }

        private SolutionObsMappingManagerHelper GetSolutionObsMappingManagerHelper(Type solutionType)
        {
            XDocument xDocument = null;
            SolutionObsMappingManagerHelper helper = null;

            using (XmlReader xmlReader = XmlReaderUtil.CreateSafeXmlReader(GetSolutionObsMappingManagerHelpersResourceStream(GetType().Assembly)))
            {
                xDocument = XDocument.Load(xmlReader);
            }

            if (xDocument != null)
            {
                // Matching is an exact string comparison against the assembly-qualified name. That
                // name includes the assembly version and culture, so the resource entries must
                // spell them identically.
                XElement helperElement = xDocument.Root.Elements("helper")
                        .FirstOrDefault(el => el.Attribute("solutiontype").Value == solutionType.AssemblyQualifiedName);

                if (helperElement != null)
                {
                    // NonPublic binding is needed because helper constructors are internal. The
                    // helper type must have a constructor that takes a single
                    // SolutionDeploymentService.
                    helper = (SolutionObsMappingManagerHelper)Activator.CreateInstance(System.Type.GetType(helperElement.Attribute("helpertype").Value), BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.CreateInstance, null, new object[] { this.Service }, CultureInfo.CurrentCulture);
                }
            }

            return helper;
        }

        private Stream GetSolutionObsMappingManagerHelpersResourceStream(Assembly assembly)
        {
            string resourceName = "SolutionObsMappingManagerHelpers.xml";
            foreach (string name in assembly.GetManifestResourceNames())
            {
                // Manifest resource names usually carry a namespace or folder prefix, so the
                // lookup matches by suffix without regard to case. The first match wins.
                if (name.EndsWith(resourceName, StringComparison.InvariantCultureIgnoreCase))
                {
                    return assembly.GetManifestResourceStream(name);
                }
            }

            // When no resource has this name, the lookup throws rather than returning null.
            throw DeploymentThrowUtil.ResourceFileDoesNotExist(resourceName, assembly);
        }

        internal MemberMappingCollection[] GetMappings(DeploymentPackage package)
        {
            XDocument document = null;

            using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(package.GetFileStream(Rs.FileNameWorkflowElements)))
            {
                document = XDocument.Load(reader);
            }

            Type solutionType = null;
            // The solution element is the first child of the root whose local name ends in
            // "Solution". Its "type" attribute names the solution's type.
            XElement solutionElement = document.Root.Elements().FirstOrDefault(e => e.Name.LocalName.EndsWith("Solution"));

            if (solutionElement != null)
            {
                solutionType = System.Type.GetType(solutionElement.Attribute("type").Value);
            }

            SolutionObsMappingManagerHelper helper = solutionType != null ? GetSolutionObsMappingManagerHelper(solutionType) : null;
            // When no helper applies, an empty array is returned, unlike the helper, which returns
            // two slots.
            MemberMappingCollection[] mappings = helper != null ? helper.GetMappings(package) : new MemberMappingCollection[0];

            return mappings;
        }
    }
}
