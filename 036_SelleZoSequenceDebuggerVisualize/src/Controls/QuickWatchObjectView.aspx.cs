/*
 * Declares two serializable kinds of object view message: information and error.
 */
using System;

namespace SelleZo.Sequence.DebuggerVisualizers.Web.UI.Controls
{
    [Serializable]
    public enum QuickWatchObjectViewMessageType
    {
        Information,
        Error
    }
}
