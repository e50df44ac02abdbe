/*
 * Defines a deprecated recipient whose Expression is only an alias for the Field property. Reads
 * and writes through either name go to the same stored "Field" value.
 */
namespace SelleZo.Sequence.Messaging
{
    using System;
    using SelleZo.Sequence.ComponentModel;
    using SelleZo.Sequence.Expressions;
    using SelleZo.Sequence.Messaging.Serializer;
    using SelleZo.Sequence.Runtime;

    [Serializable, Obsolete("Use ExpressionDepartmentRecipient or ExpressioUserRecipient instead.")]
    [RecipientEditor("SelleZo.Sequence.Design.Web.UI.Messaging.Editors.Generators.FieldRecipientEditorFactory, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    public class FieldRecipient : ExpressionUserRecipient
    {
        /// <summary>
        /// Both accessors forward to Field, so any code that evaluates Expression uses the stored
        /// Field value.
        /// </summary>
        public override SqExpression Expression
        {
            get
            {
                return this.Field;
            }
            set
            {
                this.Field = value;
            }
        }

        /// <summary>
        /// The required-expression validation is attached here rather than to Expression.
        /// </summary>
        [ExpressionValidation(IsRequired = true)]
        public SqExpression Field
        {
            get { return this.Get<SqExpression>("Field"); }
            set { this.Set("Field", value); }
        }

        public override string RecipientTypeDisplayName
        {
            get
            {
                return "Field";
            }
        }
    }
}
