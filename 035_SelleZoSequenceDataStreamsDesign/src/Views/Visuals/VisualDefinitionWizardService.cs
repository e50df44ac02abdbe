/*
 * Supplies the visual definition wizard with the entity queries, query members and data view of
 * the visual being edited, and adds a data view to the root data stream when the visual has none.
 * The constructor takes the host and visual from the editor and records once whether a data view
 * exists. It seeds the editor's query selection from that view and fetches the workspace that
 * every model lookup passes to the entity model factory. All query lookups go through the first
 * data source of the host's root data stream. EnsureDataViewCreated does its work at most once per
 * instance.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.CSharp;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.DataStreams.Design.Components;

#endregion

namespace SelleZo.Sequence.DataStreams.Design.Views.Visuals
{
    internal sealed class VisualDefinitionWizardService : IVisualDefinitionWizardService
    {
        /// <summary>
        /// Fixed at construction; a view added later by EnsureDataViewCreated does not change it.
        /// </summary>
        private readonly bool dataViewDefined;

        /// <summary>
        /// Set by the first effective EnsureDataViewCreated call, so later calls add no second
        /// view.
        /// </summary>
        private bool dataViewCreated;

        private readonly ComponentDesignerHost host;

        private readonly Visual visual;

        private readonly IVisualDefinitionEditor editor;

        private readonly IEntityModelWorkspace workspace;

        #region Constructor(s)

        internal VisualDefinitionWizardService(IVisualDefinitionEditor editor)
        {
            this.editor = editor;
            this.host = ((VisualDefinitionWizard)editor)?.Host;
            this.visual = ((VisualDefinitionWizard)editor)?.Component;
            this.dataViewDefined = visual.DataViewReference != null && visual.DataViewReference.DataView != null;

            // A visual reopened with an existing view starts with that view's query selected, so
            // QueryMembers returns members immediately; a selection the editor already holds is
            // kept.
            if (this.dataViewDefined && editor.SelectedQueryName == null)
            {
                editor.SelectedQueryName = ((EntityModelDataView)visual.DataViewReference.DataView).QueryName;
            }

            // Each model lookup below passes this workspace to GetModel.
            this.workspace = (IEntityModelWorkspace)host.GetService(typeof(IEntityModelWorkspace));
        }

        #endregion

        #region IVisualDefinitionWizardService Members

        ComponentDesignerHost IVisualDefinitionWizardService.Host => this.host;

        DataStream IVisualDefinitionWizardService.DataStream => this.visual.DataStream;

        EntityModelDataView IVisualDefinitionWizardService.DataView => (EntityModelDataView)this.visual.DataViewReference?.DataView;

        ICollection<EntityQuery> IVisualDefinitionWizardService.AvailableQueries
        {
            get
            {
                // Builds the model from the first data source of the root data stream; a stream
                // with no data sources makes First throw.
                return ((EntityModelDataSource)((DataStream)host.RootComponent).DataSources.First())
                    .DataModel.EntityModelFactory.GetModel(workspace)
                    .DefaultContainer.Queries;
            }
        }

        ICollection<EntityProperty> IVisualDefinitionWizardService.QueryMembers
        {
            get
            {
                // Blank or whitespace selection means no query is chosen, so callers get null
                // rather than an empty collection.
                if (String.IsNullOrWhiteSpace(this.editor.SelectedQueryName))
                {
                    return null;
                }

                // Also null when the selected name matches no query, through the null-conditional
                // on GetQuery.
                return ((EntityModelDataSource)((DataStream)host.RootComponent).DataSources.First())
                    .DataModel.EntityModelFactory.GetModel(workspace)
                    .GetQuery(this.editor.SelectedQueryName)?.ElementType.Members;
            }
        }

        string IVisualDefinitionWizardService.GetDataViewQueryName()
        {
            if (!this.dataViewDefined)
            {
                return null;
            }

            return ((EntityModelDataView)this.visual.DataViewReference.DataView).QueryName;
        }

        /// <summary>
        /// A null name short-circuits to null without building the model; an unknown name yields
        /// whatever GetQuery returns.
        /// </summary>
        EntityQuery IVisualDefinitionWizardService.GetSelectedQuery(string queryName)
        {
            if (queryName == null)
            {
                return null;
            }

            return ((EntityModelDataSource)((DataStream)host.RootComponent).DataSources.First())
                .DataModel.EntityModelFactory.GetModel(workspace)
                .GetQuery(queryName);
        }

        /// <summary>
        /// Reports the state at construction only.
        /// </summary>
        bool IVisualDefinitionWizardService.DataViewDefined => this.dataViewDefined;

        /// <summary>
        /// Creates a data view bound to the first data source and points the designer's visual at
        /// it, only when none existed at construction and none was created by an earlier call.
        /// </summary>
        void IVisualDefinitionWizardService.EnsureDataViewCreated()
        {
            if (!this.dataViewDefined && !this.dataViewCreated)
            {
                // Flagged before building the view so a repeat call does nothing; dataViewDefined
                // stays false, so GetDataViewQueryName still returns null after creation.
                this.dataViewCreated = true;
                var dataView = new EntityModelDataView()
                {
                    DataSourceReference = new DataSourceReference(((DataStream)host.RootComponent).DataSources.First().Id)
                };

                ((Visual)this.host.Designer.Component).DataViewReference = new DataViewReference(dataView.Id);
                ((DataStream)host.RootComponent).DataViews.Add(dataView);
            }
        }

        #endregion IVisualDefinitionWizardService Members
    }
}
