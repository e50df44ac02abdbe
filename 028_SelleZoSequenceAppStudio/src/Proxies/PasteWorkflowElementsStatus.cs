using System;
using System.Collections.Generic;
using SelleZo.Sequence.Definitions.DesignTime;

namespace SelleZo.Sequence.AppStudio.Proxies
{
    /// <summary>
    /// Represents the status of the clipboard.
    /// </summary>
    [Serializable]
    public class PasteWorkflowElementsStatus
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PasteWorkflowElementsStatus" /> class.
        /// </summary>
        /// <param name="shouldAskCopyForm">If a prompt should appear asking for a copy form in the paste target.</param>
        /// <param name="canPaste">If the clipboard allows pasting.</param>
        /// <param name="isCut">Whether the clipboard status is in cut mode.</param>
        internal PasteWorkflowElementsStatus(bool shouldAskCopyForm, bool canPaste, bool isCut)
        {
            // This overload leaves ErrorMessage null, SourceWorkflowDiagramId as Guid.Empty, and
            // ActionTaken and the element lists at their defaults.
            this.ShouldAskCopyForm = shouldAskCopyForm;
            this.CanPaste = canPaste;
            this.IsCut = isCut;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PasteWorkflowElementsStatus"/> class
        /// with the specified status.
        /// </summary>
        /// <param name="shouldAskCopyForm">If a prompt should appear asking for a copy form in the paste target.</param>
        /// <param name="canPaste">If the clipboard allows pasting.</param>
        /// <param name="isCut">Whether the clipboard status is in cut mode.</param>
        /// <param name="errorMessage">The error message.</param>
        /// <param name="sourceDiagramId">The identifier of the target workflow diagram</param>
        internal PasteWorkflowElementsStatus(bool shouldAskCopyForm, bool canPaste, bool isCut, string errorMessage, Guid sourceDiagramId)
        {
            // The parameter is named sourceDiagramId but is documented as the target diagram; the
            // value is stored as SourceWorkflowDiagramId.
            this.ShouldAskCopyForm = shouldAskCopyForm;
            this.CanPaste = canPaste;
            this.IsCut = isCut;
            // A non-null message travels with the status flags; CanPaste is not changed because of
            // it.
            this.ErrorMessage = errorMessage;
            this.SourceWorkflowDiagramId = sourceDiagramId;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the clipboard allows pasting.
        /// </summary>
        /// <value>
        /// <c>true</c> if the clipboard allows pasting; otherwise, <c>false</c>.
        /// </value>
        public bool CanPaste { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether a prompt should appear asking for a copy form in the paste target.
        /// </summary>
        /// <value>
        /// <c>true</c> if a prompt should appear asking for a copy form in the paste target; otherwise, <c>false</c>.
        /// </value>
        public bool ShouldAskCopyForm { get; set; }

        /// <summary>
        /// Gets or sets the source workflow diagram id.
        /// </summary>
        /// <value>
        /// The source workflow diagram id.
        /// </value>
        public Guid SourceWorkflowDiagramId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the clipboard is in cut mode.
        /// </summary>
        /// <value>
        ///   <c>true</c> if cut; <c>false</c> if copied.
        /// </value>
        public bool IsCut { get; set; }

        /// <summary>
        /// Gets or sets the error message.
        /// </summary>
        /// <value>
        /// The error message.
        /// </value>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Gets or sets the action taken after the paste elements operation.
        /// </summary>
        /// <value>
        /// The action taken.
        /// </value>
        public PasteActionTaken ActionTaken { get; set; }

        /// <summary>
        /// Gets or sets the elements added.
        /// </summary>
        /// <value>
        /// The elements added.
        /// </value>
        public List<Guid> ElementsAdded { get; set; }

        /// <summary>
        /// Gets or sets the elements removed.
        /// </summary>
        /// <value>
        /// The elements removed.
        /// </value>
        public List<Guid> ElementsRemoved { get; set; }
    }
}
