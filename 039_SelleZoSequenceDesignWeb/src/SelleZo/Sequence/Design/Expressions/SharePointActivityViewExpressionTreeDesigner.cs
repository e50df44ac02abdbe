/*
 * Lists the columns described by a SharePoint activity's source schema. PopulateData resolves the
 * activity as a SharePointActivityBase, parses its SourceSchema XML through a reader from
 * XmlReaderUtil, and adds one data field node for each child of the document element. Each node is
 * named by the child's "name" attribute and nodes keep document order. Activities of other types
 * add nothing, and "Fields" is removed from the metadata list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Activities.SharePoint;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Expressions;
using System.Xml;
using SelleZo.Sequence.Utility;
using System.Diagnostics;
using System.IO;

namespace SelleZo.Sequence.Design.Expressions
{
    public class SharePointActivityViewExpressionTreeDesigner : DataBoundActivityExpressionTreeDesigner
    {
        protected override void PopulateData(IExpressionTreeNode parent, IExpressionTreeView tree, Expression expression, SqExpressionInfo info, string parentExpression)
        {
            SharePointActivityBase activity = tree.ParseContext.Scope.Find(expression, typeof(Activity)) as SharePointActivityBase;

            if (activity != null)
            {
                string sharePointSchema = activity.SourceSchema;

                XmlDocument xmlDoc = new XmlDocument();
                // SourceSchema must hold well-formed XML, because Load throws an XmlException
                // otherwise.
                using (XmlReader reader = XmlReaderUtil.CreateSafeXmlReader(new StringReader(sharePointSchema)))
                {
                    xmlDoc.Load(reader);
                }

                // Enumerating the document element yields its child nodes. Each child must carry a
                // "name" attribute, since the lookup below has no fallback.
                foreach (XmlNode node in xmlDoc.DocumentElement)
                {
                    string columnName = node.Attributes["name"].Value;

                    IExpressionTreeNode colNode = tree.Factory.CreateDataFieldNode(columnName);
                    colNode.Text = columnName;
                    // With parent expression P and column Title, this gives P["Title"], with
                    // embedded quotes doubled.
                    colNode.Expression = parentExpression + "[\"" + FixName(columnName) + "\"]";
                    parent.AddChildNode(colNode);
                }
            }
        }

        protected override IEnumerable<MemberInfo> EnumerateMetadataProperties(ActivityView view)
        {
            return base.EnumerateMetadataProperties(view).Where(m => m.Name != "Fields");
        }

        private string FixName(string columnName)
        {
            return columnName.Replace("\"", "\"\"");
        }
    }
}
