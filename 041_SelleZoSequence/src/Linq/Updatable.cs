using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace SelleZo.Sequence.Linq
{
	/// <summary>
	/// A queryable table that takes inserts, updates and deletes through <see cref="Updatable"/>.
	/// </summary>
	public interface IUpdatable : IQueryable
	{
	}

	/// <summary>
	/// Immediate inserts, updates and deletes on a table. Each call is handed to the table's
	/// provider as a call to itself, which the provider carries out.
	/// </summary>
	public static class Updatable
	{
		internal static readonly MethodInfo InsertMethod = typeof(Updatable).GetMethod("Insert");
		internal static readonly MethodInfo UpdateMethod = typeof(Updatable).GetMethod("Update");
		internal static readonly MethodInfo DeleteMethod = typeof(Updatable).GetMethod("Delete");

		/// <summary>
		/// Inserts the instance; returns the inserted instance (with the values the store made), or
		/// what the result selector makes of it.
		/// </summary>
		public static object Insert(IUpdatable collection, object instance, LambdaExpression resultSelector)
		{
			return collection.Provider.Execute(Expression.Call(InsertMethod,
				Expression.Convert(collection.Expression, typeof(IUpdatable)),
				Expression.Constant(instance),
				Expression.Constant(resultSelector, typeof(LambdaExpression))));
		}

		/// <summary>
		/// Writes the instance's values to the rows the check selects; returns the number of rows
		/// updated, or what the result selector makes of the instance.
		/// </summary>
		public static object Update(IUpdatable collection, object instance, LambdaExpression updateCheck, LambdaExpression resultSelector)
		{
			return collection.Provider.Execute(Expression.Call(UpdateMethod,
				Expression.Convert(collection.Expression, typeof(IUpdatable)),
				Expression.Constant(instance),
				Expression.Constant(updateCheck, typeof(LambdaExpression)),
				Expression.Constant(resultSelector, typeof(LambdaExpression))));
		}

		/// <summary>
		/// Deletes the rows the check selects; returns how many.
		/// </summary>
		public static int Delete(IUpdatable collection, LambdaExpression deleteCheck)
		{
			return (int)collection.Provider.Execute(Expression.Call(DeleteMethod,
				Expression.Convert(collection.Expression, typeof(IUpdatable)),
				Expression.Constant(deleteCheck, typeof(LambdaExpression))));
		}
	}
}
