using System.Collections.Generic;
using System.Reflection;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Dynamic
{
	/// <summary>
	/// Represents an internal helper for providing optimized logic for transforming method parameters.
	/// </summary>
	internal sealed class DynamicMethodParametersHelper
	{

		/// <summary>
		/// Reference to total number of method parameters.
		/// </summary>
		private int parametersCount;

		/// <summary>
		/// Reference to total number of method in parameters.
		/// </summary>
		private int inParametersCount;

		/// <summary>
		/// Reference to total number of method out parameters.
		/// </summary>
		private int outParametersCount;

		/// <summary>
		/// Pointer to array of integer mapping indexes for method in parameters.
		/// </summary>
		private int[] inParametersIndexes;

		/// <summary>
		/// Pointer to array of integer mapping indexes for method out parameters.
		/// </summary>
		private int[] outParametersIndexes;

		/// <summary>
		/// Reference to method parameters array.
		/// </summary>
		private ParameterInfo[] parameters;

		/// <summary>
		/// Initializes a new instance of the <see cref="DynamicMethodParametersHelper" /> class.
		/// </summary>
		/// <param name="methodInfo">The method info.</param>
		internal DynamicMethodParametersHelper(MethodInfo methodInfo)
		{
			// Counted once per method, so later calls only look up the index arrays.
			parameters = methodInfo.GetParameters();
			parametersCount = parameters.Length;
			inParametersCount = 0;
			outParametersCount = 0;
			// Both index arrays are sized to the full parameter count; only the first in or out
			// count entries are used.
			inParametersIndexes = new int[parametersCount];
			outParametersIndexes = new int[parametersCount];

			for (int i = 0; i < parametersCount; i++)
			{
				// A parameter can be both in and out, as a ref one is, and is then listed in both
				// arrays.
				if (TypeUtil.IsInParameter(parameters[i]))
				{
					inParametersIndexes[inParametersCount] = i;
					inParametersCount++;
				}

				if (TypeUtil.IsOutParameter(parameters[i]))
				{
					outParametersIndexes[outParametersCount] = i;
					outParametersCount++;
				}
			}
		}

		internal int InParametersCount
		{
			get { return inParametersCount; }
		}

		internal int OutParametersCount
		{
			get { return outParametersCount; }
		}

		internal object[] ToInArray(object[] parameters)
		{
			// The result has the full parameter length: in values fill the first slots in order
			// and the rest stay null. For (a, out b, c) it gives [a, c, null].
			object[] values = new object[parametersCount];

			for (int i = 0; i < inParametersCount; i++)
			{
				values[i] = parameters[inParametersIndexes[i]];
			}

			return values;
		}

		internal object[] ToOutArray(object[] parameters)
		{
			// Picks the out values by their original positions; the source must be the full
			// parameter array.
			object[] values = new object[outParametersCount];

			for (int i = 0; i < outParametersCount; i++)
			{
				values[i] = parameters[outParametersIndexes[i]];
			}

			return values;
		}

		internal MethodParameterCollection ToIn(object[] inputs)
		{
			Dictionary<ParameterInfo, object> values = new Dictionary<ParameterInfo, object>();

			// Null or empty inputs give an empty collection; otherwise inputs must hold at least
			// the in parameter count, or indexing throws.
			if (inputs != null && inputs.Length > 0)
			{
				for (int i = 0; i < inParametersCount; i++)
				{
					values.Add(parameters[inParametersIndexes[i]], inputs[i]);
				}
			}

			return new MethodParameterCollection(values);
		}

		internal MethodParameterCollection ToOut(object[] outputs)
		{
			Dictionary<ParameterInfo, object> values = new Dictionary<ParameterInfo, object>();

			if (outputs != null && outputs.Length > 0)
			{
				for (int i = 0; i < outParametersCount; i++)
				{
					values.Add(parameters[outParametersIndexes[i]], outputs[i]);
				}
			}

			return new MethodParameterCollection(values);
		}
	}
}
