/*
 * Kinds of nodes in the expression tree, with Unknown as the default value 0.
 */
namespace SelleZo.Sequence.Design.Web.UI.Expressions
{
    public enum ExpressionTreeNodeType
    {
        Unknown,
        WorkflowProperties,
        Activity,
        ActivityProperties,
        DataField,
        FormField,
        ObjectMember,
        ObjectType,
        DataSource,
        EntityQuery,
        EntityProperty
    }
}
