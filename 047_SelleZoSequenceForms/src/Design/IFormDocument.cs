/*
 * Contract for a form markup document and its fragments. It exposes the document's elements and
 * directives, supports loading, creating nested fragments, initializing with a designer and
 * parent, and destroying. It also supports reading, adding, moving and removing element content
 * relative to a reference element.
 */
using System.Collections.Generic;

namespace SelleZo.Sequence.Forms.Design
{
    public interface IFormDocument
    {
        string DocumentUrl { get; }
        string Content { get; set; }

        bool IsRootDocument { get; }

        IEnumerable<IFormElement> Elements { get; }
        IEnumerable<IFormElement> RegisterDirectives { get; }
        IFormElement ControlDirective { get; }

        object ParentRegion { get; }
        IFormElement ParentElement { get; }

        void Load();
        IFormDocument CreateDocumentFragment(string content);
        void Initialize(IFormDocumentDesigner designer, object parentRegion, IFormElement parentElement);
        void Destroy();

        IEnumerable<IFormElement> GetElementContent(IFormElement element);

        /// <summary>
        /// New content is placed relative to referenceElement according to location, and the
        /// created elements are returned.
        /// </summary>
        IEnumerable<IFormElement> AddFormElementContent(string content, IFormElement referenceElement,
            FormElementLocation location);

        IEnumerable<IFormElement> MoveFormElementContent(IFormElement element, IFormDocument refernceDocument,
            IFormElement referenceElement, FormElementLocation location);

        void RemoveFormElementContent(IFormElement element);
    }
}
