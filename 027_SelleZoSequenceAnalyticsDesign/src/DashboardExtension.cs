/*
 * Extension helpers for dashboard design. They collect the data column ids that filters, visuals
 * and dimensions point to. They also sort a column's database type into date, string, signed
 * integral or floating point by first mapping it to a CLR type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Analytics.Design
{
	internal static class DashboardExtension
	{
		/// <summary>
		/// Takes the referenced column id of each condition in the filters and in their nested
		/// child filters.
		/// </summary>
		internal static IEnumerable<Guid> GetReferencedDataColumns(this IEnumerable<Filter> filters)
		{
		
			return filters.Flatten(f => f.ChildFilters).SelectMany(c => c.Conditions).Select(c => c.DataColumnReference.ToId);
		}

		internal static IEnumerable<Guid> GetReferencedDataColumns(this IEnumerable<Visual> visuals)
		{
			var result=new List<Guid>();

			// Chart visuals add ids from both their series and category groups, gauges add their
			// data field, and tabular details add ids only when they have a reference. Duplicate
			// ids are kept.
			result.AddRange(visuals.OfType<ChartVisual>().SelectMany(v => v.SeriesGroups).Select(v => v.DataColumnReference.ToId));
			result.AddRange(visuals.OfType<ChartVisual>().SelectMany(v => v.CategoryGroups).Select(v => v.DataColumnReference.ToId));
			result.AddRange(visuals.OfType<GaugeVisual>().Select(v => v.ChartDataField.DataColumnReference.ToId));
			result.AddRange(visuals.OfType<TabularVisual>().SelectMany(v => v.Details)
				.Where(v => v.DataColumnReference!=null).Select(d => d.DataColumnReference.ToId));
			return result;
		}


		internal static IEnumerable<Guid> GetReferencedDataColumns(this IEnumerable<Dimension> dimensions)
		{
			return dimensions.Select(d => d.DataColumnReference.ToId);
		}


		internal static bool IsDateType(this DataColumn dataColumn)
		{
			return  TypeUtil.IsDateType(DbTypeConvertor.ToType(dataColumn.Type));
		}

		internal static bool IsStringType(this DataColumn dataColumn)
		{
			return typeof(string) == TypeUtil.GetNonNullableType(DbTypeConvertor.ToType(dataColumn.Type));
		}

		/// <summary>
		/// Only SByte, Int16, Int32 and Int64 give true, with or without a Nullable wrapper;
		/// unsigned, byte and enum columns give false.
		/// </summary>
		internal static bool IsIntegralTypeColumn(this DataColumn dataColumn)
		{
			return IsSignedIntegralType(DbTypeConvertor.ToType(dataColumn.Type));
		}

		internal static bool HasFloatingPoint(this DataColumn dataColumn)
		{
			return TypeUtil.HasFloatingPoint(DbTypeConvertor.ToType(dataColumn.Type));
		}

		#region Attached methods

		private static IEnumerable<T> Flatten<T>(this IEnumerable<T> hierarchy, Func<T, IEnumerable<T>> f)
		{
			return hierarchy.SelectMany(c => f(c).Flatten(f).Concat(hierarchy));
		}

		/// <summary>
		/// The Nullable wrapper is removed first, so int? gives 2. The codes are 1 for Char,
		/// Single, Double and Decimal, 2 for signed integers and 3 for unsigned ones. Enums and all
		/// other types give 0.
		/// </summary>
		private static int GetNumericTypeKind(Type type)
		{
			type = TypeUtil.GetNonNullableType(type);
			if (type.IsEnum)
				return 0;

			switch (Type.GetTypeCode(type))
			{
				case TypeCode.Char:
				case TypeCode.Single:
				case TypeCode.Double:
				case TypeCode.Decimal:
					return 1;
				case TypeCode.SByte:
				case TypeCode.Int16:
				case TypeCode.Int32:
				case TypeCode.Int64:
					return 2;
				case TypeCode.Byte:
				case TypeCode.UInt16:
				case TypeCode.UInt32:
				case TypeCode.UInt64:
					return 3;
				default:
					return 0;
			}
		}

		private static bool IsSignedIntegralType(Type type)
		{
			return GetNumericTypeKind(type) == 2;
		}

		private static bool IsUnsignedIntegralType(Type type)
		{
			return GetNumericTypeKind(type) == 3;
		}

		#endregion

	}

}
