/*
 * Adapts a reflected method parameter to EntityParameter by combining its CLR metadata with an
 * optional EntityParameterAttribute. When the attribute is absent, a default-constructed attribute
 * is used, so every attribute-backed property returns that attribute's defaults instead of failing
 * on null.
 */
using System;
using System.Reflection;
using SelleZo.Sequence.DataAnnotations;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Data.Modeling
{
	internal class AttributedEntityParameter : EntityParameter
	{
		#region Private Fields

		private IReflectedParameter parameter;
		private EntityParameterAttribute parameterAttr;
		private EntityQuery declaringQuery;

		#endregion

		#region Constructors

		public AttributedEntityParameter(EntityQuery declaringQuery, IReflectedParameter parameter)
		{
			this.declaringQuery = declaringQuery;
			this.parameter = parameter;

			this.parameterAttr = (EntityParameterAttribute)this.parameter.GetAttribute(typeof(EntityParameterAttribute));
			if (this.parameterAttr == null)
				this.parameterAttr = new EntityParameterAttribute();
		}

		#endregion

		#region EntityParameter Members

		public override string Name
		{
			get { return parameter.Name; }
		}

		public override EntityQuery DeclaringQuery
		{
			get { return this.declaringQuery; }
		}

		public override ParameterInfo ClrParameter
		{
			get { return this.parameter.UnderlyingParameter; }
		}

		public override Type ClrType
		{
			get { return this.parameter.UnderlyingParameter.ParameterType; }
		}

		public override EntityTypeKind TypeKind
		{
			get { return this.parameterAttr.TypeKind; }
		}

		public override bool Nullable
		{
			get { return this.parameterAttr.Nullable; }
		}

		public override EntityParameterMask Mask
		{
			get { return this.parameterAttr.Mask; }
		}

		/// <summary>
		/// Direction flags are ORed with the CLR flags. For example, an out parameter whose Mask
		/// has In reports true for both IsIn and IsOut, and the mask can add a direction but never
		/// remove one the CLR parameter has.
		/// </summary>
		public override bool IsIn
		{
			get { return (this.parameterAttr.Mask & EntityParameterMask.In) != 0 || this.ClrParameter.IsIn; }
		}

		public override bool IsOut
		{
			get { return (this.parameterAttr.Mask & EntityParameterMask.Out) != 0 || this.ClrParameter.IsOut; }
		}

		public override bool IsReturnValue
		{
			get { return (this.parameterAttr.Mask & EntityParameterMask.ReturnValue) != 0 || this.ClrParameter.IsRetval; }
		}

		public override string DataSourceName
		{
			get
			{
				// Only null falls back to the parameter's own name, so a parameter named id maps
				// to id, while an explicit empty string is returned as given.
				if (this.parameterAttr.DataSourceName != null)
					return parameterAttr.DataSourceName;

				return Name;
			}
		}

		public override string DataSourceExpression
		{
			get { return this.parameterAttr.DataSourceExpression; }
		}

		public override string DataSourceType
		{
			get { return this.parameterAttr.DataSourceType; }
		}
		#endregion
	}
}
