using System.Collections.Generic;
using System.Globalization;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;
using System;

namespace SelleZo.Sequence.Obs {
    /// <summary>
    /// Represents a view of the <see cref="User"/> or the <see cref="GuestUser"/> object.
    /// </summary>
    /// <remarks>
    /// Extended properties are set through the Sequence builder and can be used by
    /// a ExpressionMember inside a DataBlock. Extended properties are hidden 
    /// and cannot be accessed through the ExpressionEditor.
    /// </remarks>
    public class UserView {
        /// <summary>
        /// The wrapped user; the view only reads through it and holds no state of its own.
        /// </summary>
        private IUserInfo owner;

        /// <summary>
        /// Initializes a new instance of the <see cref="UserView"/> class.
        /// </summary>
        /// <param name="owner">The owner, which instantiated this object.</param>
        public UserView(IUserInfo owner) {
            this.owner = owner;
        }
        /// <summary>
        /// Gets the user's identification number.
        /// </summary>
        /// <value>
        /// The user id.
        /// </value>
        public int UserId {
            get { return owner.UserId; }
        }
        /// <summary>
        /// Gets the unique user login name.
        /// </summary>
        /// <value>
        /// The login name.
        /// </value>
        public string UserName {
            get { return owner.UserName; }
        }
        /// <summary>
        /// Gets the Active Directory domain, which this user belongs to.
        /// </summary>
        /// <value>
        /// The Active Directory domain.
        /// </value>
        public string Domain {
            get { return owner.Domain; }
        }

        /// <summary>
        /// Gets the users first name.
        /// </summary>
        /// <value>
        /// The first name.
        /// </value>
        public string FirstName {
            get { return owner.FirstName; }
        }
        /// <summary>
        /// Gets the user's last name.
        /// </summary>
        /// <value>
        /// The last name.
        /// </value>
        public string LastName {
            get { return owner.LastName; }
        }
        /// <summary>
        /// Gets the display name.
        /// </summary>
        /// <value>
        /// The display name.
        /// </value>
        public string DisplayName {
            get { return owner.DisplayName; }
        }
        /// <summary>
        /// Gets the user email address.
        /// </summary>
        /// <value>
        /// The email address.
        /// </value>
        public string Email {
            get { return owner.Email; }
        }
        /// <summary>
        /// Gets the user's date format.
        /// </summary>
        /// <value>
        /// The date format.
        /// </value>
        public string DateFormat {
            get { return owner.DateFormat; }
        }
        /// <summary>
        /// Gets the identifier for work day calendar associated with the user.
        /// </summary>
        /// <value>
        /// The calendar identifier.
        /// </value>
        public Guid CalendarId {
            get { return owner.CalendarId; }
        }
        /// <summary>
        /// Gets the work day calendar associated with the user
        /// </summary>
        /// <value>
        /// The calendar.
        /// </value>
        public Calendar Calendar {
            get {
                // Resolved through the global runtime engine on every read rather than cached.
                return BusinessCalendar.GetCalendar(owner.CalendarId, WorkflowRuntime.Engine);
            }
        }
        /// <summary>
        /// Gets the culture name.
        /// </summary>
        /// <value>
        /// The name of the culture.
        /// </value>
        public string CultureName {
            // Throws if the owner has no culture set.
            get { return owner.Culture.Name; }
        }
        /// <summary>
        /// Gets the culture.
        /// </summary>
        /// <value>
        /// The culture.
        /// </value>
        public CultureInfo Culture {
            get { return owner.Culture; }
        }
        /// <summary>
        /// Gets the time zone id.
        /// </summary>
        /// <value>
        /// The time zone id.
        /// </value>
        public string TimeZoneId {
            // Throws if the owner has no time zone set.
            get { return owner.TimeZone.Id; }
        }
        /// <summary>
        /// Gets the time zone.
        /// </summary>
        /// <value>
        /// The time zone.
        /// </value>
        public TimeZoneInfo TimeZone {
            get { return owner.TimeZone; }
        }

        /// <summary>
        /// Gets the extended properties.
        /// </summary>
        /// <value>
        /// The extended properties.
        /// </value>
        [ExpressionTreeHidden]
        public IDictionary<string, object> ExtendedProperties 
        {
            get {
                // Extended properties exist only on a full User; any other owner, such as a guest,
                // yields null instead of an empty dictionary.
                User user = this.Owner as User;
                if (user != null) {
                    // Returned read-only so a view cannot change the user's properties.
                    return user.ExtendedProperties.AsReadOnly();
                } else {
                    return null;
                }
            }
        }

        /// <summary>
        /// Gets the owner.
        /// </summary>
        /// <value>
        /// The owner.
        /// </value>
        internal IUserInfo Owner {
            get { return owner; }
        }
        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// The display name.
        /// </returns>
        public override string ToString() {
            return DisplayName;
        }
    }
}
