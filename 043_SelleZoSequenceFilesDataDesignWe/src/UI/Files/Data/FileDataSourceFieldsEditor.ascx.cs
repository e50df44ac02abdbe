/*
 * Embeds the wizard view of a nested component designer into FieldsPlaceHolder so the fields of
 * the page's file definition can be edited. The control serves as its own
 * IComponentResolutionService, so the designer host it creates resolves its component to
 * Editor.DataSourceDefinition.FileDefinition. It tries to insert the view at both Load and
 * PreRender, stopping once a view has been added in the current request.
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
    public class FileDataSourceFieldsEditor : ComponentDesignerView<EntityDataModel>, IComponentResolutionService
    {
        /// <summary>
        /// A plain field, not ViewState, so the view is added again on each request.
        /// </summary>
        private bool designerLoaded;
        private IComponentDesignerHost fileDataSourceDesignerHost;

        protected UpdatePanel FileDataSourceFieldsUpdatePanel;
        protected PlaceHolder FieldsPlaceHolder;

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
            EnsureDataSourceFieldsDesigner();
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Retried at PreRender in case the data source or its file definition was not yet
            // available at Load.
            EnsureDataSourceFieldsDesigner();
        }

        public override void SaveTo(EntityDataModel component)
        {
        }

        private void EnsureDataSourceFieldsDesigner()
        {
            if (designerLoaded)
            {
                return;
            }

            // Nothing is added unless the page is an IFileDataSourceEditor whose data source has a
            // file definition and the designer returns a Control for the wizard window.
            if (Editor?.DataSourceDefinition != null)
            {
                if (Editor?.DataSourceDefinition.FileDefinition != null)
                {
                    var designer = FileDataSourceDesignerHost.Designer;

                    if (designer != null)
                    {
                        if (designer.GetView(WebDesignerWindowType.WizardWindow) is Control control)
                        {
                            // A fixed ID keeps the control's ID the same across requests so its
                            // posted state maps back to it.
                            control.ID = "FileDataSourceEditorControl";

                            FieldsPlaceHolder.Controls.Add(control);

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
