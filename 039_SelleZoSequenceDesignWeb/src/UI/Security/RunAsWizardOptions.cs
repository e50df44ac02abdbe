/*
 * Holds the credential dialog's settings as query string values: whether the credential is new,
 * its type name, and Value read back as a credential Id. The constructor that takes only the owner
 * sets the RunAsWizard URL and a default size of 350 by 400 pixels, which callers may then
 * override.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Security.UI;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Design.Web.UI.Security
{
    public class RunAsWizardOptions : ShowModalDialogOptions
    {
        public const string IsNewKey = "isNew";
        public const string TypeKey = "type";

        public RunAsWizardOptions(Control owner, string query)
            : base(owner, query)
        {
        }

        public RunAsWizardOptions(Control owner)
            : base(owner)
        {
            Url = "~/Web/UI/Security/RunAsWizard.aspx";
            Width = Unit.Pixel(350);
            Height = Unit.Pixel(400);
            Scrollable = false;
            ShowStatusBar = false;
            ShowStatusBar = false;
        }

        public Guid CredentialDefinitionId
        {
            get
            {
                GuidUtil.TryParse(Value, out var guid);
                return guid;
            }
        }

        public string Type
        {
            get
            {
                return QueryString[TypeKey];
            }
            set
            {
                // A null or empty value removes the key, so this setter never leaves an empty type
                // in the query.
                if (!string.IsNullOrEmpty(value))
                    QueryString[TypeKey] = value;
                else
                    QueryString.Remove(TypeKey);
            }
        }

        public bool IsNew
        {
            get
            {
                // Only the exact text 1 reads as true. A missing key or any other value, such as
                // true, reads as false.
                return (QueryString[IsNewKey] == "1");
            }
            set
            {
                if (value)
                    QueryString[IsNewKey] = "1";
                else
                    QueryString.Remove(IsNewKey);
            }
        }
    }
}
