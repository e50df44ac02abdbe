/*
 * Carries a date picker's date before and after a change, each nullable for no date and both fixed
 * when the arguments are constructed.
 */
using System;

namespace SelleZo.Rad.Web.UI.Calendar
{
    /// <summary>The date a date picker holds has changed.</summary>
    public class SelectedDateChangedEventArgs : EventArgs
    {
        public SelectedDateChangedEventArgs(DateTime? oldDate, DateTime? newDate)
        {
            OldDate = oldDate;
            NewDate = newDate;
        }

        public DateTime? OldDate { get; private set; }

        public DateTime? NewDate { get; private set; }
    }
}
