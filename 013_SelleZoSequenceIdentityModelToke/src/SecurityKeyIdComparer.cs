/*
 * Treats two signing keys as equal when their KeyId matches ordinally and their runtime types are
 * identical, so the key cache can drop duplicate keys when it reloads.
 */
using Microsoft.IdentityModel.Tokens;
using System;
using System.Collections.Generic;

namespace SelleZo.Sequence.IdentityModel.Tokens
{
    internal class SecurityKeyIdComparer : EqualityComparer<SecurityKey>
    {
        public override bool Equals(SecurityKey s1, SecurityKey s2)
        {
            // If both are null return true
            if (s1 == null && s2 == null)
            {
                return true;
            }

            // if one is null return false
            if ((s1 == null) || (s2 == null))
            {
                return false;
            }

            if (string.Equals(s1.KeyId, s2.KeyId, StringComparison.Ordinal) && s1.GetType().Equals(s2.GetType()))
            {
                return true;
            }

            return false;
        }

        public override int GetHashCode(SecurityKey s)
        {
            // Hashes the type name joined to KeyId, the same fields Equals compares; a null KeyId
            // is joined as empty.
            return string.Concat(s.GetType().ToString(), s.KeyId).GetHashCode();
        }
    }
}
