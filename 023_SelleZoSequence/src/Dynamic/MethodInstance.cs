/*
 * Records one invocation of a reflected method: input and output argument arrays, return value,
 * error, and the request and response XML. In and Out turn the arrays into named collections
 * through DynamicMethodParametersHelper the first time they are read, and cache the result.
 * Setting InArray or OutArray drops the matching cache, so the next read rebuilds it from the new
 * array.
 */
using System;
using System.Reflection;

namespace SelleZo.Sequence.Dynamic
{
	[Serializable]
	public class MethodInstance
	{
		private DynamicMethodParametersHelper parameters;
		private string requestXml;
		private string responseXml;
		private MethodParameterCollection inParameters;
		private MethodParameterCollection outParameters;
		private object returnValue;
		private object[] inArray;
		private object[] outArray;
		private Exception error;
		private MethodInfo info;

		internal MethodInstance(MethodInfo info)
		{
			this.info = info;
			parameters = new DynamicMethodParametersHelper(info);
		}

		public string RequestXml 
		{
			get { return requestXml; }
			set { requestXml = value; } 
		}

		public string ResponseXml
		{
			get { return responseXml; }
			set { responseXml = value; } 
		}

		/// <summary>
		/// Built on first read from inArray and cached until InArray is assigned again.
		/// </summary>
		public MethodParameterCollection In 
		{
			get
			{
				if (inParameters == null)
					inParameters = parameters.ToIn(inArray);

				return inParameters;
			} 
		}

		public MethodParameterCollection Out
		{
			get
			{
				if (outParameters == null)
					outParameters = parameters.ToOut(outArray);
				
				return outParameters;
			}
		}

		/// <summary>
		/// Depends only on the method signature, not on whether ReturnValue has been set.
		/// </summary>
		public bool HasReturnValue
		{
			get { return info.ReturnType != typeof(void); }
		}

		public object ReturnValue
		{
			get { return returnValue; }
			set { returnValue = value; }
		}

		public object[] InArray
		{
			get { return inArray; }
			// Dropping the cache keeps In consistent with the new array.
			set { inArray = value; inParameters = null; }
		}

		public object[] OutArray
		{
			get { return outArray; }
			set { outArray = value; outParameters = null; }
		}

		public Exception Error
		{
			get { return error; }
			set { error = value; }
		}
		internal MethodInfo MethodInfo
		{
			get { return info; }
		}
	}
}
