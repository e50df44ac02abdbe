/*
 * Lets a user edit one credential definition, kept in view state so it survives postbacks. For a
 * new item, OnLoad creates the credential once from CredentialType through CredentialProvider.
 * CreateChildControls then asks that credential's designer for a web view and puts it in the
 * placeholder, and OnPreRender pushes the stored credential into it on every request. Save takes
 * the credential back from the editor, converts it to a definition, and adds it or updates it.
 * After a successful add, IsNew is cleared so that later saves become updates. CreateChildControls
 * reads Credential, so Credential must be set before child controls are built.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Design.Web.UI.Security.Credentials;
using SelleZo.Sequence.Security;

namespace SelleZo.Sequence.Design.Web.UI.Security
{
    public class RunAsEditor : SystemDefinitionObjectEditorUserControl<ISystemDefinitionObject>
    {
        protected PlaceHolder PlaceHolder;

        /// <summary>
        /// Points the base class's add, update and delete calls at the credential definition table.
        /// </summary>
        public override Guid SystemTableId
        {
            get
            {
                return CredentialDefinition.TableDataSourceGuid;
            }
        }

        /// <summary>
        /// Read only in OnLoad to choose what kind of credential to create for a new item.
        /// </summary>
        public string CredentialType
        {
            get;
            internal set;
        }

        public ICredential Credential
        {
            get
            {
                return this.ViewState.Get<ICredential>("Credential");
            }
            set
            {
                this.ViewState.Set<ICredential>("Credential", value);
            }
        }

        public bool IsNew
        {
            get
            {
                return this.ViewState.Get<bool>("IsNew");
            }
            set
            {
                this.ViewState.Set<bool>("IsNew", value);
            }
        }

        /// <summary>
        /// Guards creation so a new credential is built on the first load only; without it every
        /// postback would replace the user's edits with a fresh credential.
        /// </summary>
        private bool Initialized
        {
            get
            {
                return this.ViewState.Get<bool>("Initialized");
            }
            set
            {
                this.ViewState.Set<bool>("Initialized", value);
            }
        }

        public ICredentialEditor Editor
        {
            get
            {
                // Expects the editor to be the first control in the placeholder; the as cast gives
                // null if that control is not an ICredentialEditor.
                return this.FindControl("PlaceHolder").Controls[0] as ICredentialEditor;
            }
            set
            {
                // Replaces the editor held in the placeholder, so the getter finds it first.
                var placeHolder = this.FindControl("PlaceHolder");
                placeHolder.Controls.Clear();
                placeHolder.Controls.Add((Control)value);
            }
        }

        protected override System.Web.UI.ITextControl ControlToValidateForSpecialCharacters
        {
            get
            {
                return null;
            }
        }

        public bool Save()
        {
            if (!this.Page.IsValid)
            {
                return false;
            }

            // The editor returns null when it produces no credential, and Save then returns false
            // without touching storage.
            var credential = this.Editor.Save();

            if (credential != null)
            {
                try
                {
                    if (IsNew)
                    {
                        this.AddSystemDefinitionObject(credential.ConvertToCredentialDefinition());
                    }
                    else
                    {
                        this.UpdateSystemDefinitionObject(credential.ConvertToCredentialDefinition());
                    }
                }
                catch
                {
                    throw;
                }

                // Both the editor and view state take the saved credential, and IsNew is cleared
                // so a second Save updates instead of adding again.
                this.Editor.Credential = credential;
                this.Credential = credential;
                this.IsNew = false;
                return true;
            }

            return false;
        }

        public void Delete()
        {
            if (!this.Page.IsValid)
            {
                return;
            }

            try
            {
                // A new credential was never stored, so there is nothing to delete by
                // Credential.Id.
                if (!IsNew)
                {
                    base.DeleteSystemDefinitionObject(this.Credential.Id);
                }
            }
            catch
            {
                throw;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            if (this.IsNew && !this.Initialized)
            {
                this.Credential = CredentialProvider.Instance.Create(this.CredentialType);
                this.Initialized = true;
            }

            base.OnLoad(e);
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            // The designer's view is cast to UserControl for the placeholder and must also
            // implement ICredentialEditor.
            var web = (UserControl)this.Credential.GetDesigner(this).GetView(WebDesignerWindowType.View);
            (web as ICredentialEditor).Credential = this.Credential;
            this.PlaceHolder.Controls.Add(web);
        }

        protected override void OnPreRender(EventArgs e)
        {
            // Copies the view-state credential into the editor on each request, so the rendered
            // editor matches what Save last stored.
            this.Editor.Credential = this.Credential;
            base.OnPreRender(e);
        }

        private void ShowError(string error)
        {
            this.GetService<IUIService>().ShowError(error);
        }

        private void ShowError(Exception error)
        {
            this.GetService<IUIService>().ShowError(error);
        }
    }
}
