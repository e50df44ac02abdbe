/*
 * Calculated boolean columns that compare a record's DueDate with today's local date.
 */
using System;
using System.ComponentModel;
using SelleZo.Sequence.Flowtime.Services.Utility;

namespace SelleZo.Sequence.Flowtime.Services.Views.Messages
{
    class OverDueColumn : ICalculatorColumn
    {
        public object CalculateValue(ICustomTypeDescriptor record)
        {
            DateTime dueDate = ComponentModelUtil.GetValue<DateTime>(record, "DueDate");

            // Only dates are compared, so time of day is ignored: a due date of yesterday at 23:59
            // counts as overdue, and today at 00:01 counts as due today, not overdue.
            return dueDate.Date < DateTime.Now.Date;
        }
    }

    class DueTodayColumn : ICalculatorColumn
    {
        public object CalculateValue(ICustomTypeDescriptor record)
        {
            DateTime dueDate = ComponentModelUtil.GetValue<DateTime>(record, "DueDate");

            return dueDate.Date == DateTime.Now.Date;
        }
    }
}
