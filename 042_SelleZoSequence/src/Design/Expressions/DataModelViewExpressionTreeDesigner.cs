/*
 * Adds tree nodes for the SQL queries of the entity data model that the parse scope ties to an
 * expression. Populate hands off to PopulateModel, which takes the model's default entity model
 * and lists its default container without a prefix. It then lists each imported container whose
 * import attribute has an alias, prefixing the node text and the query reference. Each node's
 * expression is the parent expression plus a .Query("...") call, and its children load on demand.
 */
using System;
using System.Linq.Expressions;
using System.Web.UI;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.DataAnnotations;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Expressions.Parsing;
using SelleZo.Sequence.Forms.Web.UI;
using SelleZo.Sequence.SqServer;

namespace SelleZo.Sequence.Design.Expressions
{
	/// <summary>
	/// Represents an expression tree designer used to display a datamodel view.
	/// </summary>
	public class DataModelViewExpressionTreeDesigner : IExpressionTreeDesigner
	{
		public void Populate(IExpressionTreeNode parent, IExpressionTreeView tree, Expression expression, SqExpressionInfo info, string parentExpression)
		{
			PopulateModel(parent, tree, expression, info, parentExpression);
		}

		private void PopulateModel(IExpressionTreeNode parent, IExpressionTreeView tree, Expression expression, SqExpressionInfo info, string parentExpression)
		{
			// The scope lookup yields null when no EntityDataModel is tied to this expression, and
			// then nothing is added.
			EntityDataModel dataModel = tree.ParseContext.Scope.Find(expression, typeof(EntityDataModel)) as EntityDataModel;

			if (dataModel != null)
			{
				EntityModel dataModelForProcess = dataModel.GetDefaultEntityModel();
				// Without a default entity model no queries are listed, not even imported ones.
				if (dataModelForProcess == null)
					return;
				// Default container queries get empty prefixes, so a query Orders shows as Orders
				// and is referenced as Query("Orders").
				PopulateContainer(parent, tree, parentExpression, dataModelForProcess.DefaultContainer, string.Empty, string.Empty);
				foreach (EntityImportAttribute import in dataModelForProcess.ContextType.GetCustomAttributes(typeof(EntityImportAttribute), true))
				{
					// Imports without an alias are skipped, since their container is looked up by
					// the alias.
					if (!string.IsNullOrEmpty(import.Alias))
					{
						// Example: alias Crm gives the container key ref:Crm, the text prefix Crm/
						// and the reference ref:Crm/Orders.
						string alias = "ref:" + import.Alias;
						string scope = import.Alias;

						EntityContainer container = dataModelForProcess.GetContainer((EntityNamespace)alias);
						if (container != null)
						{
							PopulateContainer(parent, tree, parentExpression, container, alias + "/", scope + "/");
						}
					}
				}
			}
		}

		private void PopulateContainer(IExpressionTreeNode parent, IExpressionTreeView tree, string parentExpression, EntityContainer container, string ns, string nsText)
		{
			foreach (EntityQuery query in container.Queries)
			{
				// Only queries of the SqlQuery kind become nodes; all other kinds are left out.
				if (query.TypeKind == EntityQueryTypeKind.SqlQuery)
				{
					string name = query.Name.LocalName;
					IExpressionTreeNode node = tree.Factory.CreateEntityQueryNode(query, parentExpression);
					node.Text = nsText + name;
					node.Expression = parentExpression + ".Query(\"" + FixMemberName(ns + name) + "\")";
					node.PopulateOnDemand = true;
					parent.AddChildNode(node);
				}
			}
		}

		/// <summary>
		/// Doubles each double quote, so a"b is written as a""b inside the quoted query name.
		/// </summary>
		private string FixMemberName(string memberName) => memberName.Replace("\"", "\"\"");
	}
}
