/*
 * Contract for a package's identity, descriptive text and created/updated audit fields, and for
 * creating its parts.
 */
namespace SelleZo.Sequence.DataStreams.Packaging
{
    using System;
    using SelleZo.Sequence.Internal;

    internal interface IDataStreamPackage
    {
        Guid Id { get; }

        string Name { get; }

        string Description { get; }

        string Alias { get; }

        string Container { get; set; }

        int CreatedById { get; set; }

        DateTime CreatedAt { get; set; }

        int UpdatedById { get; set; }

        DateTime UpdatedAt { get; set; }

        /// <summary>
        /// T must be a persisted workflow element. The type argument alone selects the part, and no
        /// instance is passed.
        /// </summary>
        IDataStreamPackagePart CreatePackagePart<T>() where T : IPersistedWorkflowElement;
    }
}
