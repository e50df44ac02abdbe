using System.Xml;

namespace SelleZo.Sequence.Dynamic
{
    #region IDynamicMethodResponseFormatter Interface
    /// <summary>
    /// Defines a <see cref="DynamicMethod"/> invocation response formatter.
    /// </summary>
    public interface IDynamicMethodResponseFormatter
    {
        /// <summary>
        /// Serializes the response structure.
        /// </summary>
        /// <param name="writer">The target <see cref="XmlWriter"/>.</param>
        /// <param name="instance">The target instance.</param>
        /// <param name="result">The response result structure.</param>
        /// <param name="outputs">The response outputs structure.</param>
        void Serialize(XmlWriter writer, object instance, object result, object[] outputs);

        /// <summary>
        /// Deserializes the response structure.
        /// </summary>
        /// <param name="reader">The target <see cref="XmlReader"/>.</param>
        /// <param name="instance">The target instance.</param>
        /// <param name="outputs">The resulting response output structure.</param>
        /// <returns>Returns the response result structure.</returns>
        object Deserialize(XmlReader reader, object instance, out object[] outputs);
    }
    #endregion
}
