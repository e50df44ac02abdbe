namespace SelleZo.Sequence.Activities.SharePoint
{
    /// <summary>
    /// The list item events a SharePoint listener connection receives; the values are SharePoint's
    /// own event receiver type numbers, which the metadata reader service passes on to the list
    /// (synchronous events end in -ing, the ones raised after the change in -ed).
    /// </summary>
    public enum EventReceiverType
    {
        ItemAdding = 1,
        ItemUpdating = 2,
        ItemDeleting = 3,
        ItemCheckingIn = 4,
        ItemCheckingOut = 5,
        ItemUncheckingOut = 6,
        ItemAttachmentAdding = 7,
        ItemAttachmentDeleting = 8,
        ItemFileMoving = 9,
        ItemAdded = 10001,
        ItemUpdated = 10002,
        ItemDeleted = 10003,
        ItemCheckedIn = 10004,
        ItemCheckedOut = 10005,
        ItemUncheckedOut = 10006,
        ItemAttachmentAdded = 10007,
        ItemAttachmentDeleted = 10008,
        ItemFileMoved = 10009,
        ItemFileConverted = 10010
    }
}
