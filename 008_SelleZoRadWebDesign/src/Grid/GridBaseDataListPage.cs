using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// A component editor page of the grid that hosts a property page control
    /// (GridPropertyPageControlBase): it gives the control the grid and its designer and lets it
    /// mark the page loading or dirty. Its DataSourceItem classes describe the data source the
    /// columns page offers fields from.
    /// </summary>
    internal class GridBaseDataListPage : ComponentEditorPage
    {
        /// <summary>The grid the page edits.</summary>
        public System.Web.UI.Control GetBaseControl()
        {
            return Component as System.Web.UI.Control;
        }

        /// <summary>The designer of the grid the page edits.</summary>
        public RadGridDesigner GetBaseDesigner()
        {
            IComponent component = Component;
            if (component == null || component.Site == null)
            {
                return null;
            }
            IDesignerHost host = (IDesignerHost)component.Site.GetService(typeof(IDesignerHost));
            return host == null ? null : host.GetDesigner(component) as RadGridDesigner;
        }

        public new void EnterLoadingMode()
        {
            base.EnterLoadingMode();
        }

        public new void ExitLoadingMode()
        {
            base.ExitLoadingMode();
        }

        public new bool IsLoading()
        {
            return base.IsLoading();
        }

        public new void SetDirty()
        {
            base.SetDirty();
        }

        protected override void LoadComponent()
        {
            foreach (System.Windows.Forms.Control child in Controls)
            {
                IGridPropertyPageControl page = child as IGridPropertyPageControl;
                if (page != null)
                {
                    page.LoadComponent();
                }
            }
        }

        protected override void SaveComponent()
        {
            foreach (System.Windows.Forms.Control child in Controls)
            {
                IGridPropertyPageControl page = child as IGridPropertyPageControl;
                if (page != null)
                {
                    page.SaveComponent();
                }
            }
        }

        /// <summary>A data source on the page: its name and the fields of its first item.</summary>
        internal class DataSourceItem
        {
            private readonly string name;
            private readonly IEnumerable runtimeDataSource;

            public DataSourceItem(string name, IEnumerable runtimeDataSource)
            {
                this.name = name;
                this.runtimeDataSource = runtimeDataSource;
            }

            public string Name
            {
                get { return name; }
            }

            protected virtual IEnumerable RuntimeDataSource
            {
                get { return runtimeDataSource; }
            }

            /// <summary>The properties of the data source's items (of its first item, or of its item type), or null.</summary>
            public PropertyDescriptorCollection Fields
            {
                get
                {
                    IEnumerable source = RuntimeDataSource;
                    if (source == null)
                    {
                        return null;
                    }
                    ITypedList typedList = source as ITypedList;
                    if (typedList != null)
                    {
                        return typedList.GetItemProperties(new PropertyDescriptor[0]);
                    }
                    IEnumerator enumerator = source.GetEnumerator();
                    if (enumerator.MoveNext() && enumerator.Current != null)
                    {
                        return TypeDescriptor.GetProperties(enumerator.Current);
                    }
                    return null;
                }
            }

            public override string ToString()
            {
                return name;
            }
        }

        /// <summary>A data source that is a list source (a data set): its member lists are picked by <see cref="CurrentDataMember"/>.</summary>
        internal class ListSourceDataSourceItem : DataSourceItem
        {
            private readonly IListSource listSource;

            public ListSourceDataSourceItem(string name, IListSource listSource)
                : base(name, null)
            {
                this.listSource = listSource;
            }

            public string CurrentDataMember { get; set; }

            protected override IEnumerable RuntimeDataSource
            {
                get
                {
                    IList list = listSource.GetList();
                    if (!listSource.ContainsListCollection || list == null)
                    {
                        return list;
                    }
                    ITypedList members = list as ITypedList;
                    if (members == null)
                    {
                        return null;
                    }
                    PropertyDescriptorCollection memberProperties = members.GetItemProperties(new PropertyDescriptor[0]);
                    if (memberProperties.Count == 0)
                    {
                        return null;
                    }
                    PropertyDescriptor member = string.IsNullOrEmpty(CurrentDataMember)
                        ? memberProperties[0]
                        : memberProperties.Find(CurrentDataMember, true);
                    return member == null || list.Count == 0 ? null : member.GetValue(list[0]) as IEnumerable;
                }
            }
        }
    }
}
