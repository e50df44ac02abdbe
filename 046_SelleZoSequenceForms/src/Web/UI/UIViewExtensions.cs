/*
 * Finds the nearest IUIView at or above a control and returns it, or its data context, as a form
 * or task type. Each public method returns null when no view is found or the object found is of a
 * different type.
 */
using System.Web.UI;
using SelleZo.Sequence.Client.Views;
using SelleZo.Sequence.Forms.Client.Views;
using SelleZo.Sequence.Forms.Client.ViewModels;
using SelleZo.Sequence.Forms.Utility;

namespace SelleZo.Sequence.Forms.Web.UI
{
    public static class UIViewExtensions
    {
        public static FormViewModel GetFormUIViewModel(this Control control)
        {
            Guard.ArgumentNotNull("control", control);

            IUIView view = control.GetView();
            if (view != null)
            {
                return view.DataContext as FormViewModel;
            }

            return default(FormViewModel);
        }

        /// <summary>
        /// Only the nearest view is consulted: if its data context isn't a TaskViewModel, the
        /// result is null even when an outer view would match.
        /// </summary>
        public static FormViewModel GetTaskUIViewModel(this Control control)
        {
            Guard.ArgumentNotNull("control", control);

            IUIView view = control.GetView();
            if (view != null)
            {
                return view.DataContext as TaskViewModel;
            }

            return default(FormViewModel);
        }

        public static IFormUIView GetFormUIView(this Control control)
        {
            Guard.ArgumentNotNull("control", control);

            return control.GetView() as IFormUIView;
        }

        public static ITaskUIView GetTaskUIView(this Control control)
        {
            Guard.ArgumentNotNull("control", control);

            return control.GetView() as ITaskUIView;
        }

        /// <summary>
        /// The walk starts with the control itself and follows Parent up to the top of the tree.
        /// </summary>
        static IUIView GetView(this Control control)
        {
            while (control != null)
            {
                if (control is IUIView)
                {
                    return (IUIView)control;
                }

                control = control.Parent;
            }

            return null;
        }
    }
}
