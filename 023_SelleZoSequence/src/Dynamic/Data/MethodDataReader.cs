/*
 * Keeps an owner value and walks the items drawn from an enumerable, giving expression code the
 * current item through IMethodDataReader and letting the binder side reposition it through
 * IMethodDataResult.
 */
using System.Collections;
using System.Linq;
using System.Reflection;

using SelleZo.Sequence.Dynamic;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Expressions.Compilation;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Dynamic.Data
{
	internal class MethodDataReader<T, U> : IMethodDataReader, IMethodDataResult, IDataSourceExpressionNormalizerHelper
	{
		private IEnumerable ds;
		private U[] items;
		private int index;
		private MethodBinder binder;
		private readonly T owner;
		private U item;
		private MethodView method;

		public MethodDataReader(T owner, IEnumerable ds)
			: this(owner, ds, null)
		{

		}

		// ReSharper disable once MemberCanBePrivate.Global
		// Invoked through reflection by MethodBinder
		internal MethodDataReader(T owner, IEnumerable ds, MethodBinder binder)
		{
			this.owner = owner;
			this.ds = ds;
			// Starts before the first item, so Item stays default until MoveNext or MoveTo is
			// called.
			this.index = -1;
			this.binder = binder;
		}

		public T Owner => owner;

		public U Item => item;

		public MethodView Method
		{
			get
			{
                // ReSharper disable once PossibleNullReferenceException
                if (this.method == null && binder != null && binder.MethodInstance != null)
				{
					this.method = new MethodView(binder.MethodInstance);
				}

				return this.method;
			}
		}

		object IMethodDataReader.Owner => Owner;

		object IMethodDataReader.Item => Item;

		object IMethodDataReader.GetMemberValue(string expression)
		{
			// ReSharper disable once ConvertIfStatementToReturnStatement
			if (binder != null)
			{
				return binder.GetMemberValue(this, expression);
			}

			return null;
		}

		public bool MoveNext()
		{
			// Items are copied to an array on the first move, so later changes to ds are not seen,
			// and an element that is not a U makes Cast throw.
			EnsureItems();
			index++;

			// With two items, successive calls reach indexes 0, 1 and 2, returning true, true,
			// then false with Item reset to default.
			bool hasItem = index < items.Length;
			this.item = hasItem ? items[index] : default(U);

			return hasItem;
		}

		public void MoveTo(int index)
		{
			EnsureItems();
			this.index = index;
			// An out-of-range index, including -1, is kept as is and leaves a default Item.
			this.item = this.index >= 0 && this.index < this.items.Length ? this.items[this.index] : default(U);
		}

		private void EnsureItems()
		{
			if (this.items == null)
			{
				this.items = ds == null ? new U[] { } : ds.Cast<U>().ToArray();
			}
		}

		IMethodDataReader IMethodDataResult.Reader => this;

		MethodBinder IMethodDataResult.Binder => binder;

		void IMethodDataResult.SetCurrent(object instance)
		{
			// Replaces the current item without moving the index.
			this.item = (U)instance;
		}

		MethodDefinition IDataSourceExpressionNormalizerHelper.Method => binder?.MethodDefinition;
	}
}
