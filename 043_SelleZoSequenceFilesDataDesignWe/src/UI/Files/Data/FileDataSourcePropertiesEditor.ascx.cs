/*
 * Embeds the designer-window view of a nested component designer into PropertiesPlaceHolder so the
 * properties of the page's file definition can be edited. The designer host is created lazily with
 * this control as its IComponentResolutionService, which resolves the component to the page's file
 * definition. The view is inserted at Load, or failing that at PreRender, at most once per
 * request.
 */
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;
using System;
using System.ComponentModel.Design;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Files.Data.Design.Web.UI.Files.Data
{
    public class FileDataSourcePropertiesEditor : ComponentDesignerView<EntityDataModel>, IComponentResolutionService
    {
        /// <summary>
        /// A plain field, not ViewState, so the view is added again on each request.
        /// </summary>
        private bool designerLoaded;
        private IComponentDesignerHost fileDataSourceDesignerHost;

        protected PlaceHolder PropertiesPlaceHolder;

        private IFileDataSourceEditor Editor
        {
            get { return Page as IFileDataSourceEditor; }
        }

        public IComponentDesignerHost FileDataSourceDesignerHost
        {
            get
            {
                if (fileDataSourceDesignerHost == null)
                {
                    // Created lazily from the current context and this view's Host, with this
                    // control registered so the designer obtains its component through
                    // GetComponent below.
                    fileDataSourceDesignerHost = new ComponentDesignerHost(Context, Host);
                    fileDataSourceDesignerHost.AddService(typeof(IComponentResolutionService), this);
                }

                return fileDataSourceDesignerHost;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            EnsureDataSourcePropertiesDesigner();
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Retried at PreRender in case the data source or its file definition was not yet
            // available at Load.
            EnsureDataSourcePropertiesDesigner();
        }

        public override void SaveTo(EntityDataModel component)
        {
        }

        private void EnsureDataSourcePropertiesDesigner()
        {
            if (designerLoaded)
            {
                return;
            }

            // Nothing is added unless the page is an IFileDataSourceEditor whose data source has a
            // file definition and the designer returns a Control for the designer window.
            if (Editor?.DataSourceDefinition != null)
            {
                if (Editor?.DataSourceDefinition.FileDefinition != null)
                {
                    var designer = FileDataSourceDesignerHost.Designer;

                    if (designer != null)
                    {
                        if (designer.GetView(WebDesignerWindowType.DesignerWindow) is Control control)
                        {
                            // A fixed ID keeps the control's ID the same across requests so its
                            // posted state maps back to it.
                            control.ID = "FileDataSourceEditorControl";

                            PropertiesPlaceHolder.Controls.Add(control);

                            designerLoaded = true;
                        }
                    }
                }
            }
        }

        #region IComponentResolutionService Members

        string IComponentResolutionService.BaseQuery
        {
            get { return string.Empty; }
        }

        object IComponentResolutionService.GetComponent(IComponentDesignerHost host, object parent)
        {
            // Host and parent are ignored; the page's current file definition is returned.
            return Editor.DataSourceDefinition.FileDefinition;
        }

        #endregion
    }
}
