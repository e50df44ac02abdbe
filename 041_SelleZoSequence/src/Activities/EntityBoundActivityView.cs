/*
 * Expression view over an entity-bound activity. Its Data member gives expressions a data model
 * view built from the activity's DataModel. The view is created on first access and then cached in
 * the item store under "DataContext".
 */
using System;
using System.ComponentModel;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Expressions.Compilation;

namespace SelleZo.Sequence.Activities
{
    [DesignerAttribute("SelleZo.Sequence.Design.Expressions.EntityBoundActivityExpressionTreeDesigner, SelleZo.Sequence.Extensions.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", "SelleZo.Sequence.Design.Expressions.IExpressionTreeDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    [ExpressionDefaultMemberAttribute("Data")]
    public class EntityBoundActivityView : ActivityView
    {
        /// <summary>
        /// The argument must also be an Activity; otherwise the cast throws.
        /// </summary>
        public EntityBoundActivityView(IEntityBoundActivity activity)
            : base((Activity)activity)
        {
        }

        [EntityBoundActivityViewExpressionNormalizer]
        public Data.EntityDataModelView Data
        {
            get
            {
                Data.EntityDataModelView view = GetItem<Data.EntityDataModelView>("DataContext");
                if (view == null)
                {
                    view = new Data.EntityDataModelView(CreateDataContext());
                    SetItem("DataContext", view);
                }

                return view;
            }
        }

        /// <summary>
        /// Only called when no cached view exists. An override therefore changes the context used
        /// on the first Data read, and later reads reuse the cached view.
        /// </summary>
        protected virtual Data.DataContext CreateDataContext()
        {
            return EntityBoundActivityDataContextManager.CreateDataContext(((IEntityBoundActivity)Activity).DataModel, Owner);
        }
    }
}
