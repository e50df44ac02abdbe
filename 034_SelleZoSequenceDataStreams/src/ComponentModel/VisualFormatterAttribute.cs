/*
 * Names the formatter type for a class or property, either as a Type or as a type-name string,
 * with a settable Default flag.
 */
namespace SelleZo.Sequence.DataStreams.ComponentModel
{
    using System;

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
    internal sealed class VisualFormatterAttribute : Attribute
    {
        /// <summary>
        /// Each constructor sets only one of VisualFormatterType and VisualFormatterTypeName and
        /// leaves the other null, so a reader must check both.
        /// </summary>
        public VisualFormatterAttribute(string visualFormatterTypeName)
        {
            VisualFormatterTypeName = visualFormatterTypeName;
        }

        public VisualFormatterAttribute(Type visualFormatterType)
        {
            VisualFormatterType = visualFormatterType;
        }

        public Type VisualFormatterType { get; }

        public string VisualFormatterTypeName { get; }

        public bool Default { get; set; }
    }
}
