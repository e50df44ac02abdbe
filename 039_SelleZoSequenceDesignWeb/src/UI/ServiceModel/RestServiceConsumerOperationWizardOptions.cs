/*
 * Describes how the operation wizard dialog is opened, and carries its parameters in a query
 * string. The public constructor is used on the opener side: it fixes the dialog URL and its size.
 * The internal constructor rebuilds the options from an existing query inside the dialog page.
 * Each property reads or writes one query-string key. Flags are stored as "1", and the setters
 * remove a key instead of storing an empty value.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Design.Web.UI.ServiceModel
{
    public class RestServiceConsumerOperationWizardOptions : ShowModalDialogOptions
    {
        /// <summary>
        /// The opener writes these parameter names and the dialog page reads them, so renaming a
        /// value changes both sides at once.
        /// </summary>
        public const String IsNewKey = "isNew";
        public const String NameKey = "opName";
        public const String HttpOpKey = "httpOp";
        public const String ResponseTypeKey = "respType";
        public const String RequestTypeKey = "reqType";
        public const String ResponseFormatKey = "respFormat";
        public const String RequestFormatKey = "reqFormat";
        public const String UriTemplateKey = "uriTemplate";
        public const String IndexKey = "index";

        /// <summary>
        /// Used by the wizard page with Request.Url.Query to read back the values the opener wrote.
        /// </summary>
        internal RestServiceConsumerOperationWizardOptions(Control owner, String query)
          : base(owner, query)
        {
        }

        /// <summary>
        /// The URL is rooted at the application ("~"). The dialog is a fixed 800 by 615 pixels,
        /// with no scrolling and no status bar.
        /// </summary>
        public RestServiceConsumerOperationWizardOptions(Control owner)
          : base(owner)
        {
            Url = "~/Web/UI/ServiceModel/RestServiceConsumerOperationWizard.aspx";
            Width = System.Web.UI.WebControls.Unit.Pixel(800);
            Height = System.Web.UI.WebControls.Unit.Pixel(615);
            Scrollable = false;
            ShowStatusBar = false;
        }

        public int Index
        {
            get
            {
                // A new operation has no position yet, so it reports -1 without reading the query.
                // Otherwise Int32.Parse throws unless the stored value is a whole number.
                if(IsNew)
                    return -1;
                return Int32.Parse(QueryString[IndexKey]);
            }
            set{}
        }

        public Boolean IsNew
        {
            get
            {
                // Only the exact text "1" counts as new. For example, "true" or "0" both read as
                // false.
                return QueryString[IsNewKey] == "1";
            }
            set
            {
                // False removes the key instead of writing "0", so the query for an existing
                // operation carries no flag at all.
                if (value)
                    QueryString[IsNewKey] = "1";
                else
                    QueryString.Remove(IsNewKey);
            }
        }

        public String OperationName
        {
            get
            {

                // The wizard page uses this name to tell the editor which operation to open.
                return QueryString[NameKey];
            }
            set
            {
                // Null and "" both remove the key, so a name set to "" does not read back as "".
                if (String.IsNullOrEmpty(value))
                    QueryString.Remove(NameKey);
                else
                    QueryString[NameKey] = value;
            }
        }

        public String HttpMethod
        {
            get
            {
                return QueryString[HttpOpKey];
            }
            set
            {
                if (String.IsNullOrEmpty(value))
                    QueryString.Remove(HttpOpKey);
                else
                    QueryString[HttpOpKey] = value;
            }
        }

        public String ResponseType
        {
            get
            {
                return QueryString[ResponseTypeKey];
            }
            set
            {
                if (String.IsNullOrEmpty(value))
                    QueryString.Remove(ResponseTypeKey);
                else
                    QueryString[ResponseTypeKey] = value;
            }
        }

        public String RequestType
        {
            get
            {
                return QueryString[RequestTypeKey];
            }
            set
            {
                if (String.IsNullOrEmpty(value))
                    QueryString.Remove(RequestTypeKey);
                else
                    QueryString[RequestTypeKey] = value;
            }
        }

        public String ResponseFormat
        {
            get
            {
                return QueryString[ResponseFormatKey];
            }
            set
            {
                if (String.IsNullOrEmpty(value))
                    QueryString.Remove(ResponseFormatKey);
                else
                    QueryString[ResponseFormatKey] = value;
            }
        }

        public String RequestFormat
        {
            get
            {
                return QueryString[RequestFormatKey];
            }
            set
            {
                if (String.IsNullOrEmpty(value))
                    QueryString.Remove(RequestFormatKey);
                else
                    QueryString[RequestFormatKey] = value;
            }
        }

        public String UriTemplate
        {
            get
            {
                return QueryString[UriTemplateKey];
            }
            set
            {
                if (String.IsNullOrEmpty(value))
                    QueryString.Remove(UriTemplateKey);
                else
                    QueryString[UriTemplateKey] = value;
            }
        }
    }
}
