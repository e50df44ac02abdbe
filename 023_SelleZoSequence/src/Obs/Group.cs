using SelleZo.Sequence.Runtime;
using System;
using System.Collections.Generic;

namespace SelleZo.Sequence.Obs {
    /// <summary>
    /// Group in the directory; members and role assignments are created lazily and loaded from the
    /// directory service on demand.
    /// </summary>
    [Serializable]
    public class Group : Member, IEqualityComparer<Group>, ICloneable {
        private MemberCollection members;
        private RoleAssignmentCollection roleAssignments;

        /// <summary>
        /// Name-based access to built-in group fields; any other name falls through to the member
        /// indexer and then to extended properties.
        /// </summary>
        public override object this[string name] {
            get {
                if (name.Equals("GroupId", StringComparison.OrdinalIgnoreCase)) {
                    return this.GroupId;
                } else if (name.Equals("DisplayName", StringComparison.OrdinalIgnoreCase)) {
                    return this.DisplayName;
                } else if (name.Equals("Level", StringComparison.OrdinalIgnoreCase)) {
                    return this.Level;
                } else if (name.Equals("IsDepartment", StringComparison.OrdinalIgnoreCase)) {
                    return this.IsDepartment;
                } else if (name.Equals("IsFromActiveDirectory", StringComparison.OrdinalIgnoreCase)) {
                    return this.IsFromActiveDirectory;
                } else if (name.Equals("Path", StringComparison.OrdinalIgnoreCase)) {
                    return this.Path;
                } else if (name.Equals("IsActiveDirectoryGroup", StringComparison.OrdinalIgnoreCase)) {
                    return this.IsActiveDirectoryGroup;
                } else if (name.Equals("Members", StringComparison.OrdinalIgnoreCase)) {
                    return this.Members;
                } else if (name.Equals("RoleAssignments", StringComparison.CurrentCulture)) {
                    return this.RoleAssignments;
                } else {
                    return base[name];
                }
            }
            set {
                // Read-only names throw; writable names are assigned and then also stored in
                // extended properties by the base indexer below.
                if (name.Equals("GroupId", StringComparison.OrdinalIgnoreCase)) {
                    throw new ArgumentException("GroupId is readonly", "GroupId");
                } else if (name.Equals("DisplayName", StringComparison.OrdinalIgnoreCase)) {
                    this.DisplayName = (string)value;
                } else if (name.Equals("Level", StringComparison.OrdinalIgnoreCase)) {
                    throw new ArgumentException("Level is readonly", "Level");
                } else if (name.Equals("IsDepartment", StringComparison.OrdinalIgnoreCase)) {
                    this.IsDepartment = (bool)value;
                } else if (name.Equals("IsFromActiveDirectory", StringComparison.OrdinalIgnoreCase)) {
                    throw new ArgumentException("IsFromActiveDirectory is readonly", "IsFromActiveDirectory");
                } else if (name.Equals("Path", StringComparison.OrdinalIgnoreCase)) {
                    throw new ArgumentException("Path is readonly", "Path");
                } else if (name.Equals("IsActiveDirectoryGroup", StringComparison.OrdinalIgnoreCase)) {
                    throw new ArgumentException("IsActiveDirectoryGroup is readonly", "IsActiveDirectoryGroup");
                } else if (name.Equals("Members", StringComparison.OrdinalIgnoreCase)) {
                    throw new ArgumentException("Members is readonly", "Members");
                } else if (name.Equals("RoleAssignments", StringComparison.CurrentCulture)) {
                    throw new ArgumentException("RoleAssignments is readonly", "RoleAssignments");
                }
                // Runs for every name not rejected above, including DisplayName and IsDepartment,
                // so those values end up in extended properties as well.
                base[name] = value;
            }
        }

