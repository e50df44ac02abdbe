/*
 * Three kinds of JSON type: Primitive, Object and Array.
 */
using System;

namespace SelleZo.Sequence.Web.Json
{
    public enum JsonTypeKind
    {
        Primitive,
        Object,
        Array
    }
}
