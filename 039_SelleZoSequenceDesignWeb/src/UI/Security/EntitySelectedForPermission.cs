/*
 * A serializable record of one entity picked for a permission, stored in the editor's view state.
 * Its Id holds an integer or Guid text depending on the entity type, and instances sort by Name
 * and then Description.
 */
using System;

namespace SelleZo.Sequence.Design.Web.UI.Security
{
    [Serializable]
    public class EntitySelectedForPermission : IComparable<EntitySelectedForPermission>
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Type { get; set; }

        #region IComparable<EntitySelectedForPermission> Members

        /// <summary>
        /// A null other sorts before this instance. A null Name sorts before any non-null Name, and
        /// two null Names tie without looking at Description. Otherwise names are compared with
        /// string.CompareTo, and equal names fall back to Description with the same null rule. For
        /// example, ("A","x") against ("A","y") returns a negative value.
        /// </summary>
        public int CompareTo(EntitySelectedForPermission other)
        {
            if (other == null)
            {
                return 1;
            }
            else if (this.Name == null)
            {
                if (other.Name != null)
                    return -1;
                else      
                    return 0;
            }
            else
            {
                int result = this.Name.CompareTo(other.Name);
                if (result == 0)
                {
                    if (this.Description == null)
                    {
                        if (other.Description != null)
                            return -1;
                        else
                            return 0;
                    }

                    return this.Description.CompareTo(other.Description);
                }

                return result;
            }
        }
        #endregion
    }
}
