/*
 * Carries the consumer wizard's dialog options, which are read from and written to its query
 * string. The public constructor sets the page address and a fixed 560×615 dialog with no
 * scrolling and no status bar. The internal one parses an existing query.
 */
using System;
using SelleZo.Sequence.Utility;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Web.Services
{
    public class WsConsumerWizardOptions : ShowModalDialogOptions
    {
        public const String WebServiceConsumerDefinitionIdKey = "wsConsumerId";
        public const String IsNewKey = "isNew";

        internal WsConsumerWizardOptions(Control owner, String query)
            : base(owner, query)
        {
        }

        public WsConsumerWizardOptions(Control owner)
            : base(owner)
        {
            Url = "~/Web/UI/Web/Services/WsConsumerWizard.aspx";
            Width = Unit.Pixel(560);
            Height = Unit.Pixel(615);
            Scrollable = false;
            ShowStatusBar = false;
        }

        public Guid WebServiceConsumerDefinitionId
        {
            get
            {
                Guid id;
                // Reads the id from the inherited Value.
                GuidUtil.TryParse(Value, out id);

                return id;
            }
        }

        public Boolean IsNew
        {
            get { return QueryString[IsNewKey] == "1"; }
            set
            {
                // False removes the key instead of storing "0", so the getter treats a missing key
                // as false.
                if (value)
                    QueryString[IsNewKey] = "1";
                else
                    QueryString.Remove(IsNewKey);
            }
        }
    }
}
