/*
 * Holds a user's start page, given as both an id and a URL; outside the assembly the values can
 * only be read.
 */
using System;

namespace SelleZo.Sequence.Obs {
    [Serializable]
    public sealed class UserPreferences {
        public UserPreferences(short startPageId, string startPageUrl) {
            this.StartPageId = startPageId;
            this.StartPageUrl = startPageUrl;
        }

        internal UserPreferences() {
        }

        public short StartPageId { get; internal set; }

        public string StartPageUrl { get; internal set; }
    }
}
