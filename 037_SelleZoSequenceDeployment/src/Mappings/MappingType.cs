/*
 * Obsolete mapping kinds taken by the obsolete GetMappings overload.
 */
namespace SelleZo.Sequence.Deployment.Mappings
{
    using System;

    [Obsolete]
    public enum MappingType
    {
        Permissions,

        Recipients
    }
}
