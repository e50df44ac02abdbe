/*
 * Assembly-qualified type names, given as strings so the types can be named without a compile-time
 * reference.
 */
using SelleZo.Sequence.Expressions.Compilation;
using System;
using System.Diagnostics.CodeAnalysis;

namespace SelleZo.Sequence.Expressions
{
	static class ReflectionConstants
	{
		/// <summary>
		/// Each name includes assembly version, culture and public key token, so a change to the
		/// referenced assembly's version or signing means updating this string.
		/// </summary>
		internal const string EntityHelperTypeName = "SelleZo.Sequence.Expressions.Compilation.EntityExpressionHelper, SelleZo.Sequence.Extensions, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
		internal const string JsonValueTypeName = "SelleZo.Sequence.Json.JsonValue, SelleZo.Sequence.Json, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
		internal const string HttpUtilityTypeName = "System.Web.HttpUtility, System.Web, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a";
	}
}
