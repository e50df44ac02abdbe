/*
 * Exposes a property of an EntityQueryBuilder's CachePolicy object as if it were a property of the
 * builder itself. Reads and writes are forwarded through the wrapped descriptor to
 * builder.CachePolicy, while any other component reads as null and ignores writes.
 */
namespace SelleZo.Sequence.Design.ComponentModel
{
	using System;
	using System.ComponentModel;
	using System.Linq;
	using SelleZo.Sequence.Data.Modeling;
	using SelleZo.Sequence.Data.Modeling.Emit;

	/// <summary>
	/// PropertyDescriptor proxy to  <see cref="EntityCachePolicy" /> for <see cref="T:EntityQueryBuilder"/> objects.
	/// </summary>
	internal sealed class CachePolicyPropertyDescriptor : PropertyDescriptor
	{
		private PropertyDescriptor owner;
		private Type componentType;

		/// <summary>
		/// componentType is reported as ComponentType in place of the wrapped descriptor's own
		/// component type.
		/// </summary>
		public CachePolicyPropertyDescriptor(Type componentType, PropertyDescriptor owner, params Attribute[] attributes)
			: base(owner, attributes)
		{
			this.componentType = componentType;
			this.owner = owner;
		}

		public override TypeConverter Converter
		{
			get { return this.owner.Converter; }
		}

		public override bool DesignTimeOnly
		{
			get { return this.owner.DesignTimeOnly; }
		}

		public override bool IsReadOnly
		{
			get
			{
				// A ReadOnlyAttribute among this descriptor's attributes takes precedence over the
				// wrapped descriptor's read-only flag.
				ReadOnlyAttribute readOnly = Attributes.OfType<ReadOnlyAttribute>().FirstOrDefault();
				if (readOnly != null)
					return readOnly.IsReadOnly;

				return this.owner.IsReadOnly;
			}
		}

		public override Type PropertyType
		{
			get
			{
				return this.owner.PropertyType;
			}
		}

		public override Type ComponentType
		{
			get
			{
				return this.componentType;
			}
		}

		public override object GetValue(object component)
		{
			EntityQueryBuilder builder = component as EntityQueryBuilder;
			if (builder != null)
				return owner.GetValue(builder.CachePolicy);

			return null;
		}

		/// <summary>
		/// Reset is never offered, so ResetValue below has nothing to do.
		/// </summary>
		public override bool CanResetValue(object component)
		{
			return false;
		}

		public override void ResetValue(object component)
		{
			// No action taken.
		}

		public override void SetValue(object component, object value)
		{
			EntityQueryBuilder builder = component as EntityQueryBuilder;
			if (builder != null)
				owner.SetValue(builder.CachePolicy, value);
		}

		/// <summary>
		/// Returning false means the value is never marked for serialization through this
		/// descriptor.
		/// </summary>
		public override bool ShouldSerializeValue(object component)
		{
			return false;
		}
	}
}
