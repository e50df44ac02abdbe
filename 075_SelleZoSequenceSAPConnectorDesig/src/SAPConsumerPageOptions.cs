/*
 * Modal dialog options for the consumer editor's dialogs. DefinitionId is kept in the dialog's
 * query string under "defId", so setting it changes the URL the dialog opens.
 */
using System.Web.UI;
using SelleZo.Sequence.Design.Web.UI;
namespace SelleZo.Sequence.SAPConnector.Design.Web.UI.SAP
{
    internal class SAPConsumerPageOptions : ShowModalDialogOptions
    {
        internal const string DefinitionIdIdKey = "defId";

        internal SAPConsumerPageOptions(Control owner, string query)
            : base(owner, query)
        {

        }
        internal SAPConsumerPageOptions(Control owner)
            : base(owner)
        {

        }

        internal string DefinitionId
        {
            get { return this.QueryString[DefinitionIdIdKey]; }
            set { this.QueryString[DefinitionIdIdKey] = value; }
        }
    }
}
