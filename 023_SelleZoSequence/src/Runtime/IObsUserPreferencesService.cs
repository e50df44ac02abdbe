/*
 * Declares the setting of a culture and set, get and remove for string profile settings by key. No
 * call takes a user id.
 */
namespace SelleZo.Sequence.Runtime
{
    using SelleZo.Sequence.Obs;
    using SelleZo.Sequence.Utility;

    public interface IObsUserPreferencesService
    {
        void SetUserCulture(string culture);
        void SetUserProfileSettings(string key, string value);
        string GetUserProfileSettings(string key);
        void RemoveUserProfileSettings(string key);
    }
}
