/*
 * Hosts a template's content inside a single child container control and renders only the content,
 * with no wrapper tag. The container is created lazily by EnsureContentTemplateContainer, either
 * on first read of ContentTemplateContainer or in OnInit, and setting a non-null ContentTemplate
 * instantiates the template into it straight away. The nested collection makes Controls reject
 * every public add, remove or clear, so the only way a child is added or removed is through
 * AddInternal and ClearInternal. ClearContent empties and drops the container, and the next access
 * builds a fresh one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Web.UI;
using SelleZo.Sequence.Forms.ComponentModel;

namespace SelleZo.Sequence.Forms.Web.UI.Controls
{
    [ParseChildren(true)]
    [PersistChildren(false)]
    [ToolboxBitmap(typeof(FormPart), "Toolbox.FormPart.png")]
    [Designer("SelleZo.Sequence.Forms.Web.UI.Design.Controls.FormPartDesigner, SelleZo.Sequence.Forms.Web.UI.Design.v8, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    public class FormPart : Control
    {
        /// <summary>
        /// Set through ContentTemplate; a non-null value is instantiated into the container at once
        /// rather than during a later lifecycle step.
        /// </summary>
        private ITemplate contentTemplate;
        /// <summary>
        /// Sole child of this control; null until first needed and again after ClearContent.
        /// </summary>
        private Control contentTemplateContainer;

        public FormPart()
        {

        }

        /// <summary>
        /// Gets or sets the <see cref="T:System.Web.UI.ITemplate"></see> for content of the control.
        /// </summary>
        /// <returns>Gets or sets the <see cref="T:System.Web.UI.ITemplate"></see> object for the content of the control. The default is null.</returns>
        [TemplateInstance(TemplateInstance.Single)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [Browsable(false)]
        public ITemplate ContentTemplate
        {
            get { return this.contentTemplate; }
            set
            {
                this.contentTemplate = value;
                // Assigning null only replaces the field; controls already instantiated stay in
                // the container.
                if (this.contentTemplate != null)
                {
                    this.CreateContent();
                }
            }
        }

        /// <summary>
        /// Gets a <see cref="T:System.Web.UI.Control"></see> that represents the content container for the control.
        /// </summary>
        /// <value></value>
        /// <returns>A <see cref="T:System.Web.UI.Control"></see> that contains the content of the control.</returns>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Control ContentTemplateContainer
        {
            get
            {
                // Reading this property creates and attaches the container if it does not yet
                // exist.
                EnsureContentTemplateContainer();
                return this.contentTemplateContainer;
            }
        }

        private FormPartControlCollection FormPartControls
        {
            // The cast holds because CreateControlCollection always supplies this collection type.
            get { return (FormPartControlCollection)this.Controls; }
        }

        internal void ClearContentInternal()
        {
            this.ClearContent();
        }

        #region Overrides

        /// <summary>
        /// Creates the <see cref="T:System.Web.UI.ControlCollection"></see> object, which stores the child controls of the <see cref="T:SelleZo.Sequence.Forms.Web.UI.Controls.FormPart"></see>.
        /// </summary>
        /// <returns>A <see cref="T:System.Web.UI.ControlCollection"></see> object that stores the containers.</returns>
        protected override ControlCollection CreateControlCollection()
        {
            return new FormPartControlCollection(this);
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Ensures the single container child exists after init even when no template was ever
            // set.
            this.EnsureContentTemplateContainer();
        }

        protected override void Render(HtmlTextWriter writer)
        {
            this.RenderChildren(writer);
        }
        #endregion

        /// <summary>
        /// Override point for the container type; whatever is returned becomes the only entry in
        /// Controls.
        /// </summary>
        protected virtual Control CreateContentTemplateContainer()
        {
            return new Control();
        }

        private void CreateContent()
        {
            // Only in design mode is old content cleared first; outside it, each non-null
            // assignment instantiates the template again into the same container.
            if (this.DesignMode)
            {
                this.ClearContent();
            }
            if (this.contentTemplate != null)
            {
                this.contentTemplate.InstantiateIn(this.ContentTemplateContainer);
            }
        }

        private void ClearContent()
        {
            if (this.contentTemplateContainer != null)
            {
                // Empties the container first, then drops the reference so
                // EnsureContentTemplateContainer builds a new one on next use.
                this.contentTemplateContainer.Controls.Clear();
                this.contentTemplateContainer = null;
                // Removes the old container from Controls; this must go through ClearInternal
                // because the public Clear throws.
                this.FormPartControls.ClearInternal();
            }
        }

        private void EnsureContentTemplateContainer()
        {
            if (this.contentTemplateContainer == null)
            {
                this.contentTemplateContainer = this.CreateContentTemplateContainer();
                this.FormPartControls.AddInternal(this.contentTemplateContainer);
            }
        }

        private class FormPartControlCollection : ControlCollection
        {
            /// <summary>
            /// Starts locked, so user code calling Add, AddAt, Remove, RemoveAt or Clear gets an
            /// InvalidOperationException.
            /// </summary>
            private bool isReadOnly = true;

            public FormPartControlCollection(Control owner)
                : base(owner)
            {
            }
            public override void Add(Control child)
            {
                if (this.isReadOnly)
                {
                    throw this.OperationOnReadOnlyCollection();
                }
                base.Add(child);
            }

            public override void AddAt(int index, Control child)
            {
                if (this.isReadOnly)
                {
                    throw this.OperationOnReadOnlyCollection();
                }
                base.AddAt(index, child);
            }

            public override void Remove(Control value)
            {
                if (this.isReadOnly)
                {
                    throw this.OperationOnReadOnlyCollection();
                }
                base.Remove(value);
            }

            public override void RemoveAt(int index)
            {
                if (this.isReadOnly)
                {
                    throw this.OperationOnReadOnlyCollection();
                }
                base.RemoveAt(index);
            }

            public override void Clear()
            {
                if (this.isReadOnly)
                {
                    throw this.OperationOnReadOnlyCollection();
                }
                base.Clear();
            }

            internal void AddInternal(Control child)
            {
                try
                {
                    // Unlocked only for this one call; the finally block relocks even if Add
                    // throws.
                    this.isReadOnly = false;
                    this.Add(child);
                }
                finally
                {
                    this.isReadOnly = true;
                }
            }

            internal void ClearInternal()
            {
                try
                {
                    // Same unlock-then-relock pattern as AddInternal, used by ClearContent.
                    this.isReadOnly = false;
                    this.Clear();
                }
                finally
                {
                    this.isReadOnly = true;
                }
            }

            private Exception OperationOnReadOnlyCollection()
            {
                return new InvalidOperationException(String.Format("The Controls property of FormPart with ID '{0}' cannot be modified directly.", Owner.ID));
            }
        }
    }
}
