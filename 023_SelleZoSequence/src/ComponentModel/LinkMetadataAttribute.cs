using System;

namespace SelleZo.Sequence.ComponentModel
{
    /// <summary>
    /// Marks the link element type for the designers, as ActivityMetadataAttribute marks activities.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class LinkMetadataAttribute : Attribute
    {
    }
}
