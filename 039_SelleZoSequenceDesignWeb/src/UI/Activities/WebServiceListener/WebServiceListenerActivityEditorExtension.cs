/*
 * Extends a generated web service description with a metadata header. OnCreateServiceDescription
 * adds a complex type ActivityMetadataHeader, holding ten workflow and activity identity fields,
 * plus a global ActivityMetadata element of that type, to the description's first schema.
 * OnResetXmlSchemaObjectReadOnlyOverrides registers the same two qualified names in an override
 * table. The two methods share only the names "ActivityMetadataHeader" and "ActivityMetadata", so
 * renaming one requires renaming the other.
 */
using System.ServiceModel;
using System.Web.Services;
using System.Xml;
using System.Xml.Schema;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.BuiltInCommands;
using SelleZo.Sequence.Design.Web.UI.Designers;
using SelleZo.Sequence.Design.Web.UI.Dynamic;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using SelleZo.Sequence.Design.Web.UI.Web.Services;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Dynamic;
using SelleZo.Sequence.Meta.Security;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Web.Services;
using SelleZo.Sequence.Design.Web.UI.Xml.Schemas;

namespace SelleZo.Sequence.Design.Web.UI.Activities.WebServiceListener
{
    class WebServiceListenerActivityEditorExtension : IWsListenerEditorExtension
    {
        /// <summary>
        /// The internal constructor means instances can only be created within this assembly.
        /// </summary>
        internal WebServiceListenerActivityEditorExtension()
        {
        }

