/*
 * Names the translator type for a class, property or interface, either as a Type or as a type-name
 * string, with a settable Default flag.
 */
namespace SelleZo.Sequence.DataStreams.ComponentModel
{
    using System;

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Interface)]
    internal sealed class VisualTranslatorAttribute : Attribute
    {
        /// <summary>
        /// Each constructor sets only one of VisualTranslatorType and VisualTranslatorTypeName, and
        /// the other stays null.
        /// </summary>
        public VisualTranslatorAttribute(string visualTranslatorTypeName)
        {
            VisualTranslatorTypeName = visualTranslatorTypeName;
        }

        public VisualTranslatorAttribute(Type visualTranslatorType)
        {
            VisualTranslatorType = visualTranslatorType;
        }

        public Type VisualTranslatorType { get; }

        public string VisualTranslatorTypeName { get; }

        public bool Default { get; set; }
    }
}
