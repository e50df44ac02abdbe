/*
 * Base class for the panels that each edit one kind of data-source parameter. A subclass supplies
 * three pieces: CreateParameter makes a blank parameter of its kind, CreateParameterValueControls
 * builds its input controls, and Initialize copies a parameter's values into those controls. The
 * base keeps the parameter, tracks its view state and saves it next to the panel's own, so a
 * postback rebuilds the parameter without the owner passing it again. GetParameterExpression turns
 * a parameter into short preview text and reports whether its required setting is filled in.
 */
using System;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Web.UI;

namespace SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.DataSource.Parameters
{
    public abstract class ParameterSourceEditor : Panel, INamingContainer
    {
        #region Private Fields

        /// <summary>
        /// Backing field for Parameter. It is null until Parameter is first read or set.
        /// </summary>
        private Parameter parameter;

        #endregion Private Fields

        #region Public Properties

        protected internal abstract Parameter CreateParameter();

        protected abstract void CreateParameterValueControls();

        protected abstract void Initialize(Parameter p);

        #endregion Public Properties

        #region Events

        public event EventHandler<EventArgs> ParameterChanged;

        #endregion Events

        /// <summary>
        /// The getter creates a blank parameter on first use and turns on view-state tracking, so
        /// every later change to it goes into the state that SaveViewState returns. The setter
        /// calls EnsureChildControls before Initialize because Initialize writes into the child
        /// controls. Setting null clears the field, and the next read then creates a fresh blank
        /// parameter.
        /// </summary>
        internal Parameter Parameter
        {
            get
            {
                if (parameter == null)
                {
                    parameter = CreateParameter();
                    ((IStateManager)parameter).TrackViewState();
                }
                return parameter;
            }
            set
            {
                EnsureChildControls();
                parameter = value;
                if (value != null)
                {
                    ((IStateManager)parameter).TrackViewState();
                    Initialize(parameter);
                }
            }
        }

        #region Control Lifecycle Event Handlers

        /// <summary>
        /// Clears existing children so the hierarchy is built from scratch each time this runs.
        /// </summary>
        protected override void CreateChildControls()
        {
            Controls.Clear();
            CreateControlHierarchy();
        }

        /// <summary>
        /// Restores view-state information from a previous request that was saved with the <see cref="M:System.Web.UI.Control.SaveViewState" /> method.
        /// </summary>
        /// <param name="savedState">An <see cref="T:System.Object" /> that represents the control state to be restored.</param>
        protected override void LoadViewState(object savedState)
        {
            // The saved state is the two-slot array from SaveViewState: slot 0 holds the panel's
            // state and slot 1 the parameter's.
            if (savedState != null)
            {
                object[] states = (object[])savedState;
                if (states[0] != null)
                {
                    base.LoadViewState(states[0]);
                }
                // Reading Parameter here creates a blank parameter through CreateParameter and
                // then fills it from the saved state. This is how a postback restores the
                // parameter's values.
                if (states[1] != null)
                {
                    ((IStateManager)this.Parameter).LoadViewState(states[1]);
                }
            }
        }

        /// <summary>
        /// Saves any state that was modified after the <see cref="M:System.Web.UI.Control.TrackViewState" /> method was invoked.
        /// </summary>
        /// <returns>
        /// An <see cref="T:System.Object" /> that represents the control state to be restored.
        /// </returns>
        protected override object SaveViewState()
        {
            object baseState = base.SaveViewState();
            object[] states = new object[2];
            states[0] = baseState;
            // Parameter creates a blank parameter when none is set, so this check passes whenever
            // the getter returns. Slot 1 then holds the parameter's tracked changes.
            if (Parameter != null)
            {
                states[1] = ((IStateManager)this.Parameter).SaveViewState();
            }
            return states;
        }

        #endregion Control Lifecycle Event Handlers

        /// <summary>
        /// A virtual hook, so a subclass can add controls around the value controls. The base
        /// builds only the value controls.
        /// </summary>
        protected virtual void CreateControlHierarchy()
        {
            CreateParameterValueControls();
        }

        #region Protected Methods

        /// <summary>
        /// Subclasses call this after they write a control value into Parameter.
        /// </summary>
        protected virtual void OnParameterChange()
        {
            if (ParameterChanged != null)
            {
                ParameterChanged(this, EventArgs.Empty);
            }
        }

        protected void AddLineBreak()
        {
            // Adds a raw HTML line break after the controls added so far.
            Controls.Add(new LiteralControl("<br />"));
        }

