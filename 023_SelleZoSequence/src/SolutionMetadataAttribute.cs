using System;

namespace SelleZo.Sequence
{
    /// <summary>
    /// Names the type id under which a solution type is stored and registered.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class SolutionMetadataAttribute : Attribute
    {
        public SolutionMetadataAttribute(string guid)
        {
            Guid = guid;
        }

        public string Guid { get; private set; }
    }
}
