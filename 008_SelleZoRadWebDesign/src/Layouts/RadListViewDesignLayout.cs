using System.Collections.ObjectModel;
using System.ComponentModel.Design;
using System.Web.UI;
using System.Web.UI.Design;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// A layout of the list view (grid, flow, unordered list, floated tiles): builds the list
    /// view's templates for the data source's fields and, in <see cref="ApplyLayout"/>, puts them
    /// on the list view with the chosen command buttons, insert position and pager.
    /// </summary>
    internal abstract class RadListViewDesignLayout : DesignLayoutBase
    {
        public const string SelectButtonClassName = "rlvBSel";
        public const string EditButtonClassName = "rlvBEdit";
        public const string DeleteButtonClassName = "rlvBDel";
        public const string InsertButtonClassName = "rlvBAdd";
        public const string UpdateButtonClassName = "rlvBUpdate";
        public const string CancelButtonClassName = "rlvBCancel";

        protected RadListViewDesignLayout(IDesignerHost designerHost, IDataSourceFieldSchema[] fieldSchema)
            : base(designerHost, fieldSchema)
        {
        }

        /// <summary>The list view the layout is being applied to.</summary>
        protected RadListView ListView { get; private set; }

        protected abstract ITemplate CreateLayoutTemplate(string skinName, string itemPlaceholderID, bool hasButtons);

        protected abstract ITemplate CreateItemTemplate(string skinName, bool enableSelection, bool enableDeleting, bool enableEditing, bool hasButtons, bool isDynamic);

        protected abstract ITemplate CreateAlternatingItemTemplate(string skinName, bool enableSelection, bool enableDeleting, bool enableEditing, bool hasButtons, bool isDynamic);

        protected abstract ITemplate CreateSelectedItemTemplate(string skinName, bool enableDeleting, bool enableEditing, bool hasButtons, bool isDynamic);

        protected abstract ITemplate CreateEditItemTemplate(string skinName, bool isDynamic, bool hasButtons);

        protected abstract ITemplate CreateInsertItemTemplate(string skinName, bool isDynamic, bool hasButtons);

        /// <summary>The layouts the list view designer offers for the given schema.</summary>
        public static Collection<RadListViewDesignLayout> GetLayouts(IDesignerHost designerHost, IDataSourceViewSchema schema)
        {
            IDataSourceFieldSchema[] fields = schema != null ? schema.GetFields() : null;
            Collection<RadListViewDesignLayout> layouts = new Collection<RadListViewDesignLayout>();
            layouts.Add(new RadListViewDesignGridLayout(designerHost, fields));
            layouts.Add(new RadListViewDesignFlowLayout(designerHost, fields));
            layouts.Add(new RadListViewDesignUnorderedListLayout(designerHost, fields));
            layouts.Add(new RadListViewDesignFloatedTilesLayout(designerHost, fields));
            return layouts;
        }

        /// <summary>
        /// Replaces the list view's templates with the layout's: the frame (with the pager, if
        /// any), the item and alternating item, the selected item where selection is on, the edit
        /// item where editing is on, and the insert item where an insert position is chosen.
        /// </summary>
        public void ApplyLayout(RadListView listView, RadDataPager dataPager, string skinName, bool enableSelection, bool enableDeleting, bool enableEditing, RadListViewInsertItemPosition insertItemPosition, bool isDynamic)
        {
            ListView = listView;
            DataPager = dataPager;
            bool enableInserting = insertItemPosition != RadListViewInsertItemPosition.None;
            bool hasButtons = enableSelection || enableDeleting || enableEditing || enableInserting;

            listView.LayoutTemplate = CreateLayoutTemplate(skinName, listView.ItemPlaceholderID, hasButtons);
            listView.ItemTemplate = CreateItemTemplate(skinName, enableSelection, enableDeleting, enableEditing, hasButtons, isDynamic);
            listView.AlternatingItemTemplate = CreateAlternatingItemTemplate(skinName, enableSelection, enableDeleting, enableEditing, hasButtons, isDynamic);
            listView.SelectedItemTemplate = enableSelection ? CreateSelectedItemTemplate(skinName, enableDeleting, enableEditing, hasButtons, isDynamic) : null;
            listView.EditItemTemplate = enableEditing ? CreateEditItemTemplate(skinName, isDynamic, hasButtons) : null;
            listView.InsertItemTemplate = enableInserting ? CreateInsertItemTemplate(skinName, isDynamic, hasButtons) : null;
            listView.InsertItemPosition = insertItemPosition;
        }
    }
}
