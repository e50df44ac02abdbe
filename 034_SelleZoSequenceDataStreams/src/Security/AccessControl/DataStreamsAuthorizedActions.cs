/*
 * Declares the data-stream Read action. Its qualified name is built once from "Read" and the
 * data-stream component name. It is marked as a read-type authorized action, with display name,
 * category and description given by resource keys.
 */
namespace SelleZo.Sequence.DataStreams.Security.AccessControl
{
    using SelleZo.Sequence.Security.AccessControl;
    using SelleZo.Sequence.DataStreams.ComponentModel;

    public sealed class DataStreamsAuthorizedActions
    {
        private static readonly AuthorizedActionQualifiedName read =
            AuthorizedActionQualifiedName.Get(
                "Read",
                DataStreamAccessControlModuleExtensions.DataStreamComponentName);

        [AuthorizedAction(
            AuthorizationActionType.Read)]
        [RsDisplayName("CmDataStreamAuthorizedActionsReadDisplayName")]
        [RsCategory("CmDataStreamAuthorizedActionsGeneralCategory")]
        [RsDescription("CmDataStreamAuthorizedActionsReadDescription")]
        public static AuthorizedActionQualifiedName Read
        {
            get
            {
                return read;
            }
        }
    }
}