        public void OnCreateServiceDescription(System.Web.Services.Description.ServiceDescription description)
        {
            // Requires at least one schema in the description's Types, because indexing an empty
            // collection throws.
            XmlSchema schema0 = description.Types.Schemas[0];

            XmlSchemaComplexType typeMetadataHeader = new XmlSchemaComplexType();
            typeMetadataHeader.Name = "ActivityMetadataHeader";
            // The anyAttribute wildcard lets the header element carry attributes that are not
            // declared here.
            typeMetadataHeader.AnyAttribute = new XmlSchemaAnyAttribute();
            // The type is added to the schema before its particle is filled; the objects are
            // shared references, so the later additions still show up in the schema.
            schema0.Items.Add(typeMetadataHeader);

            // This is an xs:sequence, so the ten child elements must appear in exactly the order
            // they are added below.
            XmlSchemaSequence typeMetadataHeaderParticle = new XmlSchemaSequence();
            typeMetadataHeader.Particle = typeMetadataHeaderParticle;

            XmlSchemaElement elementWorkflowSpaceId = new XmlSchemaElement();
            elementWorkflowSpaceId.Name = "WorkflowSpaceId";
            // Each field has minOccurs and maxOccurs of one together with nillable, so it must
            // always be present but may carry xsi:nil instead of a value.
            elementWorkflowSpaceId.MinOccurs = decimal.One;
            elementWorkflowSpaceId.MaxOccurs = decimal.One;
            elementWorkflowSpaceId.IsNillable = true;
            // Identifier fields use the guid type from the namespace given here, which is the one
            // ASP.NET web services use for System.Guid.
            elementWorkflowSpaceId.SchemaTypeName = new XmlQualifiedName("guid", "http://microsoft.com/wsdl/types/");
            typeMetadataHeaderParticle.Items.Add(elementWorkflowSpaceId);

            XmlSchemaElement elementWorkflowSpaceName = new XmlSchemaElement();
            elementWorkflowSpaceName.Name = "WorkflowSpaceName";
            elementWorkflowSpaceName.MinOccurs = decimal.One;
            elementWorkflowSpaceName.MaxOccurs = decimal.One;
            elementWorkflowSpaceName.IsNillable = true;
            // Name fields use the XML Schema string type.
            elementWorkflowSpaceName.SchemaTypeName = new XmlQualifiedName("string", "http://www.w3.org/2001/XMLSchema");
            typeMetadataHeaderParticle.Items.Add(elementWorkflowSpaceName);

            XmlSchemaElement elementWorkflowId = new XmlSchemaElement();
            elementWorkflowId.Name = "WorkflowId";
            elementWorkflowId.MinOccurs = decimal.One;
            elementWorkflowId.MaxOccurs = decimal.One;
            elementWorkflowId.IsNillable = true;
            elementWorkflowId.SchemaTypeName = new XmlQualifiedName("guid", "http://microsoft.com/wsdl/types/");
            typeMetadataHeaderParticle.Items.Add(elementWorkflowId);

            XmlSchemaElement elementWorkflowName = new XmlSchemaElement();
            elementWorkflowName.Name = "WorkflowName";
            elementWorkflowName.MinOccurs = decimal.One;
            elementWorkflowName.MaxOccurs = decimal.One;
            elementWorkflowName.IsNillable = true;
            elementWorkflowName.SchemaTypeName = new XmlQualifiedName("string", "http://www.w3.org/2001/XMLSchema");
            typeMetadataHeaderParticle.Items.Add(elementWorkflowName);

            XmlSchemaElement elementWorkflowInstanceId = new XmlSchemaElement();
            elementWorkflowInstanceId.Name = "WorkflowInstanceId";
            elementWorkflowInstanceId.MinOccurs = decimal.One;
            elementWorkflowInstanceId.MaxOccurs = decimal.One;
            elementWorkflowInstanceId.IsNillable = true;
            // Instance IDs are typed xs:long, so they map to 64-bit integers.
            elementWorkflowInstanceId.SchemaTypeName = new XmlQualifiedName("long", "http://www.w3.org/2001/XMLSchema");
            typeMetadataHeaderParticle.Items.Add(elementWorkflowInstanceId);

            XmlSchemaElement elementActivityId = new XmlSchemaElement();
            elementActivityId.Name = "ActivityId";
            elementActivityId.MinOccurs = decimal.One;
            elementActivityId.MaxOccurs = decimal.One;
            elementActivityId.IsNillable = true;
            elementActivityId.SchemaTypeName = new XmlQualifiedName("guid", "http://microsoft.com/wsdl/types/");
            typeMetadataHeaderParticle.Items.Add(elementActivityId);

            XmlSchemaElement elementActivityName = new XmlSchemaElement();
            elementActivityName.Name = "ActivityName";
            elementActivityName.MinOccurs = decimal.One;
            elementActivityName.MaxOccurs = decimal.One;
            elementActivityName.IsNillable = true;
            elementActivityName.SchemaTypeName = new XmlQualifiedName("string", "http://www.w3.org/2001/XMLSchema");
            typeMetadataHeaderParticle.Items.Add(elementActivityName);

            XmlSchemaElement elementActivityInstanceId = new XmlSchemaElement();
            elementActivityInstanceId.Name = "ActivityInstanceId";
            elementActivityInstanceId.MinOccurs = decimal.One;
            elementActivityInstanceId.MaxOccurs = decimal.One;
            elementActivityInstanceId.IsNillable = true;
            elementActivityInstanceId.SchemaTypeName = new XmlQualifiedName("long", "http://www.w3.org/2001/XMLSchema");
            typeMetadataHeaderParticle.Items.Add(elementActivityInstanceId);

            XmlSchemaElement elementCallerId = new XmlSchemaElement();
            elementCallerId.Name = "CallerId";
            elementCallerId.MinOccurs = decimal.One;
            elementCallerId.MaxOccurs = decimal.One;
            elementCallerId.IsNillable = true;
            // CallerId is the only field typed xs:int, a 32-bit integer.
            elementCallerId.SchemaTypeName = new XmlQualifiedName("int", "http://www.w3.org/2001/XMLSchema");
            typeMetadataHeaderParticle.Items.Add(elementCallerId);

            // This is the tenth and last field of the sequence.
            XmlSchemaElement elementMasterWorkflowInstanceId = new XmlSchemaElement();
            elementMasterWorkflowInstanceId.Name = "MasterWorkflowInstanceId";
            elementMasterWorkflowInstanceId.MinOccurs = decimal.One;
            elementMasterWorkflowInstanceId.MaxOccurs = decimal.One;
            elementMasterWorkflowInstanceId.IsNillable = true;
            elementMasterWorkflowInstanceId.SchemaTypeName = new XmlQualifiedName("long", "http://www.w3.org/2001/XMLSchema");
            typeMetadataHeaderParticle.Items.Add(elementMasterWorkflowInstanceId);

            // Global element whose type is the header type defined above.
            XmlSchemaElement elementActivityMetadata = new XmlSchemaElement();
            elementActivityMetadata.Name = "ActivityMetadata";
            // The type name is qualified with the description's target namespace, so it resolves
            // to the type added above only when the first schema has that same target namespace.
            elementActivityMetadata.SchemaTypeName = new XmlQualifiedName("ActivityMetadataHeader", description.TargetNamespace);
            schema0.Items.Add(elementActivityMetadata);
        }

        /// <summary>
        /// Uses the same two local names as OnCreateServiceDescription under the given target
        /// namespace, and registers each with the value true.
        /// </summary>
        public void OnResetXmlSchemaObjectReadOnlyOverrides(string targetNamespace, XmlSchemaObjectReadOnlyOverrides overrides)
        {
            overrides.Add(new XmlQualifiedName("ActivityMetadataHeader", targetNamespace), true);
            overrides.Add(new XmlQualifiedName("ActivityMetadata", targetNamespace), true);
        }
    }
}
