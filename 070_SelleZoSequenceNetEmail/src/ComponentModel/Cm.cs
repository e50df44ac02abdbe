/*
 * Holds the assembly-qualified type names of design-time classes as string constants. Designer
 * attributes, such as those on EmailActivity and EmailActivityView, take these names so the
 * designer types are resolved by name only when requested.
 */
namespace SelleZo.Sequence.Net.Email.ComponentModel
{

    static class Cm
    {
        /// <summary>
        /// Each name carries a version, culture and public key token. These must match the deployed
        /// design assembly exactly, or resolving the strongly named type fails.
        /// </summary>
        internal const string EmailActivityDesigner                = "SelleZo.Sequence.Net.Email.Design.Web.UI.Activities.EmailActivityDesigner, SelleZo.Sequence.Net.Email.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        /// <summary>
        /// This entry points at the shared sequence design assembly rather than the email design
        /// assembly. EmailActivityView uses it as the designer base type for its expression tree
        /// designer.
        /// </summary>
        internal const string RuntimeExpressionTreeDesigner        = "SelleZo.Sequence.Design.Expressions.IExpressionTreeDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        internal const string EmailTemplateExpressionPropertiesTreeDesigner = "SelleZo.Sequence.Net.Email.Design.Expressions.EmailTemplateExpressionPropertiesTreeDesigner, SelleZo.Sequence.Net.Email.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        internal const string SMTPConnectionWebUITypeEditor        = "SelleZo.Sequence.Net.Email.Design.Web.UI.Editors.SMTPConnectionWebUITypeEditor, SelleZo.Sequence.Net.Email.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        internal const string EmailMessageWebUITypeEditor          = "SelleZo.Sequence.Net.Email.Design.Web.UI.Editors.EmailMessageWebUITypeEditor, SelleZo.Sequence.Net.Email.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        internal const string EmailActivityExpressionTreeDesigner  = "SelleZo.Sequence.Net.Email.Design.Expressions.EmailActivityExpressionTreeDesigner, SelleZo.Sequence.Net.Email.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
    }
}
