/*
 * Ordered list of where expressions that also carries their parameters and takes part in ASP.NET
 * view state. SaveViewState packs the parameter collection's state and a copy of the expressions
 * into a two-element array. LoadViewState unpacks that array and appends the expressions to the
 * list. The parameters and the state bag are not serialized and are created on first use.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;

#endregion

namespace SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.DataSource
{
    /// <summary>
    /// A list (collection) of EntityDataSourceWhereExpression settings.
    /// </summary>
    [Serializable]
    internal sealed class EntityDataSourceWhereStatement : List<EntityDataSourceWhereExpression>, IStateManager
    {
        /// <summary>
        /// Not serialized, so after deserialization it is null; the ViewState getter then recreates
        /// it and starts it tracking if tracking was already on.
        /// </summary>
        [NonSerialized]
        private StateBag viewState;

        private StateBag ViewState
        {
            get
            {
                if (viewState == null)
                {
                    viewState = new StateBag();
                    if (tracking)
                    {
                        ((IStateManager)viewState).TrackViewState();
                    }
                }
                return viewState;
            }
        }

        /// <summary>
        /// Serialized, unlike the bag and the parameters, so the tracking flag survives a round
        /// trip.
        /// </summary>
        private bool tracking;

        [NonSerialized]
        private ParameterCollection parameters;

        /// <summary>
        /// Created on first access with tracking started, so later changes are recorded for
        /// SaveViewState.
        /// </summary>
        internal ParameterCollection Parameters
        {
            get
            {
                if (parameters == null)
                {
                    parameters = new ParameterCollection();
                    ((IStateManager)parameters).TrackViewState();
                }
                return parameters;
            }
        }

        /// <summary>
        /// Joins the expressions with " &amp;&amp; ", and the counter grows only when a separator
        /// is added. Three expressions give a &amp;&amp; b &amp;&amp; c, one gives no separator,
        /// and none gives an empty string.
        /// </summary>
        public override string ToString()
        {
            StringBuilder whereClause = new StringBuilder();
            int i = 0;
            foreach (EntityDataSourceWhereExpression w in this)
            {
                whereClause.Append(w.ToString());
                if (i < this.Count - 1)
                {
                    whereClause.Append(" && ");
                    i++;
                }
            }

            return whereClause.ToString();
        }

        internal EntityDataSourceWhereStatement()
		{
            this.viewState = new StateBag();
        }

		internal void RemoveExpression(EntityDataSourceWhereExpression expression)
		{
			// Parameters are only touched when the expression was actually in the list. The first
			// parameter whose name matches, ignoring case, is removed, and the loop stops right
			// after that change to the collection.
			if (this.Remove(expression))
			{
				foreach (Parameter param in this.Parameters)
				{
					if (string.Equals(param.Name, expression.ParameterName, StringComparison.OrdinalIgnoreCase))
					{
						this.parameters.Remove(param);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Suffixes the field name with how many expressions already use that field: none gives
		/// Age, two give Age2.
		/// </summary>
		internal string GetValidParameterName(string fieldName)
		{
			int cnt = this.Count(w => w.FieldName == fieldName);

            return cnt == 0 ? fieldName : fieldName + cnt;
        }

		bool IStateManager.IsTrackingViewState
		{
            get { return this.tracking; }
        }

		/// <summary>
		/// Expects the array from SaveViewState: slot 0 holds the parameter state and slot 1 the
		/// expressions, which are added after any already in the list.
		/// </summary>
		void IStateManager.LoadViewState(object state)
		{
            var vsa = (object[])state;

			if (vsa.Length < 1)
				throw new ArgumentException("Invalid WhereStatement View State");

			if (vsa[0] != null)
			{
                ((IStateManager)this.parameters).LoadViewState(vsa[0]);
            }

			if (vsa[1] != null)
			{
                var items = (object[])vsa[1];
                for (int i = 0; i < items.Length; i++) 
				{
					this.Add((EntityDataSourceWhereExpression)items[i]);
                }
            }
        }

		object IStateManager.SaveViewState()
		{
			object x = ((IStateManager)Parameters).SaveViewState();
			object y = ToArray();

			return new object[] { x, y };
        }

		/// <summary>
		/// The flag is set first so that the ViewState getter, if it builds the bag now, starts it
		/// tracking. That getter never returns null, so Parameters then always starts tracking too.
		/// </summary>
		void IStateManager.TrackViewState()
		{
            this.tracking = true;

			if (this.ViewState != null)
			{
                ((IStateManager)this.Parameters).TrackViewState();
            }
        }
    }
}
