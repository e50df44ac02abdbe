/*
 * Event hub for form document changes. It pairs each event with a method that raises it, and can
 * suppress and resume raising them.
 */
using System;

namespace SelleZo.Sequence.Forms.Design
{
    internal interface IFormDocumentChangeService
    {
        event EventHandler DocumentChanged;
        event FormDocumentFragmentEventHandler ElementAdded;
        event FormElementChangedEventHandler ElementChanged;
        event FormElementEventHandler ElementRemoving;
        event FormElementEventHandler ElementRemoved;
        event FormDocumentFragmentEventHandler ElementMoving;
        event FormDocumentFragmentEventHandler ElementMoved;
        event FormElementRenameEventHandler ElementRename;

        void OnDocumentChanged();
        void OnElementChanged(FormElementChangedEventArgs e);
        void OnElementAdded(FormDocumentFragmentEventArgs e);
        void OnElementRemoving(FormElementEventArgs e);
        void OnElementRemoved(FormElementEventArgs e);
        void OnElementMoving(FormDocumentFragmentEventArgs e);
        void OnElementMoved(FormDocumentFragmentEventArgs e);
        void OnElementRename(FormElementRenameEventArgs e);

        /// <summary>
        /// Suppression and resumption are meant to be used in pairs around a batch of edits.
        /// </summary>
        void SuppressEvents();
        void ResumeEvents();
    }
}
