using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Runtime;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace SelleZo.Sequence.Obs {
    /// <summary>
    /// Represents id of a minded user, provides read and write access to specific 
    /// user data.
    /// </summary>
    /// <remarks>
    /// This object represent a real user within ProcessXS, and as such it is used both at build time (i.e. 
    /// when this directory is initialized) and at run time to 
    /// read and/or modify information concerning  a user.
    /// <para />
    /// User objects could be returned by some methods of a <see cref="ObsService"/> object.
    /// <para />Extended properties are defined through the Sequence builder.
    /// </remarks>
    [Serializable]
    public sealed class User : Member, IUserInfo, IEqualityComparer<User>, ICloneable {
        /// <summary>
        /// Full directory user; built-in fields are readable and writable by name and extra fields
        /// go to extended properties.
        /// </summary>
        private UserPreferences userPreferences;
        private int userId;
        private string username;
        private string domain;
        private bool isAdministrator;
        private bool isDeveloper;
        private bool isActive;
        private string firstName;
        private string lastName;
        private CultureInfo culture;
        private Char resolution;
        private TimeZoneInfo timeZone;
        private double userGmt;
        private int title;
        private ObsImage picture;

        /// <summary>
        /// Preferences are required, which lets Clone copy them without a null check.
        /// </summary>
        internal User(int userId, UserPreferences userPreferences) {
            Utility.Guard.ArgumentNotNull("userPreferences", userPreferences);
            this.userId = userId;
            this.userPreferences = userPreferences;
        }


        /// <summary>
        /// Reading by name; unmatched names, including UserName and Email, go to the base indexer.
        /// </summary>
        public override object this[string name] {
            get {
                if (name.Equals("UserId", StringComparison.OrdinalIgnoreCase)) {
                    return this.UserId;
                } else if (name.Equals("Domain", StringComparison.OrdinalIgnoreCase)) {
                    return this.Domain;
                } else if (name.Equals("IsAdministrator", StringComparison.OrdinalIgnoreCase)) {
                    return this.IsAdministrator;
                } else if (name.Equals("IsDeveloper", StringComparison.OrdinalIgnoreCase)) {
                    return this.IsDeveloper;
                } else if (name.Equals("IsActive", StringComparison.OrdinalIgnoreCase)) {
                    return this.IsActive;
                } else if (name.Equals("DateFormat", StringComparison.OrdinalIgnoreCase)) {
                    return this.DateFormat;
                } else if (name.Equals("FirstName", StringComparison.OrdinalIgnoreCase)) {
                    return this.FirstName;
                } else if (name.Equals("LastName", StringComparison.OrdinalIgnoreCase)) {
                    return this.LastName;
                } else if (name.Equals("DisplayName", StringComparison.CurrentCulture)) {
                    return this.DisplayName;
                } else if (name.Equals("Culture", StringComparison.CurrentCulture)) {
                    return this.Culture;
                } else if (name.Equals("Resolution", StringComparison.CurrentCulture)) {
                    return this.Resolution;
                } else if (name.Equals("TimeZone", StringComparison.CurrentCulture)) {
                    return this.TimeZone;
                } else if (name.Equals("UserGmt", StringComparison.CurrentCulture)) {
                    return this.UserGmt;
                } else if (name.Equals("Ltr", StringComparison.CurrentCulture)) {
                    return this.Ltr;
                } else if (name.Equals("Title", StringComparison.CurrentCulture)) {
                    return this.Title;
                } else if (name.Equals("Picture", StringComparison.CurrentCulture)) {
                    return this.Picture;
                } else {
                    return base[name];
                }
            }
            set {
                // Writable names are assigned and then, unless rejected, also stored in extended
                // properties below.
                if (name.Equals("UserId", StringComparison.OrdinalIgnoreCase)) {
                    throw new ArgumentException("UserId is readonly","UserId");
                } else if (name.Equals("UserName", StringComparison.OrdinalIgnoreCase)) {
                    this.UserName = (string)value;
                } else if (name.Equals("Domain", StringComparison.OrdinalIgnoreCase)) {
                    this.Domain = (string)value;
                } else if (name.Equals("IsAdministrator", StringComparison.OrdinalIgnoreCase)) {
                    this.IsAdministrator = (bool)value;
                } else if (name.Equals("IsDeveloper", StringComparison.OrdinalIgnoreCase)) {
                    this.IsDeveloper = (bool)value;
                } else if (name.Equals("IsActive", StringComparison.OrdinalIgnoreCase)) {
                    this.IsActive = (bool)value;
                } else if (name.Equals("DateFormat", StringComparison.OrdinalIgnoreCase)) {
                    throw new ArgumentException("DateFormat is readonly", "DateFormat");
                } else if (name.Equals("FirstName", StringComparison.OrdinalIgnoreCase)) {
                    this.FirstName = (string)value;
                } else if (name.Equals("LastName", StringComparison.OrdinalIgnoreCase)) {
                    this.LastName = (string)value;
                } else if (name.Equals("DisplayName", StringComparison.OrdinalIgnoreCase)) {
                    // Writing DisplayName changes LastName, and DisplayName is computed as first
                    // name plus last name.
                    this.LastName = (string)value;
                } else if (name.Equals("Culture", StringComparison.OrdinalIgnoreCase)) {
                    this.Culture = (CultureInfo)value;
                } else if (name.Equals("Resolution",StringComparison.OrdinalIgnoreCase)) {
                    this.Resolution = (Char)value;
                } else if (name.Equals("TimeZone",StringComparison.OrdinalIgnoreCase)) {
                    this.TimeZone = (TimeZoneInfo)value;
                } else if (name.Equals("UserGmt",StringComparison.OrdinalIgnoreCase)) {
                    this.UserGmt = (double)value;
                } else if (name.Equals("Ltr",StringComparison.OrdinalIgnoreCase)) {
                    throw new ArgumentException("Ltr is readonly", "Ltr");
                } else if (name.Equals("Title",StringComparison.OrdinalIgnoreCase)) {
                    this.Title = (int)value;
                } else if (name.Equals("Picture",StringComparison.OrdinalIgnoreCase)) {
                    throw new ArgumentException("Picture is readonly", "Picture");
                }

                // Every accepted name, built-in or not, is also written to extended properties,
                // which triggers a service load on first use.
                base[name] = value;
            }
        }

        #region IUserProfile interface properties
        /// <summary>
        /// Gets the user preferences.
        /// </summary>
        /// <value>
        /// The user preferences.
        /// </value>
        public UserPreferences UserPreferences {
            get { return userPreferences; }
            internal set { userPreferences = value; }
        }
        /// <summary>
        /// Gets the user's identification number.
        /// </summary>
        /// <value>
        /// The user id.
        /// </value>
        public int UserId {
            get { return userId; }
            internal set { userId = value; }
        }
        /// <summary>
        /// Gets or sets the unique user login name.
        /// </summary>
        /// <value>
        /// The login name.
        /// </value>
        public string UserName {
            get { return username; }
            set { username = value; }
        }
        /// <summary>
        /// Gets or sets the Active Directory domain, which this user belongs to.
        /// </summary>
        /// <value>
        /// The Active Directory domain.
        /// </value>
        public string Domain {
            get { return domain; }
            set { domain = value; }
        }
        /// <summary>
        /// Gets a value indicating whether this user has administrator privileges.
        /// </summary>
        /// <value>
        ///   <c>True</c> if this instance is administrator; otherwise, <c>false</c>.
        /// </value>
        public bool IsAdministrator {
            get { return isAdministrator; }
            internal set { isAdministrator = value; }
        }
        /// <summary>
        /// Gets a value indicating whether this user has development privileges.
        /// </summary>
        /// <value>
        ///   <c>True</c> if this user object represents a developer; otherwise, <see langword="false" />.
        /// </value>
        /// <remarks>
        /// Some areas in the build time environment are accessible only by developers
        /// </remarks>
        public bool IsDeveloper {
            get { return isDeveloper; }
            internal set { isDeveloper = value; }
        }
        /// <summary>
        /// Gets a value indicating whether the user is active.
        /// </summary>
        /// <value>
        ///   <c>True</c> if this instance is active; otherwise, <c>false</c>.
        /// </value>
        public bool IsActive {
            get { return isActive; }
            set { isActive = value; }
        }
        /// <summary>
        /// Gets a description of the user's date format.
        /// </summary>
        /// <value>
        /// The date format.
        /// </value>
        public string DateFormat {
            // Derived from the culture, so it throws when Culture is null.
            get { return this.Culture.DateTimeFormat.ShortDatePattern; }
        }

        /// <summary>
        /// Gets or sets the users first name.
        /// </summary>
        /// <value>
        /// The first name.
        /// </value>
        public string FirstName {
            get { return firstName; }
            set { firstName = value; }
        }
        /// <summary>
        /// Gets or sets the user's last name.
        /// </summary>
        /// <value>
        /// The last name.
        /// </value>
        public string LastName {
            get { return lastName; }
            set { lastName = value; }
        }

        /// <summary>
        /// Gets the display name.
        /// </summary>
        /// <value>
        /// The display name.
        /// </value>
        public string DisplayName {
            // Built as first and last name with a space, for example "Ann" and "Lee" give "Ann
            // Lee"; a null part leaves only the space.
            get { return this.FirstName + " " + this.LastName; }
        }
        /// <summary>
        /// Gets or sets the user's culture.
        /// </summary>
        /// <value>
        /// The culture.
        /// </value>
        public CultureInfo Culture {
            get { return culture; }
            set { culture = value; }
        }
        /// <summary>
        /// Gets or sets the resolution.
        /// </summary>
        /// <value>
        /// The resolution.
        /// </value>
        public Char Resolution {
            get { return resolution; }
            set { resolution = value; }
        }
        /// <summary>
        /// Gets or sets the user's time zone.
        /// </summary>
        /// <value>
        /// The time zone.
        /// </value>
        public TimeZoneInfo TimeZone {
            get { return timeZone; }
            set { timeZone = value; }
        }
        /// <summary>
        /// Gets or sets the user GMT.
        /// </summary>
        /// <value>
        /// The user GMT.
        /// </value>
        public double UserGmt {
            get { return userGmt; }
            set { userGmt = value; }
        }
        /// <summary>
        /// Gets a value indicating whether this user left to right orientation.
        /// </summary>
        /// <value>
        /// <c>True</c> if the user's user interface is left to right; otherwise, <c>false</c>.
        /// </value>
        public bool Ltr { get { return !this.Culture.TextInfo.IsRightToLeft; } }
        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>
        /// The title.
        /// </value>
        public int Title {
            get { return title; }
            set { title = value; }
        }
        #endregion
        /// <summary>
        /// Gets a value indicating whether this user is enabled.
        /// </summary>
        /// <value>
        ///   <c>True</c> if enabled; otherwise, <c>false</c>.
        /// </value>
        /// <remarks>
        /// Deprecated - always returns false
        /// </remarks>
        [Obsolete]
        public bool Enabled {
            // Fixed at false no matter what state the user is in.
            get { return false; }
        }

        /// <summary>
        /// Sends the password straight to the directory service for this user id; nothing is kept
        /// on the object.
        /// </summary>
        public void SetPassword(string password) {
            this.Context.Engine
                .GetService<IObsService>()
                .SetUserPassword(this.userId,password);
        }

        public override string ToString() {
            return this.DisplayName + " (" + this.UserId + ")";
        }

        public override bool Equals(object obj) {
            // Returns false when obj is null or not a User.
            User other = obj as User;
            return other != null && Equals(this, other);
        }

        public override int GetHashCode() {
            return GetHashCode(this);
        }
        /// <summary>
        /// Gets the user's picture.
        /// </summary>
        /// <value>
        /// The picture.
        /// </value>
        public ObsImage Picture {
            get {
                if (this.picture == null) {
                    lock (this.SyncRoot) {
                        if (this.picture == null) {
                            // Fetched once under the lock and cached; a null result from the
                            // service is fetched again on the next read.
                            this.picture = this.Context.Engine
                                .GetService<IObsPictureService>()
                                .GetUserPicture(this.userId);
                        }
                    }
                }
                return this.picture;
            }
        }

        /// <summary>
        /// User properties come from the internal directory service by UserId.
        /// </summary>
        protected override IDictionary<string, object> LoadExtendedProperties() {
            return this.Context.Engine
                .GetService<IObsInternalService>()
                .GetUserExtendedProperties(this.UserId);
        }

        /// <summary>
        /// Identity is UserId alone.
        /// </summary>
        public bool Equals(User x, User y) {
            return x.UserId == y.UserId;
        }
        public int GetHashCode(User obj) {
            // The hash uses obj's UserId alone, matching Equals.
            return obj.UserId.GetHashCode();
        }

        object ICloneable.Clone() {
            return this.Clone();
        }

        /// <summary>
        /// Shallow copy except preferences: the picture, extended properties and group list stay
        /// shared with the original.
        /// </summary>
        public User Clone() {
            User item = (User)this.MemberwiseClone();
            UserPreferences newPrefs = new UserPreferences(userPreferences.StartPageId,
                userPreferences.StartPageUrl);
            item.userPreferences = newPrefs;
            return item;

        }
    }
}
