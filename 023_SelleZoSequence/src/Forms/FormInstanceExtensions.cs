/*
 * Typed access and dictionary export for FormInstanceRow. Each Field<T> overload indexes the row
 * by field, name, id or position and casts the result, so a non-null entry of another type throws
 * InvalidCastException. ToDictionary has each field instance write its values into one shared
 * dictionary through SaveInternal.
 */
using System;
using System.Collections.Generic;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Expressions.Compilation;
using System.Diagnostics.CodeAnalysis;


namespace SelleZo.Sequence.Forms {
	public static class FormInstanceExtensions {

		#region FormInstanceRow Extension Methods

		public static T Field<T>(this FormInstanceRow row, IInputField field) where T : InputFieldInstance {
			return (T)row[field];
		}

		public static T Field<T>(this FormInstanceRow row, string name) where T : InputFieldInstance {
			return (T)row[name];
		}

		public static T Field<T>(this FormInstanceRow row, Guid id) where T : InputFieldInstance {
			return (T)row[id];
		}

		public static T Field<T>(this FormInstanceRow row, int index) where T : InputFieldInstance {
			return (T)row[index];
		}

		public static IDictionary<string, object> ToDictionary(this FormInstanceRow row) {
			// Defaults to rethrowing the first exception raised by any field.
			return ToDictionary(row, true);
		}

		public static IDictionary<string, object> ToDictionary(this FormInstanceRow row, bool throwOnError) {
			Dictionary<string, object> dict = new Dictionary<string, object>();
			foreach (InputFieldInstance field in row) {
				try {
					field.SaveInternal(dict, false);
				}
				catch {
					if (throwOnError) {
						throw;
					}
				}
			}
			return dict;
		}

		#endregion
	}
}
