namespace SelleZo.Sequence.Design.ComponentModel
{
	using System;
	using System.ComponentModel;
	using SelleZo.Sequence.Data.Modeling;
	using SelleZo.Sequence.Data.Modeling.Emit;
	using SelleZo.Sequence.Dynamic;

	/// <summary>
	/// The "Mask" of a service data source's parameter, shown in the binding editor's property grid beside the
	/// selected binding: it reads and writes the mask of the query parameter named after the binding.
	/// </summary>
	internal sealed class ParameterMaskPropertyDescriptor : PropertyDescriptor
	{
		private EntityQueryBuilder query;

		public ParameterMaskPropertyDescriptor(EntityQueryBuilder query, params Attribute[] attributes)
			: base("Mask", attributes)
		{
			this.query = query;
		}

		public override Type ComponentType
		{
			get { return typeof(NamedTypeBinding); }
		}

		public override bool IsReadOnly
		{
			get { return false; }
		}

		public override Type PropertyType
		{
			get { return typeof(EntityParameterMask); }
		}

		private EntityParameterBuilder GetParameter(object component)
		{
			NamedTypeBinding binding = component as NamedTypeBinding;
			if (binding == null || this.query == null)
			{
				return null;
			}
			return this.query.GetParameter(binding.Name);
		}

		/// <summary>
		/// A binding with no parameter of its name reads as null.
		/// </summary>
		public override object GetValue(object component)
		{
			EntityParameterBuilder parameter = GetParameter(component);
			return parameter == null ? (object)null : parameter.Mask;
		}

		public override void SetValue(object component, object value)
		{
			EntityParameterBuilder parameter = GetParameter(component);
			if (parameter != null)
			{
				parameter.Mask = (EntityParameterMask)value;
				OnValueChanged(component, EventArgs.Empty);
			}
		}

		public override bool CanResetValue(object component)
		{
			return false;
		}

		public override void ResetValue(object component)
		{
		}

		public override bool ShouldSerializeValue(object component)
		{
			return false;
		}
	}
}
