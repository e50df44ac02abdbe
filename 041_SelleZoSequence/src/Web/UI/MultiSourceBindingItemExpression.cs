/*
 * Combines several source bindings into one value and splits a value back across them. The
 * constructor builds one child expression per entry of bindingItem.Bindings, in order. GetValue
 * reads each child and hands the array to the item's multi-value converter, which produces a value
 * of the target expression's type. SetValue asks the same converter to split a target value into
 * per-child values, and each child then writes its share into the values dictionary.
 */
namespace SelleZo.Sequence.Web.UI {
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using SelleZo.Sequence.Utility;

	internal sealed class MultiSourceBindingItemExpression : SourceBindingItemExpressionBase {
		private MultiSourceBindingItem bindingItem;
		private ReadOnlyCollection<SourceBindingItemExpressionBase> sourceBindingExpressions;

		internal MultiSourceBindingItemExpression(MultiSourceBindingItem bindingItem, BindingExpression bindingExpression) :
			base(bindingItem, bindingExpression) {
			this.bindingItem = bindingItem;

			List<SourceBindingItemExpressionBase> sourceBindingExpressions = new List<SourceBindingItemExpressionBase>();
			foreach (SourceBindingItemBase sourceBinding in bindingItem.Bindings) {
				sourceBindingExpressions.Add(sourceBinding.CreateExpression(bindingExpression));
			}
			this.sourceBindingExpressions = sourceBindingExpressions.AsReadOnly();
		}

		/// <summary>
		/// A combined source has no single type; SetValue reports object for nested multi-source
		/// children rather than reading this.
		/// </summary>
		internal override Type Type {
			get {
				throw new NotSupportedException();
			}
		}

		internal override object GetValue(BindingContext context) {
			object value = null;

			object[] sourceValues = new object[sourceBindingExpressions.Count];
			for (int i = 0; i < sourceBindingExpressions.Count; i++) {
				sourceValues[i] = sourceBindingExpressions[i].GetValue(context);
			}
			BindingExpression bindingExpression = BindingExpression;
			IMultiValueConverter converter = ConverterHelper.GetMultiValueConverter(bindingItem.Converter, bindingExpression.Owner);
			// Without a converter the child values are read but discarded, and null is returned.
			if (converter != null) {
				value = converter.ConvertTo(sourceValues, bindingExpression.TargetBindingExpression.Type, bindingItem.ConverterParameter, bindingItem.Culture, bindingExpression.Owner);
			}
			return value;
		}

		internal override void SetValue(System.Collections.IDictionary values, object value, BindingContext context) {
			object[] sourceValues = null;

			Type[] sourceTypes = new Type[sourceBindingExpressions.Count];
			for (int i = 0; i < sourceBindingExpressions.Count; i++) {
				// Each child's type tells the converter what to produce for that position; a
				// nested multi-source child would throw from Type, so object is used instead.
				sourceTypes[i] = (sourceBindingExpressions[i] is MultiSourceBindingItemExpression) ? typeof(object) : sourceBindingExpressions[i].Type;
			}
			BindingExpression bindingExpression = BindingExpression;
			IMultiValueConverter converter = ConverterHelper.GetMultiValueConverter(bindingItem.Converter, bindingExpression.Owner);
			if (converter != null) {
				sourceValues = converter.ConvertFrom(value, sourceTypes, bindingItem.ConverterParameter, bindingItem.Culture, bindingExpression.Owner);
				if (sourceValues != null) {
					// Min stops a converter that returns a different number of values from
					// indexing past either array; with 3 children and 2 values, only the first 2
					// children are written.
					for (int i = 0, count = Math.Min(sourceBindingExpressions.Count, sourceValues.Length); i < count; i++) {
						sourceBindingExpressions[i].SetValue(values, sourceValues[i], context);
					}
				}
			}
		}
	}
}
