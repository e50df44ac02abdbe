using System;

namespace SelleZo.Sequence.Dynamic
{
    #region ParameterDirection Enumeration
    /// <summary>
    /// Defines the direction of a <see cref="DynamicMethod"/> parameter.
    /// </summary>
    [Flags]
    [Serializable]
    public enum ParameterDirection : byte
    {
        /// <summary>
        /// The parameter is intended for input only.
        /// </summary>
        In = 1,
        /// <summary>
        /// The parameter is intended for output only.
        /// </summary>
        Out = 2,
        /// <summary>
        /// The parameter is intended to support both input and output.
        /// </summary>
        InOut = In | Out
    }
    #endregion
}
