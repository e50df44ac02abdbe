/*
 * Contract for one parsed node of a form document, with its content, kind flags, attributes, style
 * attributes, designer link and parent. FormElementLocation says where new or moved content goes
 * relative to a reference element.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace SelleZo.Sequence.Forms.Design
{
    public interface IFormElement
    {
        IFormDocument Document { get; }
        IFormElementDesigner Designer { get; }

        string Content { get; }
        string OuterContent { get; }

        IFormElement Parent { get; }

        bool IsElement { get; }
        bool IsEndElement { get; }

        bool IsControl { get; }
        bool IsDirective { get; }
        bool IsDataBindingExpression { get; }

        bool IsScript { get; }
        bool IsText { get; }

        bool IsEmpty { get; }

        string TagName { get; }
        string DesignerId { get; set; }

        void SetDesigner(IFormElementDesigner designer);

        string GetInnerContent();
        void SetInnerContent(string content);

        string GetStyleAttribute(string name);
        void SetStyleAttribute(string name, string value);

        string GetAttribute(string name);
        void SetAttribute(string name, string value);

        IEnumerable<int> GetDesignerRegionsFromHtml(string html, string designerRegionAttributeName);
        IEnumerable<string> GetAttributeNames();
    }

    /// <summary>
    /// Before and After place content beside the reference element. First and Last place it at an
    /// end, and FirstChild and LastChild place it inside the element.
    /// </summary>
    public enum FormElementLocation
    {
        Before,
        After,
        First,
        Last,
        FirstChild,
        LastChild
    }
}
