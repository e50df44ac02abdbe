/*
 * Binds an entity property to a button, link button or image button by setting its text from the
 * formatted value. For an attachment property whose key is a non-empty Guid, it also makes a click
 * open a signed download link in a new browser window. SetValues reads the association key and
 * takes the URL format from the current DataManagerControl. CreatedSignedUrl then builds an
 * absolute URL from the request's scheme and host and signs its path and query. A link to a
 * non-public attachment also gets an expiry time. ExtractValues writes nothing back, so the button
 * only displays data.
 */
namespace SelleZo.Sequence.Web.UI.Adapters
{
    using System;
    using System.Collections;
    using System.Configuration;
    using System.Globalization;
    using System.Web.Configuration;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using SelleZo.Sequence.Data.Modeling;
    using SelleZo.Sequence.Linq;
    using SelleZo.Sequence.Runtime;
    using SelleZo.Sequence.Security.Signing;

    internal class ButtonControlAdapter : BindableControlAdapter<IButtonControl>
    {
        public ButtonControlAdapter(IButtonControl control)
            : base(control)
        {
        }

        /// <summary>
        /// Format template for OnClientClick. Doubled braces are literal braces for string.Format,
        /// and {0} receives the signed URL; the trailing "return false" stops the button's default
        /// postback.
        /// </summary>
        private const string _clientClickScript = "try{{window.open('{0}' , 'WFHyper', 'toolbar=yes,location=no,directories=no,status=no,menubar=no,scrollbars=yes,resizable=yes,copyhistory=no,width=640,height=480,left=0,top=0');}}catch(e){{alert('Access to file is denied.')}} return false;";

        /// <summary>
        /// Minutes that a link to a non-public attachment stays valid. As a static readonly field
        /// it is read once, when the type is first used, so later changes to the app setting are
        /// not seen by the running process.
        /// </summary>
        private static readonly int attachmentUrlMinutesToExpiration = GetAttachmentExpirationFromConfiguration();

        protected internal override void SetValues(EntityProperty property, BindingContext bindingContext)
        {
            if (property.TypeKind == EntityTypeKind.Attachment)
            {
                // Only the first key member of the association is used. A null value maps to
                // Guid.Empty, and then no link is added; a non-null value that isn't a Guid makes
                // the cast throw.
                var objKeyId = this.GetValue(property.Association.KeyMembers[0], bindingContext);
                var fileId = objKeyId != null ? (Guid)objKeyId : Guid.Empty;
                if (fileId != Guid.Empty)
                {
                    var dataManager = DataManagerControl.GetCurrent(this.ControlInternal);
                    // With no data manager or no URL format string, the button gets only its text.
                    if (dataManager != null && !string.IsNullOrEmpty(dataManager.AttachmentUrlFormatString))
                    {
                        var linkButton = this.Control as LinkButton;
                        var imageButton = this.Control as ImageButton;
                        var button = this.Control as Button;
                        // Expiry is added only for attachments whose visibility isn't Public;
                        // public links are signed with no expiry time set.
                        var addExpirationUrl = property.Association.AttachmentVisibility != EntityVisibilityKind.Public;
                        // All three control kinds get the same two changes, an attachmentId
                        // attribute holding the Guid in "D" format (hyphenated, no braces) and the
                        // click script; any other IButtonControl gets only its text.
                        if (linkButton != null)
                        {
                            linkButton.Attributes["attachmentId"] = fileId.ToString("D");
                            linkButton.OnClientClick = $"{string.Format(CultureInfo.InvariantCulture, _clientClickScript, CreatedSignedUrl(fileId, dataManager, addExpirationUrl))}";
                        }
                        else if (imageButton != null)
                        {
                            imageButton.Attributes["attachmentId"] = fileId.ToString("D");
                            imageButton.OnClientClick = $"{string.Format(CultureInfo.InvariantCulture, _clientClickScript, CreatedSignedUrl(fileId, dataManager, addExpirationUrl))}";
                        }
                        else if (button != null)
                        {
                            button.Attributes["attachmentId"] = fileId.ToString("D");
                            button.OnClientClick = $"{string.Format(CultureInfo.InvariantCulture, _clientClickScript, CreatedSignedUrl(fileId, dataManager, addExpirationUrl))}";
                        }
                    }
                }
            }

            // Runs in every case: for non-attachment properties, for attachments with no file, and
            // after a link has been set.
            this.Control.Text = GetFormattedValue(property, bindingContext);
        }

        /// <summary>
        /// Deliberately empty, so a button contributes no value to the extracted dictionary.
        /// </summary>
        protected internal override void ExtractValues(IDictionary dictionary, EntityProperty property, BindingContext bindingContext)
        {
        }

        private string CreatedSignedUrl(Guid attachmentId, DataManagerControl dm, bool addExpiration)
        {
            var rawUrl = ((Control)this.Control).Page.Request.Url.GetLeftPart(UriPartial.Authority) +
                string.Format(CultureInfo.InvariantCulture, dm.AttachmentUrlFormatString, attachmentId);

            var signedUrlBuilder = new SignedUriBuilder(
                new Uri(rawUrl),
                SignedUriKey.Create());
            if (addExpiration)
            {
                // The expiry is measured from the workflow engine's clock, not the web server's,
                // so with the default of 180 minutes the link expires three hours after the engine
                // time.
                signedUrlBuilder.ExpiryTime = WorkflowRuntime.Engine.GetEngineTime().AddMinutes(attachmentUrlMinutesToExpiration);
            }

            // Both the path and the query are included in the signature.
            signedUrlBuilder.SigningComponents = SignedUriComponents.Path | SignedUriComponents.Query;

            return signedUrlBuilder.Uri.ToString();
        }

        /// <summary>
        /// Reads the expiration in minutes from app settings. A missing key or a value that
        /// int.TryParse rejects falls back to 180; a parsed value such as "60" is used as is,
        /// including zero or a negative number.
        /// </summary>
        private static int GetAttachmentExpirationFromConfiguration()
        {
            int value;
            var key = ConfigurationManager.AppSettings["SelleZo.Sequence.Forms.AttachmentLinkExpiration"];
            if (key != null)
            {
                if (int.TryParse(
                    key,
                    out value))
                    return value;
            }

            return 180;
        }
    }
}
