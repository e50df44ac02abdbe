using System;
using SelleZo.Sequence.Utility;
using System.Web.UI;

namespace SelleZo.Sequence.Design.Web.UI.Web.Services
{
    /// <summary>
    /// The arguments of the web service listener wizard, read from its query string: the listener
    /// edited (the dialog's value) or that a new one is made, as <see cref="WsConsumerWizardOptions"/>
    /// does for consumers.
    /// </summary>
    public class WsListenerWizardOptions : ShowModalDialogOptions
    {
        public const String IsNewKey = "isNew";

        internal WsListenerWizardOptions(Control owner, String query)
            : base(owner, query)
        {
        }

        public Guid WebServiceListenerDefinitionId
        {
            get
            {
                Guid id;
                GuidUtil.TryParse(Value, out id);

                return id;
            }
        }

        public Boolean IsNew
        {
            get { return QueryString[IsNewKey] == "1"; }
        }
    }
}
