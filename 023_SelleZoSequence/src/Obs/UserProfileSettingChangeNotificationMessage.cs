/*
 * Carries a change to one user's profile setting as a data contract message: the action, the
 * user's id and the setting key. Only the three DataMember properties take part in data contract
 * serialization.
 */
using System.Runtime.Serialization;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Obs {
    [DataContract]
    public class UserProfileSettingChangeNotificationMessage : NotificationMessage {
        private UserProfileSettingChangeNotificationMessage() {
        }

        public UserProfileSettingChangeNotificationMessage(UserProfileSettingsChangeAction action, int userId, string profileSettingKey) {
            this.Action = action;
            this.UserId = userId;
            this.ProfileSettingsKey = profileSettingKey;
        }

        [DataMember]
        public UserProfileSettingsChangeAction Action { get; set; }
        [DataMember]
        public int UserId { get; set; }
        [DataMember]
        public string ProfileSettingsKey { get; set; }
    }
}
