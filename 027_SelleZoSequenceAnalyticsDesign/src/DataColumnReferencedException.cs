using System;
namespace SelleZo.Sequence.Analytics.Design {
	/// <summary>
	/// Represents a DataColumnReferencedException.
	/// </summary>
	/// <example> This sample shows how to call the <see cref="SelleZo.Sequence.Analytics.Design.DataColumnReferencedException"/> constructor.
	/// <code>
	/// DataColumnReferencedException dataColumnReferencedException = new DataColumnReferencedException();
	/// </code>
	/// </example>
	[Serializable]
	public class DataColumnReferencedException : Exception {
        #region DataColumnReferencedException constructors

        /// <overloads>
        ///   Initializes a new instance of the <see cref="T:SelleZo.Sequence.Analytics.Design.DataColumnReferencedException" />
        ///   class.
        /// </overloads>
        /// <summary>
        ///   Initializes a new instance of the <see
        ///  cref="T:SelleZo.Sequence.Analytics.Design.DataColumnReferencedException" /> class.
        /// </summary>
        /// <remarks>
        ///  The constructor initializes the new instance using default properties.
        /// </remarks>
        /// <example>
        /// <code lang="C#">
        /// DataColumnReferencedException dataColumnReferencedException = new DataColumnReferencedException();
        /// </code>
        /// </example>
        public DataColumnReferencedException(){}
        
        /// <summary>
        ///   Initializes a new instance of the <see cref="T:SelleZo.Sequence.Analytics.Design.DataColumnReferencedException" /> class with a specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error. </param>
        /// <remarks>
        ///	 The constructor initializes the <see cref="P:System.Exception.Message" /> property of the new instance using <i>message</i>.
        /// </remarks>
        /// <example>
        /// <code lang="C#">
        /// DataColumnReferencedException dataColumnReferencedException = new DataColumnReferencedException("message");
        /// </code>
        /// </example>
        public DataColumnReferencedException(string message): base(message){}
        
        /// <summary>
        ///   Initializes a new instance of the <see cref="T:SelleZo.Sequence.Analytics.Design.DataColumnReferencedException" /> class with a specified error message and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception. </param>
        /// <param name="inner">The exception that is the cause of the current exception. If the <i>inner</i> parameter is not a null reference (Nothing in Visual Basic), the current exception is raised in a catch block that handles the inner exception. </param>
        /// <remarks>
        ///   <para><The constructor initializes the <see cref="P:System.Exception.Message" /> property of the new instance using the <i>message</i> parameter and the <see cref="P:System.Exception.InnerException" /> property using the <i>inner</i> parameter.</para>
        ///   
        /// </remarks>
        /// <example> This sample shows how to call the <see cref="SelleZo.Sequence.Analytics.Design.DataColumnReferencedException"/> constructor.
        /// <code>
        /// DataColumnReferencedException dataColumnReferencedException = new DataColumnReferencedException("message", ex);
        /// </code>
        /// </example>
        public DataColumnReferencedException(string message, Exception inner): base(message, inner){}
	#endregion
	}
}
