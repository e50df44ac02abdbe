/*
 * UI view contracts. Form views report their supported technologies and can submit, optionally
 * closing the activity, while task views can also force-close the task.
 */
using SelleZo.Sequence.Client.Views;
using SelleZo.Sequence.Forms.Core;

namespace SelleZo.Sequence.Forms.Client.Views
{
    public interface IFormUIView : IUIView
    {
        FormViewTechnology[] SupportedTechnologies { get; }
        void Submit(bool forceCloseActivity);
    }

    public interface ITaskUIView : IFormUIView
    {
        void Submit(bool forceCloseTask, bool forceCloseActivity);
    }
    
}
