using System;
using SelleZo.Sequence.Forms;

namespace SelleZo.Sequence.Utility
{
    /// <summary>
    /// Solution type lookups of the design studio (002): its solution dashboard tells a hot operations solution by
    /// its type id.
    /// </summary>
    internal static partial class WfUtil
    {
        /// <summary>
        /// The solution's type id: the stored "TypeId" (set when the solution is created), else the id its type's
        /// SolutionMetadata names, else the default solution type id.
        /// </summary>
        internal static Guid GetSolutionTypeId(Solution solution)
        {
            Guid typeId;
            if (solution.PropertyBag.TryGet("TypeId", out typeId) && typeId != Guid.Empty)
            {
                return typeId;
            }

            SolutionMetadataAttribute metadata = (SolutionMetadataAttribute)Attribute.GetCustomAttribute(solution.GetType(), typeof(SolutionMetadataAttribute), true);
            return metadata == null ? DefaultSolutionTypeId : new Guid(metadata.Guid);
        }

        /// <summary>
        /// The id the form field type's FormFieldMetadata names, else Guid.Empty (the studio's field pages look a field
        /// type up by its type).
        /// </summary>
        internal static Guid GetFormFieldTypeId(Type fieldType)
        {
            FormFieldMetadataAttribute metadata = (FormFieldMetadataAttribute)Attribute.GetCustomAttribute(fieldType, typeof(FormFieldMetadataAttribute), true);
            return metadata == null ? Guid.Empty : new Guid(metadata.Guid);
        }
    }
}
