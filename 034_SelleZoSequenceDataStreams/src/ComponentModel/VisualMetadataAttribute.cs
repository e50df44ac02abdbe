/*
 * Describes a visual class's grid size, name prefix and client type name. Three of the
 * constructors chain from the string-first one down to the two-size one, and the sizes default to
 * 2 by 2.
 */
namespace SelleZo.Sequence.DataStreams.ComponentModel
{
    using System;

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class VisualMetadataAttribute : Attribute
    {
        public VisualMetadataAttribute()
        { }

        public VisualMetadataAttribute(int sizeX, int sizeY)
        {
            SizeX = sizeX;
            SizeY = sizeY;
        }

        public VisualMetadataAttribute(int sizeX, int sizeY, string prefix)
            : this(sizeX, sizeY)
        {
            VisualNamePrefix = prefix;
        }

        /// <summary>
        /// Example: new VisualMetadataAttribute("x") yields SizeX 2, SizeY 2, an empty prefix and
        /// ClientTypeName "x". The parameterless and two-size forms leave VisualNamePrefix and
        /// ClientTypeName null.
        /// </summary>
        public VisualMetadataAttribute(string clientTypeName, int sizeX = 2, int sizeY = 2, string prefix = "")
            : this(sizeX, sizeY, prefix)
        {
            ClientTypeName = clientTypeName;
        }

        public string VisualNamePrefix { get; }

        public string ClientTypeName { get; }

        public int SizeX { get; } = 2;

        public int SizeY { get; } = 2;
    }
}
