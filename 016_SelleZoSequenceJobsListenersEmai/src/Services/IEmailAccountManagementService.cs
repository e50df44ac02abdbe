/*
 * Declares the two checks an account service offers: account validation and folder lookup.
 */
namespace SelleZo.Sequence.Jobs.Listeners.Email.Design.Services
{
    interface IEmailAccountManagementService
    {
        bool Validate();
        bool FolderExists(string folderPath);
    }
}
