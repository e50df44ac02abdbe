using System.Xml;

namespace SelleZo.Sequence.Dynamic
{
    #region IDynamicMethodRequestFormatter Interface
    /// <summary>
    /// Defines a <see cref="DynamicMethod"/> invocation request formatter.
    /// </summary>
    public interface IDynamicMethodRequestFormatter
    {
        /// <summary>
        /// Serializes the request structure.
        /// </summary>
        /// <param name="writer">The target <see cref="XmlWriter"/>.</param>
        /// <param name="instance">The target instance.</param>
        /// <param name="inputs">The request structure.</param>
        void Serialize(XmlWriter writer, object instance, object[] inputs);

        /// <summary>
        /// Deserializes the request structure.
        /// </summary>
        /// <param name="reader">The target <see cref="XmlReader"/>.</param>
        /// <param name="instance">The target instance.</param>
        /// <param name="inputs">The resulting request structure.</param>
        void Deserialize(XmlReader reader, object instance, out object[] inputs);
    }
    #endregion
}
