/*
 * Edits a single on/off setting of the entity model: whether it is exposed as a data service,
 * stored as an annotation on the model builder. On the first pre-render the checkbox is loaded
 * from the annotation's Enabled element, and Initialized is set. Save acts only after that: it
 * creates or overwrites the annotation when the box is checked and removes it when unchecked. The
 * hosting page must implement IDataModel, since the factory and builder come from it.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml;
using System.Xml.Linq;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Data.Modeling.Design;
using SelleZo.Sequence.Data.Modeling.Emit;
using SelleZo.Sequence.Design.Web.UI;

namespace SelleZo.Sequence.Design.Web.UI.Extensions.DataModel
{
    public class ODataServicesEditor : ComponentDesignerView<EntityDataModel>
    {
        /// <summary>
        /// This namespace and element name identify the annotation for both reading and writing.
        /// </summary>
        private static XNamespace DataServiceNamespace = XNamespace.Get("http://galvirix.com/sequence/2010/11/data/odataservices");
        private static string DataServiceElementName = "EntityDataService";

        protected CheckBox DataServiceEnabledCheckBox;

        public ODataServicesEditor()
        {
        }

        private DesigntimeEntityModelFactory EntityModelFactory
        {
            get { return Model.EntityModelFactory; }
        }

        private EntityModelBuilder Builder
        {
            get
            {
                var factory = EntityModelFactory;
                return (factory != null) ? factory.Builder : null;
            }
        }

        private IDataModel Model
        {
            get { return (IDataModel)Page; }
        }

        public override void SaveTo(EntityDataModel component)
        {

        }

        internal void Save()
        {
            // Skipped until the first pre-render has loaded the checkbox, so an unloaded default
            // cannot remove an existing annotation.
            if (Initialized == false)
                return;

            if (DataServiceEnabledCheckBox.Checked)
            {
                var dataService = this.Builder.GetAnnotation(DataServiceElementName, DataServiceNamespace.NamespaceName);

                if (dataService == null)
                    dataService = Builder.DefineAnnotation(DataServiceElementName, DataServiceNamespace.NamespaceName);

                // Update the annotation
                var content = new XElement(
                    DataServiceNamespace + DataServiceElementName,
                    new XElement(DataServiceNamespace + "Enabled", XmlConvert.ToString(true)));

                // The content is replaced whole with one Enabled element holding true.
                dataService.Content = content;
            }
            else
            {
                this.Builder.RemoveAnnotation(DataServiceElementName, DataServiceNamespace.NamespaceName);
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            if (Initialized == false)
            {
                var dataService = this.Builder.GetAnnotation(DataServiceElementName, DataServiceNamespace.NamespaceName);
                var content = (dataService != null) ? dataService.RawContent : null;

                if (string.IsNullOrEmpty(content) == false)
                {
                    var element = XElement.Parse(content);
                    // Reads back the value that Save writes, which XmlConvert serializes as
                    // "true".
                    DataServiceEnabledCheckBox.Checked = (bool)element.Element(DataServiceNamespace + "Enabled");
                }

                Initialized = true;
            }

            base.OnPreRender(e);
        }
    }
}
