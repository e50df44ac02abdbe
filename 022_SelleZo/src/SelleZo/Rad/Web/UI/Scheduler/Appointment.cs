using System;
using System.Collections.ObjectModel;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>An appointment of a scheduler: its ID, start, end and subject.</summary>
    public class Appointment
    {
        public Appointment()
        {
        }

        public Appointment(object id, DateTime start, DateTime end, string subject)
        {
            ID = id;
            Start = start;
            End = end;
            Subject = subject;
        }

        public object ID { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public string Subject { get; set; }
        public string Description { get; set; }

        /// <summary>The scheduler the appointment belongs to.</summary>
        public RadScheduler Owner { get; set; }
    }

    /// <summary>The appointments of a scheduler; an appointment added to them belongs to it.</summary>
    public class AppointmentCollection : Collection<Appointment>
    {
        private readonly RadScheduler owner;

        public AppointmentCollection(RadScheduler owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, Appointment item)
        {
            item.Owner = owner;
            base.InsertItem(index, item);
        }
    }
}
