/*
 * Base for the source and target halves of a binding. An item either records its binding directly
 * or hangs under a parent item, and Binding walks up the parent chain to the root. Culture is an
 * optional per-item culture.
 */
using System.Web.UI;
using SelleZo.Sequence.Utility;
using System.ComponentModel;
using System.Globalization;
using System.ComponentModel.Design.Serialization;

namespace SelleZo.Sequence.Web.UI
{
	public abstract class BindingItemBase
	{

		#region Instance Fields

		private CultureInfo culture;
        private BindingBase binding;
		private BindingItemBase parentBindingItem;

		#endregion

		#region Constructors

		protected BindingItemBase()
		{
		}

		internal BindingItemBase(BindingItemBase parentBindingItem)
		{
			this.parentBindingItem = parentBindingItem;
		}

        internal BindingItemBase(BindingBase binding)
        {
            this.binding = binding;
        }

		#endregion

		#region Instance Properties

		[DefaultValue(null)]
		[Category("Data")]
		public CultureInfo Culture
		{
			get { return this.culture; }
			set { this.culture = value; }
		}

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public BindingBase Binding
        {
            get 
            {
                // A parent takes precedence over this item's own field. Example: child under
                // parent under root, where the root holds binding B, gives B for all three.
                if (this.parentBindingItem != null)
                    return this.parentBindingItem.Binding;
                else
                    return this.binding;
            }
        }


		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public BindingItemBase ParentBindingItem
		{
			get { return this.parentBindingItem; }
		}
		#endregion

		#region Instance Methods

		/// <summary>
		/// Internal setters let the owning binding and BindingItemCollection attach and detach
		/// items.
		/// </summary>
		internal void SetBinding(BindingBase binding)
		{
			this.binding = binding;
		}

		internal void SetParentBindingItem(BindingItemBase parentBindingItem)
		{
			this.parentBindingItem = parentBindingItem;
		}

		#endregion
	}
}
