/*
 * Tree view that lists the functions of a configurable type and always allows complex types to be
 * selected. The functions type is kept in view state as an assembly-qualified name and is cached
 * in a field after the first lookup. PopulateRootNode passes it to a
 * RuntimeFuncsExpressionTreeDesigner, which fills a root node with empty name and value attached
 * to this view's Nodes.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Expressions;

namespace SelleZo.Sequence.Design.Web.UI.Expressions
{
    public class ExpressionFuncsTreeView : ExpressionTreeView
    {
        private Type funcsType;

        /// <summary>
        /// Returns true and drops assignments.
        /// </summary>
        public override bool AllowComplexTypeSelection
        {
            get
            {
                return true;
            }
            set
            {
                ;
            }
        }

        internal Type FunctionsTreeObjectType
        {
            get
            {
                // Falls back to RuntimeFuncs when no name is stored; if Type.GetType cannot
                // resolve a stored name, the field stays null and the lookup repeats on the next
                // read.
                if (funcsType == null)
                {
                    string typeName = ViewState.Get<string>("FunctionsTreeObjectType");
                    if (!String.IsNullOrEmpty(typeName))
                    {
                        funcsType = Type.GetType(typeName);
                    }
                    else
                    {
                        funcsType = typeof(SelleZo.Sequence.Expressions.RuntimeFuncs);
                    }
                }
                return funcsType;
            }
            set
            {
                if (value == null)
                {
                    ViewState.Set<string[]>("FunctionsTreeObjectType", null);
                    funcsType = null;
                }
                else
                {
                    ViewState.Set<string>("FunctionsTreeObjectType", value.AssemblyQualifiedName);
                    funcsType = value;
                }
            }
        }

        protected override void PopulateRootNode()
        {
            ExpressionTreeView.RootExpressionNode root = new ExpressionTreeView.RootExpressionNode(this, String.Empty, String.Empty, this.Nodes);
            RuntimeFuncsExpressionTreeDesigner runtimeFuncsDesigner = new RuntimeFuncsExpressionTreeDesigner(this.FunctionsTreeObjectType);
            runtimeFuncsDesigner.Populate(root, this, null, null, String.Empty);
        }
    }
}
