using System;
using SelleZo.Sequence.ComponentModel;

namespace SelleZo.Sequence.Deployment.ComponentModel
{
	/// <summary>
	/// The error class for the Validation API.
	/// </summary>
	[Serializable]
	sealed public class ValidationError 
	{
		/// <summary>
		/// A validation result of any level, including Success and Warning; only the text, level
		/// and source are always supplied, and errorCode and url stay null unless given.
		/// </summary>
		string errorText;
		ValidationErrorLevel level;
		string errorCode;
		string url;
		/// <summary>
		/// Starts empty, but each constructor assigns whatever source it is passed, so Source may
		/// still be null.
		/// </summary>
		string source = string.Empty;

		/// <summary>
		/// Initializes a new instance of the <see cref="ValidationError"/> class.
		/// </summary>
		/// <param name="errorText">The error text.</param>
		/// <param name="level">The level.</param>
		/// <param name="source">The source.</param>
		public ValidationError( string errorText, ValidationErrorLevel level, string source)
		{
			this.errorText = errorText;
			this.level = level;
			this.source = source;
			// The public constructor never sets a help code or link; only the internal overloads
			// can attach one.
			this.errorCode = null;
			this.url = null;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ValidationError"/> class.
		/// </summary>
		/// <param name="errorText">The error text.</param>
		/// <param name="level">The level.</param>
		/// <param name="source">The source.</param>
		/// <param name="errorCode">The error code.</param>
		internal ValidationError(string errorText, ValidationErrorLevel level, string source, string errorCode)
		{
			this.errorText = errorText;
			this.level = level;
			this.source = source;
			this.errorCode = errorCode;
			this.url = null;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ValidationError"/> class.
		/// </summary>
		/// <param name="errorText">The error text.</param>
		/// <param name="level">The level.</param>
		/// <param name="source">The source.</param>
		/// <param name="errorCode">The error code.</param>
		/// <param name="url">The error url.</param>
		internal ValidationError(string errorText, ValidationErrorLevel level, string source, string errorCode, string url)
		{
			this.errorText = errorText;
			this.level = level;
			this.source = source;
			this.errorCode = errorCode;
			this.url = url;
		}

		/// <summary>
		/// Gets the error text.
		/// </summary>
		/// <value>The error text.</value>
		public string ErrorText 
		{
			get 
			{  
				return errorText; 
			}
		}

		/// <summary>
		/// Gets the level.
		/// </summary>
		/// <value>The level.</value>
		public ValidationErrorLevel Level
		{
			get 
			{   
				return level; 
			}
		}

		/// <summary>
		/// Gets the source.
		/// </summary>
		/// <value>The source.</value>
		public string Source
		{
			get
			{
				return source;
			}
		}

		/// <summary>
		/// Gets the error code.
		/// </summary>
		/// <value>The error code.</value>
		public string ErrorCode
		{
			get
			{
				return this.errorCode;
			}
		}

		/// <summary>
		/// Gets the url.
		/// </summary>
		/// <value>The url.</value>
		public string Url
		{
			get
			{
				return this.url;
			}
		}
	}
}