        /// <summary>
        /// Gets the group id.
        /// </summary>
        /// <value>
        /// The group id.
        /// </value>
        public int GroupId { get; internal set; }
        /// <summary>
        /// Gets the display name.
        /// </summary>
        /// <value>
        /// The display name.
        /// </value>
        public string DisplayName { get; set; }
        /// <summary>
        /// Gets the level.
        /// </summary>
        /// <value>
        /// The level.
        /// </value>
        public int Level { get; internal set; }
        /// <summary>
        /// Gets a value indicating whether this instance is organizational department.
        /// </summary>
        /// <value>
        ///   <c>True</c> if this instance is organizational department; otherwise, <c>false</c>.
        /// </value>
        public bool IsDepartment { get; set; }
        /// <summary>
        /// Gets a value indicating whether this instance is from active directory.
        /// </summary>
        /// <value>
        ///   <c>True</c> if this instance is from active directory; otherwise, <c>false</c>.
        /// </value>
        public bool IsFromActiveDirectory { get; internal set; }
        /// <summary>
        /// Gets the path.
        /// </summary>
        /// <value>
        /// The path.
        /// </value>
        public string Path { get; internal set; }
        /// <summary>
        /// Gets a value indicating whether this instance is active directory group.
        /// </summary>
        /// <value>
        ///   <c>True</c> if this instance is active directory group; otherwise, <c>false</c>.
        /// </value>
        public bool IsActiveDirectoryGroup { get; internal set; }

        /// <summary>
        /// Gets or sets the cost per person.
        /// </summary>
        /// <value>
        /// The cost per person.
        /// </value>
        public decimal CostPerPerson {
            // Kept as an extended property; a missing key reads as zero, and a stored value that
            // is not a decimal throws on unboxing.
            get {
                object costValue;
                if (this.ExtendedProperties.TryGetValue("CostPerPerson", out costValue)) {
                    return (decimal)costValue;
                } else {
                    return decimal.Zero;
                }
            }
            set {
                // Setting this loads extended properties from the service first if they were not
                // loaded yet.
                this.ExtendedProperties["CostPerPerson"] = value;
            }
        }

        /// <summary>
        /// Gets the members.
        /// </summary>
        /// <value>
        /// The members.
        /// </value>
        public MemberCollection Members {
            get {
                // Created on first access; the collection is not built until it is needed.
                if (this.members == null) {
                    this.members = new MemberCollection(this);
                }
                return this.members;
            }
        }

        /// <summary>
        /// Gets the role assignments.
        /// </summary>
        /// <value>
        /// The role assignments.
        /// </value>
        public RoleAssignmentCollection RoleAssignments {
            get {
                if (this.roleAssignments == null) {
                    this.roleAssignments = new RoleAssignmentCollection(this);
                }
                return this.roleAssignments;
            }
        }
        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// The display name of the group followed by the group id in parentheses.
        /// </returns>
        public override string ToString() {
            return this.DisplayName + " (" + this.GroupId + ")";
        }
        /// <summary>
        /// Determines whether the specified <see cref="System.Object" />, is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="System.Object" /> to compare with this instance.</param>
        /// <returns>
        /// 	<c>True</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj) {
            // A null obj or one that is not a Group is not equal; otherwise groups are compared
            // by the comparer.
            return obj is Group && Equals(this, (Group)obj);
        }
        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
        /// </returns>
        public override int GetHashCode() {
            return GetHashCode(this);
        }

        /// <summary>
        /// Group properties come from the directory service by GroupId and replace the empty
        /// default dictionary.
        /// </summary>
        protected override IDictionary<string, object> LoadExtendedProperties() {
            return this.Context.Engine
                .GetService<IObsService>()
                .GetGroupExtendedProperties(this.GroupId);
        }

        /// <summary>
        /// Identity is GroupId alone; display name plays no part in equality.
        /// </summary>
        public bool Equals(Group x, Group y) {
            return x.GroupId == y.GroupId;
        }

        public int GetHashCode(Group obj) {
            // The hash uses obj's GroupId alone, so two groups with equal ids hash the same
            // whatever their names.
            return obj.GroupId.GetHashCode();
        }

        object ICloneable.Clone() {
            return this.Clone();
        }

        public Group Clone() {
            // Shallow copy: the clone shares the extended properties dictionary and the cached
            // members and role assignment collections, which still point to the original group as
            // owner.
            return (Group)this.MemberwiseClone();
        }
    }
}