        /// <summary>
        /// Type checks are exact, as in ParameterEditor.SetActiveEditor. HasValue starts true and
        /// is set to false only where a required field is empty; in that case the returned text is
        /// a prompt, not an expression. Example: a CookieParameter with CookieName "lang" returns
        /// Request.Cookies("lang").Value with HasValue true, while an empty CookieName returns the
        /// prompt with false.
        /// </summary>
        internal static string GetParameterExpression(Parameter p, out bool HasValue)
        {
            HasValue = true;
            if (p.GetType() == typeof(Parameter))
            {
                Parameter staticParameter = (Parameter)p;
                // A null default counts as unset. An empty string counts as a value and is
                // returned as is.
                if (staticParameter.DefaultValue != null)
                {
                    return staticParameter.DefaultValue;
                }
                else
                {
                    HasValue = false;
                    return string.Empty;
                }
            }
            else if (p.GetType() == typeof(ControlParameter))
            {
                ControlParameter controlParameter = (ControlParameter)p;
                // ControlID is checked first, and PropertyName is only looked at once ControlID is
                // filled in.
                if (string.IsNullOrEmpty(controlParameter.ControlID))
                {
                    HasValue = false;
                    return "Specify ControlID and PropertyName";
                }

                string propertyName = controlParameter.PropertyName;
                if (propertyName.Length <= 0)
                {
                    HasValue = false;
                    return "Specify ControlID";
                }
                return controlParameter.ControlID + "." + propertyName;
            }
            else if (p.GetType() == typeof(FormParameter))
            {
                FormParameter formParameter = (FormParameter)p;
                if (formParameter.FormField.Length <= 0)
                {
                    HasValue = false;
                    return "Specify FormField";
                }
                // InvariantCulture keeps the formatted text independent of the server's culture.
                return string.Format(CultureInfo.InvariantCulture, "Request.Form(\"{0}\")", new object[] { formParameter.FormField });
            }
            else if (p.GetType() == typeof(QueryStringParameter))
            {
                QueryStringParameter queryParameter = (QueryStringParameter)p;
                if (queryParameter.QueryStringField.Length <= 0)
                {
                    HasValue = false;
                    return "Specify QueryStringField";
                }
                return string.Format(CultureInfo.InvariantCulture, "Request.QueryString(\"{0}\")", new object[] { queryParameter.QueryStringField });
            }
            else if (p.GetType() == typeof(CookieParameter))
            {
                CookieParameter cookieParameter = (CookieParameter)p;
                if (cookieParameter.CookieName.Length <= 0)
                {
                    HasValue = false;
                    return "Specify CookieName";
                }
                return string.Format(CultureInfo.InvariantCulture, "Request.Cookies(\"{0}\").Value", new object[] { cookieParameter.CookieName });
            }
            else if (p.GetType() == typeof(SessionParameter))
            {
                SessionParameter sessionParameter = (SessionParameter)p;
                if (sessionParameter.SessionField.Length <= 0)
                {
                    HasValue = false;
                    return "Specify SessionField";
                }
                return string.Format(CultureInfo.InvariantCulture, "Session(\"{0}\")", new object[] { sessionParameter.SessionField });
            }
            else if (p.GetType() == typeof(ProfileParameter))
            {
                ProfileParameter profileParameter = (ProfileParameter)p;
                if (profileParameter.PropertyName.Length <= 0)
                {
                    HasValue = false;
                    return "Specify PropertyName";
                }
                return string.Format(CultureInfo.InvariantCulture, "Profile(\"{0}\")", new object[] { profileParameter.PropertyName });
            }
            else if (p.GetType() == typeof(ExpressionParameter))
            {
                ExpressionParameter expressionParameter = (ExpressionParameter)p;
                if (string.IsNullOrEmpty(expressionParameter.Expression))
                {
                    HasValue = false;
                    return "Specify Expression";
                }
                return expressionParameter.Expression;
            }
            else if (p.GetType() == typeof(TemplateControlParameter))
            {
                TemplateControlParameter templateParameter = (TemplateControlParameter)p;
                if (string.IsNullOrEmpty(templateParameter.PropertyName))
                {
                    HasValue = false;
                    return "Specify PropertyName";
                }
                return "TemplateControl." + templateParameter.PropertyName;
            }
            else
            {
                // Any other type is shown by its class name and reported as having a value.
                return p.GetType().Name;
            }
        }

        #endregion Protected Methods
    }
}
