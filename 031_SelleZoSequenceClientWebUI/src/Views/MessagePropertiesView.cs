/*
 * Marked obsolete; adds only IMessagePropertiesUIView to ActivityPropertiesView.
 */
using System;

namespace SelleZo.Sequence.Client.Web.UI.Views
{
    [Obsolete]
    public class MessagePropertiesView : ActivityPropertiesView,SelleZo.Sequence.Client.Views.IMessagePropertiesUIView
    {
    }
}
