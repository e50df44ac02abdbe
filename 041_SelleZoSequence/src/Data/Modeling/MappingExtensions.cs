/*
 * Answers mapping questions about an EntityType by looking members up by name through GetMember.
 * It tells whether a CLR member is an association, and whether that association points to a single
 * object rather than a collection. It also turns a comma-separated key list into the matching
 * properties.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Data.Modeling
{
    internal static class MappingExtensions
    {
        private static readonly char[] keySeparators = new[] { ',' };

        internal static bool IsRelationship(this EntityType entity, MemberInfo member)
        {
            return entity.GetMember(member.Name).IsAssociation;
        }

        internal static bool IsSingletonRelationship(this EntityType entity, MemberInfo member)
        {
            if (!IsRelationship(entity, member))
                return false;

            var memberType = member.GetMemberType();

            // A relationship counts as singleton when FindIEnumerable finds no IEnumerable in the
            // member's type, so a single related entity qualifies while a list of them does not.
            return TypeUtilEx.FindIEnumerable(memberType) == null;
        }

        internal static ReadOnlyCollection<EntityProperty> MakeKeys(this EntityType entityType, string keyFields)
        {
            // Given "Id, Code", the split yields "Id" and " Code"; the Trim below removes the
            // space so both match member names, and the result keeps the order of the list.
            var keyNames = keyFields.Split(keySeparators);
            var keys = new EntityProperty[keyNames.Length];

            for (var i = 0; i < keyNames.Length; i++)
            {
                keys[i] = entityType.GetMember(keyNames[i].Trim());
            }

            return new List<EntityProperty>(keys).AsReadOnly();
        }
    }
}
