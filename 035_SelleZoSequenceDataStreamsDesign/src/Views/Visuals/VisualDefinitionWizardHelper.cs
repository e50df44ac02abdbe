/*
 * Supplies a visual definition wizard with its visual's data view and the queries of the data
 * stream's entity model. The constructor takes the host and visual from the editor, records
 * whether a data view is attached, and preselects that view's query. Every query lookup goes
 * through the first data source of the root DataStream and builds the model from the workspace
 * service. EnsureDataViewCreated attaches a new view once and sets the flag read by
 * DataViewDefined and GetDataViewQueryName.
 */
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;
using System.Collections.Generic;
using System.Linq;

namespace SelleZo.Sequence.DataStreams.Design.Views.Visuals
{
    public interface IVisualDefinitionWizardHelper
    {
        ComponentDesignerHost Host { get; }

        bool DataViewDefined { get; }

        EntityModelDataView DataView { get; }

        ICollection<EntityQuery> AvailableQueries { get; }

        ICollection<EntityProperty> QueryMembers { get; }

        string GetDataViewQueryName();

        EntityQuery GetSelectedQuery(string queryName);

        void EnsureDataViewCreated();
    }

    internal sealed class VisualDefinitionWizardHelper : IVisualDefinitionWizardHelper
    {
        private bool dataViewDefined;

        private ComponentDesignerHost host;

        private Visual visual;

        private IVisualDefinitionEditor editor;

        private IEntityModelWorkspace workspace;

        internal VisualDefinitionWizardHelper(IVisualDefinitionEditor editor)
        {
            this.editor = editor;

            // The editor must be a VisualDefinitionWizard. Otherwise host and visual stay null and
            // the statements below dereference them.
            host = (editor as VisualDefinitionWizard)?.Host;

            visual = (editor as VisualDefinitionWizard)?.Component;

            // Captured at construction; EnsureDataViewCreated sets it after adding a data view.
            dataViewDefined = visual.DataViewReference != null && visual.DataViewReference.DataView != null;

            // A query already chosen in the editor is kept; only an empty choice is filled from
            // the attached view.
            if (dataViewDefined && editor.SelectedQueryName == null)
            {
                editor.SelectedQueryName = ((EntityModelDataView)visual.DataViewReference.DataView).QueryName;
            }

            // The workspace is needed by every model lookup below, so it is resolved once here.
            workspace = (IEntityModelWorkspace)host.GetService(typeof(IEntityModelWorkspace));
        }
        ComponentDesignerHost IVisualDefinitionWizardHelper.Host => host;

        EntityModelDataView IVisualDefinitionWizardHelper.DataView => (EntityModelDataView)visual.DataViewReference?.DataView;

        /// <summary>
        /// Reads the first data source of the root stream, which must be an EntityModelDataSource.
        /// First() throws when the stream has no data sources.
        /// </summary>
        ICollection<EntityQuery> IVisualDefinitionWizardHelper.AvailableQueries => 
            ((EntityModelDataSource)((DataStream)host.RootComponent).DataSources.First()).DataModel.EntityModelFactory.GetModel(workspace).DefaultContainer.Queries;

        ICollection<EntityProperty> IVisualDefinitionWizardHelper.QueryMembers
        {
            get
            {
                // A blank or whitespace selection gives null rather than an empty collection. An
                // unknown query name also gives null through the ?. after GetQuery.
                if (string.IsNullOrWhiteSpace(editor.SelectedQueryName))
                {
                    return null;
                }

                return ((EntityModelDataSource)((DataStream)host.RootComponent).DataSources.First()).DataModel.EntityModelFactory.GetModel(workspace).GetQuery((EntityName)editor.SelectedQueryName)?.ElementType.Members;
            }
        }



        string IVisualDefinitionWizardHelper.GetDataViewQueryName()
        {
            // Relies on the flag set at construction or by EnsureDataViewCreated, not on a fresh
            // check of the reference.
            if (!dataViewDefined)
            {
                return null;
            }

            return ((EntityModelDataView)visual.DataViewReference.DataView).QueryName;
        }

        EntityQuery IVisualDefinitionWizardHelper.GetSelectedQuery(string queryName)
        {
            if (queryName == null)
            {
                return null;
            }

            return ((EntityModelDataSource)((DataStream)host.RootComponent).DataSources.First()).DataModel.EntityModelFactory.GetModel(workspace).GetQuery((EntityName)queryName);
        }

        bool IVisualDefinitionWizardHelper.DataViewDefined => dataViewDefined;

        /// <summary>
        /// Runs once. The new view points at the first data source, the designer's component points
        /// at the view by id, and the view joins the root stream's DataViews.
        /// </summary>
        void IVisualDefinitionWizardHelper.EnsureDataViewCreated()
        {
            if (!dataViewDefined)
            {
                EntityModelDataView dataView = new EntityModelDataView
                {
                    DataSourceReference = new DataSourceReference(((DataStream)host.RootComponent).DataSources.First().Id)
                };

                ((Visual)host.Designer.Component).DataViewReference = new DataViewReference(dataView.Id);

                ((DataStream)host.RootComponent).DataViews.Add(dataView);

                // Setting the flag makes later calls do nothing and makes DataViewDefined report
                // true.
                dataViewDefined = true;
            }
        }
    }
}
