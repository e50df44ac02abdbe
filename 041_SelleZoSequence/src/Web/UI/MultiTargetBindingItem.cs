/*
 * Groups several target items under one converter that maps between their combined values and the
 * single source value. The item holds its child items, the converter and its parameter. Its
 * expression builds one child expression per item and uses an IMultiValueConverter in both
 * directions. A child may itself be a MultiTargetBindingItem, so groups can nest.
 */
namespace SelleZo.Sequence.Web.UI {
	using System;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using System.Web.UI;
	using SelleZo.Sequence.Utility;

	[ParseChildren(typeof(TargetBindingItemBase))]
	public class MultiTargetBindingItem : TargetBindingItemBase {
		private TargetBindingItemCollection bindings;
		private object converter;
		private string converterParameter;

		public MultiTargetBindingItem() {
		}

		internal MultiTargetBindingItem(BindingItemBase parentBindingItem) :
			base(parentBindingItem) {
		}

		internal MultiTargetBindingItem(BindingBase binding) :
			base(binding) {
		}

		[DefaultValue((string)null)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[MergableProperty(false)]
		public TargetBindingItemCollection Bindings {
			get {
				// Created on first access with this item as owner, so markup parsing and code
				// share one collection.
				if (bindings == null) {
					bindings = new TargetBindingItemCollection(this);
				}
				return bindings;
			}
		}

		[DefaultValue((string)null)]
		[Category("Data")]
		[TypeConverter(typeof(ValueConverterTypeConverter))]
		public object Converter {
			get {
				return converter;
			}
			set {
				converter = value;
			}
		}

		[DefaultValue((string)null)]
		[Category("Data")]
		public string ConverterParameter {
			get {
				return converterParameter;
			}
			set {
				converterParameter = value;
			}
		}

		internal override TargetBindingItemExpressionBase CreateExpression(BindingExpression bindingExpression) {
			return new MultiTargetBindingItemExpression(this, bindingExpression);
		}
	}

	internal sealed class MultiTargetBindingItemExpression : TargetBindingItemExpressionBase {
		private MultiTargetBindingItem bindingItem;
		private ReadOnlyCollection<TargetBindingItemExpressionBase> targetBindingExpressions;

		internal MultiTargetBindingItemExpression(MultiTargetBindingItem bindingItem, BindingExpression bindingExpression) :
			base(bindingItem, bindingExpression) {
			this.bindingItem = bindingItem;

			System.Collections.Generic.List<TargetBindingItemExpressionBase> targetBindingExpressions = new System.Collections.Generic.List<TargetBindingItemExpressionBase>();
			foreach (TargetBindingItemBase targetBinding in bindingItem.Bindings) {
				targetBindingExpressions.Add(targetBinding.CreateExpression(bindingExpression));
			}
			this.targetBindingExpressions = targetBindingExpressions.AsReadOnly();
		}

		/// <summary>
		/// A group of targets has no single type; parents pass typeof(object) for nested groups
		/// instead of reading this.
		/// </summary>
		internal override Type Type {
			get {
				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Reads every child's current target value in order, then asks the converter for one value
		/// of the source expression's type; without a converter it returns null.
		/// </summary>
		internal override object GetValue(BindingContext context) {
			object value = null;

			object[] targetValues = new object[targetBindingExpressions.Count];
			for (int i = 0; i < targetBindingExpressions.Count; i++) {
				targetValues[i] = targetBindingExpressions[i].GetValue(context);
			}
			BindingExpression bindingExpression = BindingExpression;
			IMultiValueConverter converter = ConverterHelper.GetMultiValueConverter(bindingItem.Converter, bindingExpression.Owner);
			if (converter != null) {
				value = converter.ConvertTo(targetValues, bindingExpression.SourceBindingExpression.Type, bindingItem.ConverterParameter, bindingItem.Culture, bindingExpression.Owner);
			}
			return value;
		}

		internal override void SetValue(object value, BindingContext context) {
			// This starts as an array of nulls sized to the child count, so when no converter is
			// set every child receives null.
			object[] targetValues = new object[targetBindingExpressions.Count];

			Type[] targetTypes = new Type[targetBindingExpressions.Count];
			for (int i = 0; i < targetBindingExpressions.Count; i++) {
				// A nested group would throw from Type, so the converter is told to produce object
				// for that position.
				targetTypes[i] = (targetBindingExpressions[i] is MultiTargetBindingItemExpression) ? typeof(object) : targetBindingExpressions[i].Type;
			}
			BindingExpression bindingExpression = BindingExpression;
			IMultiValueConverter converter = ConverterHelper.GetMultiValueConverter(bindingItem.Converter, bindingExpression.Owner);
			if (converter != null) {
				targetValues = converter.ConvertFrom(value, targetTypes, bindingItem.ConverterParameter, bindingItem.Culture, bindingExpression.Owner);
			}
			// A converter that returns null leaves every child untouched. It must otherwise return
			// at least one value per child, since the loop indexes targetValues up to the child
			// count.
			if (targetValues != null) {
				for (int i = 0; i < targetBindingExpressions.Count; i++) {
					// When the context carries a cache, plain children store their value there,
					// keyed by their expression, instead of writing the control now. Nested groups
					// are always set directly so they can split their share further.
					if (context.TargetBindingItemExpressionCache != null && !(targetBindingExpressions[i] is MultiTargetBindingItemExpression)) {
						context.TargetBindingItemExpressionCache[targetBindingExpressions[i]] = targetValues[i];
					} else {
						targetBindingExpressions[i].SetValue(targetValues[i], context);
					}
				}
			}
		}
	}
}
