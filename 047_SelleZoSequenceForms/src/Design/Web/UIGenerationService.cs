/*
 * Provides script-callable web methods that let a design-time client list, choose and toggle the
 * UI generators for queries, templates and properties of an entity data model. Each method builds
 * a new ModelInfo through GetModelInfo from the component query and compatibility string, then
 * walks from query to template to property by name. The four mutating methods change that
 * in-memory model and then call PersistChanges, which writes the whole entity model back to the
 * component. No model state is kept in fields between calls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Web;
using System.Web.Script.Services;
using System.Web.Services;
using System.Xml;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling.Design;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Forms.Design.UIGeneration;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Forms.Design.Web
{
	[WebService( Namespace = "http://vendor.example/sequence/2011/05/forms/design" )]
	[WebServiceBinding( ConformsTo = WsiProfiles.BasicProfile1_1 )]
	[ScriptService]
	public class UIGenerationService : WebService
	{
		public UIGenerationService()
		{
		}

		/// <summary>
		/// Looks up the query by name and asks the metadata which generators fit its entity query.
		/// Only Id and DisplayName go to the client.
		/// </summary>
		[WebMethod( EnableSession = true )]
		public ClientQueryUIGeneratorInfo[] GetApplicableQueryGenerators( string componentQuery, string queryName, string compatibility )
		{
			var mi = GetModelInfo( componentQuery, compatibility );
			var queryObj = mi.UIModel.GetQuery( queryName );

			return mi.UIModel.Metadata.GetApplicableQueryGenerators( queryObj.EntityQuery )
				.Select( g => new ClientQueryUIGeneratorInfo { Id = g.Id, DisplayName = g.DisplayName } ).ToArray();
		}

		/// <summary>
		/// The generators offered depend on both the entity property and the generator currently
		/// set on the property's template.
		/// </summary>
		[WebMethod( EnableSession = true )]
		public ClientPropertyUIGeneratorInfo[] GetApplicablePropertyGenerators( string componentQuery, string queryName, string templateName, string propertyName, string compatibility )
		{
			var mi = GetModelInfo( componentQuery, compatibility );
			var queryObj = mi.UIModel.GetQuery( queryName );
			var templateObj = queryObj.GetTemplate( templateName );
			var propObj = templateObj.GetProperty( propertyName );

			return mi.UIModel.Metadata.GetApplicablePropertyGenerators( propObj.EntityProperty, templateObj.GeneratorInfo )
				.Select( g => new ClientPropertyUIGeneratorInfo { Id = g.Id, DisplayName = g.DisplayName } ).ToArray();
		}

		[WebMethod( EnableSession = true )]
		public void UpdateQueryGenerator( string componentQuery, string queryName, string generatorId, string compatibility )
		{
			var mi = GetModelInfo( componentQuery, compatibility );
			// new Guid throws on a null or malformed id, before anything is persisted.
			mi.UIModel.GetQuery( queryName ).GeneratorInfo = mi.UIModel.Metadata.GetQueryGenerator( new Guid( generatorId ) );
			// The change exists only in this request's model, which is rebuilt on every call, so
			// skipping this step would lose it.
			PersistChanges( mi );
		}

		[WebMethod( EnableSession = true )]
		public void UpdatePropertyGenerator( string componentQuery, string queryName, string templateName, string propertyName, string generatorId, string compatibility )
		{
			var mi = GetModelInfo( componentQuery, compatibility );
			mi.UIModel.GetQuery( queryName ).GetTemplate( templateName ).GetProperty( propertyName ).GeneratorInfo = mi.UIModel.Metadata.GetPropertyGenerator( new Guid( generatorId ) );
			PersistChanges( mi );
		}

		[WebMethod( EnableSession = true )]
		public void SetTemplateEnabled( string componentQuery, string queryName, string templateName, bool enabled, string compatibility )
		{
			var mi = GetModelInfo( componentQuery, compatibility );
			mi.UIModel.GetQuery( queryName ).GetTemplate( templateName ).Enabled = enabled;
			PersistChanges( mi );
		}

		[WebMethod( EnableSession = true )]
		public void SetPropertyEnabled( string componentQuery, string queryName, string templateName, string propertyName, bool enabled, string compatibility )
		{
			var mi = GetModelInfo( componentQuery, compatibility );
			mi.UIModel.GetQuery( queryName ).GetTemplate( templateName ).GetProperty( propertyName ).Enabled = enabled;
			PersistChanges( mi );
		}

		/// <summary>
		/// Serializes the factory's entire entity model to an XML string, then stores it as the
		/// DataModel's EntityModelFragment inside an edit context and submits it.
		/// </summary>
		private void PersistChanges( ModelInfo mi )
		{
			var sb = new System.Text.StringBuilder();
			
			// The writer is disposed before sb is read, which flushes its buffered output into the
			// builder.
			using( var writer = XmlWriter.Create( sb ) )
			{
				mi.EntityModelFactory.WriteTo( writer );
			}

			DataModel dm;

			// The edit context returns the DataModel through the out parameter, and the using
			// block disposes the context after submitting.
			using( IComponentEditContext ec = mi.Host.RequestEditContext<DataModel>( out dm ) )
			{
				dm.EntityModelFragment = sb.ToString();
				ec.SubmitChanges();
			}
		}

		/// <summary>
		/// The service container exposes the workflow engine to the designer host, which is bound
		/// to the current HTTP context and the component query.
		/// </summary>
		private ModelInfo GetModelInfo( string componentQuery, string compatibility )
		{
			var serviceContainer = new ServiceContainer();
			serviceContainer.AddService( typeof( IWorkflowEngine ), WorkflowRuntime.Engine );

			var host = new ComponentDesignerHost( HttpContext.Current, componentQuery, serviceContainer );

			var inspectors = new List<IDesigntimeEntityModelInspector>();
			inspectors.Add( new UIGenerationEntityModelInspector() );


			// Casting the designer's component to EntityDataModel throws if the component is of
			// another type.
			var entityModelFactory = new DesigntimeEntityModelFactory( (EntityDataModel)host.Designer.Component, inspectors, host );
			// The compatibility string chooses the metadata provider, and with it which generators
			// are known.
			return new ModelInfo
			{
				EntityModelFactory = entityModelFactory,
				Host = host,
				UIModel = ModelUIBuilder.Create( entityModelFactory, UIGenerationMetadataProviderFactory.GetProvider( compatibility ) )
			};
		}


		/// <summary>
		/// Bundles the objects that one request needs, so that PersistChanges can reach the host
		/// and factory that built the UI model.
		/// </summary>
		private class ModelInfo
		{
			internal ModelUIBuilder UIModel
			{
				get;
				set;
			}

			internal ComponentDesignerHost Host
			{
				get;
				set;
			}

			internal DesigntimeEntityModelFactory EntityModelFactory
			{
				get;
				set;
			}
		}
	}
}
