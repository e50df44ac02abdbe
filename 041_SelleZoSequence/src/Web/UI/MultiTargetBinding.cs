/*
 * A binding that connects one data field to several target items. The field settings DataField,
 * DataType, Nullable and DefaultValue are forwarded to a lazily created SourceBindingItem.
 * Bindings, Converter, ConverterParameter and Culture go to a lazily created
 * MultiTargetBindingItem, so the converter set here combines and splits target values rather than
 * converting the source. CreateExpression hands both items to a MultiTargetBindingExpression.
 */
namespace SelleZo.Sequence.Web.UI {
	using System;
	using System.ComponentModel;
	using System.Drawing.Design;
	using System.Web.UI;
	using SelleZo.Sequence.Utility;

	/// <summary>
	/// Inner markup elements are parsed as TargetBindingItemBase items.
	/// </summary>
	[ParseChildren(typeof(TargetBindingItemBase))]
	public sealed class MultiTargetBinding : BindingBase, IBindingSourceContainer {
		private SourceBindingItem sourceBinding;
		private MultiTargetBindingItem targetBinding;

		[DefaultValue("")]
		[Category("Data")]
		public string DataField {
			get {
				return SourceBinding.DataField;
			}
			set {
				SourceBinding.DataField = value;
			}
		}

		[DefaultValue(BindingDataType.Empty)]
		[Category("Data")]
		public BindingDataType DataType {
			get {
				return SourceBinding.DataType;
			}
			set {
				SourceBinding.DataType = value;
			}
		}

		[Category("Data")]
		public bool Nullable {
			get {
				return SourceBinding.Nullable;
			}
			set {
				SourceBinding.Nullable = value;
			}
		}

		[DefaultValue("")]
		[Category("Data")]
		public string DefaultValue {
			get {
				return SourceBinding.DefaultValue;
			}
			set {
				SourceBinding.DefaultValue = value;
			}
		}

		[DefaultValue((string)null)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[MergableProperty(false)]
		public TargetBindingItemCollection Bindings {
			get {
				return TargetBinding.Bindings;
			}
		}

		[DefaultValue((string)null)]
		[Category("Data")]
		[TypeConverter(typeof(ValueConverterTypeConverter))]
		public object Converter {
			get {
				return TargetBinding.Converter;
			}
			set {
				TargetBinding.Converter = value;
			}
		}

		[DefaultValue((string)null)]
		[Category("Data")]
		public string ConverterParameter {
			get {
				return TargetBinding.ConverterParameter;
			}
			set {
				TargetBinding.ConverterParameter = value;
			}
		}

		[DefaultValue((string)null)]
		[Category("Data")]
		public System.Globalization.CultureInfo Culture {
			get {
				return TargetBinding.Culture;
			}
			set {
				TargetBinding.Culture = value;
			}
		}

		/// <summary>
		/// Both items are created on first access with this binding as owner, so any forwarded
		/// setter works no matter which property is set first.
		/// </summary>
		internal SourceBindingItem SourceBinding {
			get {
				if (sourceBinding == null) {
					sourceBinding = new SourceBindingItem(this);
				}
				return sourceBinding;
			}
		}

		internal MultiTargetBindingItem TargetBinding {
			get {
				if (targetBinding == null) {
					targetBinding = new MultiTargetBindingItem(this);
				}
				return targetBinding;
			}
		}

		internal override SourceBindingItemBase SourceBindingItemBase {
			get {
				return SourceBinding;
			}
		}

		internal override TargetBindingItemBase TargetBindingItemBase {
			get {
				return TargetBinding;
			}
		}

		internal override BindingExpression CreateExpression(BindingExpressionManager manager) {
			return new MultiTargetBindingExpression(this, manager);
		}

		/// <summary>
		/// On the source side this binding exposes no converter: the getter returns null and
		/// setting it throws, since conversion is configured on the target item.
		/// </summary>
		object IBindingSourceContainer.Converter {
			get {
				return null;
			}
			set {
				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Reading or writing the source-side converter parameter throws; use ConverterParameter,
		/// which belongs to the target item.
		/// </summary>
		object IBindingSourceContainer.ConverterParameter {
			get {
				throw new NotSupportedException();
			}
			set {
				throw new NotSupportedException();
			}
		}
	}
}
