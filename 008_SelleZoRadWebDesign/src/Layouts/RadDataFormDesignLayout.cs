using System.Collections.ObjectModel;
using System.ComponentModel.Design;
using System.Web.UI;
using System.Web.UI.Design;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// A layout of the data form (left aligned, right aligned, inline block, ...): builds the data
    /// form's templates for the data source's fields and, in <see cref="ApplyLayout"/>, puts them
    /// on the data form with the chosen command buttons, insert position and pager.
    /// </summary>
    internal abstract class RadDataFormDesignLayout : DesignLayoutBase
    {
        protected RadDataFormDesignLayout(IDesignerHost designerHost, IDataSourceFieldSchema[] fieldSchema)
            : base(designerHost, fieldSchema)
        {
        }

        /// <summary>The data form the layout is being applied to.</summary>
        protected RadDataForm DataForm { get; private set; }

        /// <summary>The skin the layout is being applied with.</summary>
        protected string CurrentSkinName { get; private set; }

        /// <summary>Whether the data form renders in lightweight mode (its buttons then are lightweight too).</summary>
        protected bool IsLightweight { get; private set; }

        /// <summary>The classes of the layout's wrapper.</summary>
        protected abstract string CustomCssClass();

        protected abstract ITemplate CreateLayoutTemplate(string skinName, string itemPlaceholderID, bool RenderWrapper);

        protected abstract ITemplate CreateItemTemplate(string skinName, bool enableSelection, bool enableDeleting, bool enableEditing, bool hasButtons, bool isDynamic);

        protected abstract ITemplate CreateEditItemTemplate(string skinName, bool isDynamic);

        protected abstract ITemplate CreateInsertItemTemplate(string skinName, bool isDynamic, bool hasButtons);

        /// <summary>The layouts the data form designer offers for the given schema.</summary>
        public static Collection<RadDataFormDesignLayout> GetLayouts(IDesignerHost designerHost, IDataSourceViewSchema schema)
        {
            IDataSourceFieldSchema[] fields = schema != null ? schema.GetFields() : null;
            Collection<RadDataFormDesignLayout> layouts = new Collection<RadDataFormDesignLayout>();
            layouts.Add(new RadDataFormDesignLayoutLeftAligned(designerHost, fields));
            layouts.Add(new RadDataFormDesignLayoutLeftAligned(designerHost, fields, "RightAligned"));
            layouts.Add(new RadDataFormDesignLayoutLeftAligned(designerHost, fields, "InlineBlock"));
            return layouts;
        }

        /// <summary>
        /// Replaces the data form's templates with the layout's: the frame (with the pager, if
        /// any; in lightweight rendering the data form draws the wrapper with the layout's classes
        /// itself), the item, the edit item where editing is on, and the insert item where an
        /// insert position is chosen.
        /// </summary>
        public void ApplyLayout(RadDataForm dataForm, RadDataPager dataPager, string skinName, bool enableSelection, bool enableDeleting, bool enableEditing, RadDataFormInsertItemPosition insertItemPosition, bool isDynamic, bool lightweightRendering)
        {
            DataForm = dataForm;
            DataPager = dataPager;
            CurrentSkinName = skinName;
            IsLightweight = lightweightRendering;
            bool enableInserting = insertItemPosition != RadDataFormInsertItemPosition.None;
            bool hasButtons = enableSelection || enableDeleting || enableEditing || enableInserting;

            dataForm.LayoutTemplate = CreateLayoutTemplate(skinName, dataForm.ItemPlaceholderID, lightweightRendering && dataForm.RenderWrapper);
            dataForm.ItemTemplate = CreateItemTemplate(skinName, enableSelection, enableDeleting, enableEditing, hasButtons, isDynamic);
            dataForm.EditItemTemplate = enableEditing ? CreateEditItemTemplate(skinName, isDynamic) : null;
            dataForm.InsertItemTemplate = enableInserting ? CreateInsertItemTemplate(skinName, isDynamic, hasButtons) : null;
            dataForm.InsertItemPosition = insertItemPosition;
            if (lightweightRendering && dataForm.RenderWrapper)
            {
                dataForm.CssClass = CustomCssClass();
            }
        }
    }
}
