/*
 * Holds one choice's text, value and default flag; it is serializable so lists of choices can be
 * stored in ViewState.
 */
using System;

namespace SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.List
{
    [Serializable]
    public class OptionItem
    {
        public string Text { get; set; }
        public string Value { get; set; }
        public bool Selected { get; set; }
    }
}
