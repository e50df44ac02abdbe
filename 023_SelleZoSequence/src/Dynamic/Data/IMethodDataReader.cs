namespace SelleZo.Sequence.Dynamic.Data
{
    #region IMethodDataReader Interface
    /// <summary>
    /// Defines the operations to be performed over the result of a <see cref="DynamicMethod"/> method invocation.
    /// </summary>
    public interface IMethodDataReader
    {
        /// <summary>
        /// Gets the owner of the result of a <see cref="DynamicMethod"/> method invocation.
        /// </summary>
        object Owner { get; }
        /// <summary>
        /// Gets the current item of the result of a <see cref="DynamicMethod"/> method invocation.
        /// </summary>
        object Item { get; }

        /// <summary>
        /// Advances the result of a <see cref="DynamicMethod"/> method invocation
        /// to the next item.
        /// </summary>
        /// <returns>
        /// <c>true</c> if the method successfully advanced to the next item; <c>false</c>
        /// if the method has passed the end of the result of a <see cref="DynamicMethod"/> method invocation.
        /// </returns>
        bool MoveNext();
        /// <summary>
        /// Advances the result of a <see cref="DynamicMethod"/> method invocation
        /// to the specific item.
        /// </summary>
        /// <param name="index">The index of the target item.</param>
        void MoveTo(int index);

        /// <summary>
        /// Gets the specific member value of the current item.
        /// </summary>
        /// <param name="expression">The target expression.</param>
        /// <returns>Returns the target member value or <c>null</c> if non exists.</returns>
        object GetMemberValue(string expression);
    }
    #endregion
}
