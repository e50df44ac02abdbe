/*
 * Hosts a form given by a virtual path and saves its data through a data manager.
 * CreateChildControls places a FormLoaderControl in formLoaderPlaceHolder, and FormVirtualPath
 * passes the path on to it after checking that the file exists. Save and SaveAll commands bubbling
 * up from the form are caught, validated and pushed to the data manager. At PreRenderComplete,
 * once a form path is set, the form theme stylesheets are linked into the page header.
 */
using System;
using System.Reflection;
using System.Linq.Expressions;

using System.Web;
using System.Web.Hosting;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using SelleZo.Sequence;
using SelleZo.Sequence.Configuration;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Forms.Web.UI;
using SelleZo.Sequence.Localization;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Metamodel;
using SelleZo.Sequence.Processes;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.Web.UI;

namespace SelleZo.Sequence.Flowtime.Controls
{
    public class FormViewerControl : FlowtimeControl
    {
        private FormLoaderControl formLoaderControl;
        

        protected DataManagerControlProxy dataManagerControlProxy;
        protected PlaceHolder formLoaderPlaceHolder;

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            formLoaderControl = new FormLoaderControl();
            formLoaderPlaceHolder.Controls.Add(formLoaderControl);
        }

		/// <summary>
		/// Both accessors call EnsureChildControls first, because formLoaderControl exists only
		/// after CreateChildControls.
		/// </summary>
		public string FormVirtualPath
		{
			get
			{
				EnsureChildControls();
				return formLoaderControl.VirtualPath;
			}
			set
			{
				EnsureChildControls();

				if (formLoaderControl.VirtualPath != value)
				{
					// A non-empty path the virtual path provider cannot find clears the loader's
					// path and logs an error instead of throwing; null or empty values are
					// assigned as they are.
					if (!string.IsNullOrEmpty(value) && !FileExists(value))
					{
						formLoaderControl.VirtualPath = string.Empty;
						DiagnosticUtility.EventLog.LogError("Cannot set the FormVirtualPath because the path to the control is not valid.");
						return;
					}

					formLoaderControl.VirtualPath = value;
				}
			}
		}

        /// <summary>
        /// Empty when the control has no Page, so the header loop adds nothing.
        /// </summary>
        private string[] StyleSheets
        {
            get
            {
                var page = Page;

                if (page != null)
                {
                    return page.GetFormControlThemeCssReferences();
                }

                return new string[0];
            }
        }

        private DataManagerControl DataManager { get { return dataManagerControlProxy.DataManagerControl; } }

        #region Overriden Methods

        /// <summary>
        /// Needs Page and dataManagerControlProxy to be set when init runs. Handlers are attached
        /// before EnsureChildControls builds the loader.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            this.Page.PreRenderComplete += OnPagePreRenderComplete;
            
            DataManager.DataContextManagerCreating += OnDataContextManagerCreating;
            
            EnsureChildControls();
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            var scriptManager = ScriptManager.GetCurrent(Page);
            if (scriptManager != null)
            {
                scriptManager.RegisterRadScriptReferences();
            }
        }

        protected override bool OnBubbleEvent(object source, EventArgs args)
		{
			var control = source as Control;
			var commandEventArgs = args as CommandEventArgs;
			
            if (control != null && commandEventArgs != null)
            {
                if (string.Compare(commandEventArgs.CommandName, "Save", true) == 0
                    || string.Compare(commandEventArgs.CommandName, "SaveAll", true) == 0)
                {
                    // Changes are gathered from the source itself when it is a template control,
                    // otherwise from the template control that contains it.
                    var templateControl = control as TemplateControl 
                        ?? control.TemplateControl;

                    var causesValidation = false;
                    var validationGroup = string.Empty;

                    // Validation settings come from the source control or, failing that, from a
                    // CommandSource property read by reflection from the event arguments.
                    var imageButton = control as IButtonControl 
                        ?? GetCommandFromCommandEventArgs(commandEventArgs);

                    if (imageButton != null)
                    {
                        causesValidation = imageButton.CausesValidation;
                        validationGroup = imageButton.ValidationGroup;
                    }

                    var fine = true;
                    if (causesValidation && Page != null)
                    {
                        // Page.IsValid throws HttpException when validation has not run yet; in
                        // that case the page is validated for the button's group and checked
                        // again.
                        try
                        {
                            fine = Page.IsValid;
                        }
                        catch (HttpException)
                        {
                            Page.Validate(validationGroup);
                            fine = Page.IsValid;
                        }
                    }

                    var dm = DataManagerControl.GetCurrent(this);

                    if (fine)
                    {
                        // SaveAll passes updateAll as true, and the changes are processed before
                        // Update commits them.
                        var updateAll = string.Compare(commandEventArgs.CommandName, "SaveAll", true) == 0;

                        DataManager.ProcessChanges(templateControl, false, updateAll);
                        DataManager.Update();
                    }

                    // Save commands always stop bubbling here, even when validation fails and
                    // nothing is saved.
                    return true;
                }
            }

            return base.OnBubbleEvent(source, args);
        }


        #endregion

        /// <summary>
        /// Gives the data manager a DataContextManager with no data model, built on this control's
        /// Engine.
        /// </summary>
        protected void OnDataContextManagerCreating(object sender, DataManagerControlEventArgs e)
        {
            e.DataContextManager = new DataContextManager(null, Engine);
        }

        #region Control Check Methods

        private IButtonControl GetCommandFromCommandEventArgs(CommandEventArgs commandEventArgs)
        {
            PropertyInfo pi = commandEventArgs.GetType().GetProperty("CommandSource");
            if (pi != null)
                return pi.GetValue(commandEventArgs, null) as IButtonControl;

            return null;
        }

        #endregion

        /// <summary>
        /// App-relative paths such as ~/x.ascx are made absolute before the provider is asked.
        /// </summary>
        private bool FileExists(string path)
        {
            if (VirtualPathUtility.IsAppRelative(path))
                path = VirtualPathUtility.ToAbsolute(path);

            return HostingEnvironment.VirtualPathProvider.FileExists(path);
        }

        /// <summary>
        /// Runs after every control's PreRender and adds one text/css stylesheet link per theme
        /// reference, only when the page has a head element and a form path is set.
        /// </summary>
        private void OnPagePreRenderComplete(object sender, EventArgs e)
        {
            if (Page.Header != null && !string.IsNullOrEmpty(formLoaderControl.VirtualPath))
            {
                foreach (var cssReference in StyleSheets)
                {
                    HtmlLink link = new HtmlLink();
                    link.Href = cssReference;
                    link.Attributes.Add("type", "text/css");
                    link.Attributes.Add("rel", "stylesheet");

                    Page.Header.Controls.Add(link);
                }
            }
        }
    }
}
