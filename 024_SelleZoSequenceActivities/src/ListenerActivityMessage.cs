/*
 * A message type that reports no support for popups, dynamic settings or recipient restrictions
 * and keeps Enabled in its property store under the key "Enabled".
 */
using System;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Messaging;

namespace SelleZo.Sequence.Activities
{
    [ValidationProvider(typeof(ListenerActivityMessageValidationProvider))]
    [ValidationSource(SourceName = "Allow Message")]
    [Serializable]
    internal class ListenerActivityMessage : Message
    {
        /// <summary>
        /// These three capability flags are fixed at false and have no setter.
        /// </summary>
        public override bool SupportsPopup
        {
            get { return false; }
        }

        public override bool SupportsDynamicSettings
        {
            get { return false; }
        }

        public override bool SupportsRecipientsRestriction
        {
            get { return false; }
        }

        public override bool Enabled
        {
            get { return Get<bool>("Enabled"); }
            set { Set("Enabled", value); }
        }
    }
}
