/*
 * Keeps layout designer extensions in step with the document's class attributes. When a fragment
 * loads, each div or section element whose class contains sqf- gets extensions chosen by testing
 * the class against each extension's IsApplicable. When an element's class changes, the extensions
 * are removed if the old class qualified and are chosen again from the new class. Subscriptions to
 * FragmentLoaded and ElementChanged are made in Initialize and undone in Dispose, and the factory
 * creates one instance per designer.
 */
namespace SelleZo.Sequence.Forms.Design.Layouts
{
    using System;

    using SelleZo.Sequence.Forms.Design.Html;
    using SelleZo.Sequence.Forms.Design.Utility;

    /// <summary>
    /// Layout form designer extension.
    /// </summary>
    public sealed class LayoutFormDocumentDesignerExtension : IFormDocumentDesignerExtension, IDisposable
    {
        /// <summary>
        /// Form document designer.
        /// </summary>
        private readonly FormDocumentDesigner formDocumentDesigner;

        /// <summary>
        /// Element change service.
        /// </summary>
        private IFormDocumentChangeService elementChangeService;

        /// <summary>
        /// Initializes a new instance of the <see cref="LayoutFormDocumentDesignerExtension"/> class.
        /// </summary>
        /// <param name="formDocumentDesigner">An interface for accessing the designer for a form document.</param>
        internal LayoutFormDocumentDesignerExtension(IFormDocumentDesigner formDocumentDesigner)
        {
            // A designer that is not a FormDocumentDesigner leaves this field null, and Initialize
            // then subscribes to nothing, so the extension stays inactive.
            this.formDocumentDesigner = formDocumentDesigner as FormDocumentDesigner;
            this.Initialize();
        }

        /// <summary>
        /// Releases the resources associated with the object.
        /// </summary>
        public void Dispose()
        {
            // Both checks mirror Initialize, which may have subscribed to neither event, only
            // FragmentLoaded, or both.
            if (this.formDocumentDesigner != null)
            {
                this.formDocumentDesigner.FragmentLoaded -= this.OnFragmentLoaded;
            }

            if (this.elementChangeService != null)
            {
                this.elementChangeService.ElementChanged -= this.OnFormElementChanged;
            }
        }

        // Initialize
        private void Initialize()
        {
            if (this.formDocumentDesigner == null)
            {
                return;
            }

            this.formDocumentDesigner.FragmentLoaded += this.OnFragmentLoaded;

            // If the host offers no IFormDocumentChangeService, class changes after loading are
            // not tracked, and only newly loaded fragments receive extensions.
            this.elementChangeService = this.formDocumentDesigner.DesignerHost.GetService<IFormDocumentChangeService>();

            if (this.elementChangeService != null)
            {
                this.elementChangeService.ElementChanged += this.OnFormElementChanged;
            }
        }

        // Attach extensions whenever new element is being loaded from document.
        private void OnFragmentLoaded(object sender, FormDocumentFragmentLoadedEventArgs e)
        {
            // Only the newly loaded elements are tested, and nothing is detached here.
            foreach (IFormElement formElement in e.FormElements)
            {
                var htmlElementDesigner = GetSupportedFormElementDesigner(formElement);

                if (htmlElementDesigner != null)
                {
                    var @class = formElement.GetAttribute("class");

                    if (CanAttachExtensions(@class))
                    {
                        AttachExtensions(htmlElementDesigner, @class);
                    }
                }
            }
        }

        // Detach/attach extensions whenever element's class attribute is being changed.
        private void OnFormElementChanged(object sender, FormElementChangedEventArgs e)
        {
            var htmlElementDesigner = GetSupportedFormElementDesigner(e.Element);

            // Changes to other attributes are ignored, and the member name is compared without
            // regard to case.
            if (htmlElementDesigner != null &&
                "class".Equals(e.Member, StringComparison.OrdinalIgnoreCase))
            {
                // For example, a class change from sqf-row to plain removes the layout extensions
                // and attaches none, and a change from plain to an sqf- class only attaches. A
                // change between two sqf- classes removes the extensions and then reattaches them
                // from the new value.
                if (CanAttachExtensions(e.OldValue as string))
                {
                    DetachExtensions(htmlElementDesigner);
                }

                var @class = e.NewValue as string;

                if (CanAttachExtensions(@class))
                {
                    AttachExtensions(htmlElementDesigner, @class);
                }
            }
        }

        /// <summary>
        /// Only div and section tags qualify, matched without regard to case, and a designer of
        /// another type also yields null.
        /// </summary>
        private static HtmlElementDesigner GetSupportedFormElementDesigner(IFormElement formElement)
        {
            if (string.Equals(formElement.TagName, "div", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(formElement.TagName, "section", StringComparison.OrdinalIgnoreCase))
            {
                return formElement.Designer as HtmlElementDesigner;
            }

            return null;
        }

        /// <summary>
        /// A quick check before the regex tests: null is rejected, and because Contains is ordinal
        /// and case-sensitive, SQF-row does not qualify.
        /// </summary>
        private static bool CanAttachExtensions(string className)
        {
            return className != null && className.Contains("sqf-");
        }

        /// <summary>
        /// The else-if chain attaches at most one of these nine extensions: the first whose pattern
        /// matches, in this order. The order therefore decides when a class matches several
        /// patterns.
        /// </summary>
        private static void AttachExtensions(HtmlElementDesigner elementDesigner, string @class)
        {
            if (LayoutHtmlElementDesignerExtension.IsApplicable(@class))
            {
                elementDesigner.Extensions.Add(new LayoutHtmlElementDesignerExtension());
            }
            else if (SectionHtmlElementDesignerExtension.IsApplicable(@class))
            {
                elementDesigner.Extensions.Add(new SectionHtmlElementDesignerExtension());
            }
            else if (SectionHeaderHtmlElementDesignerExtension.IsApplicable(@class))
            {
                elementDesigner.Extensions.Add(new SectionHeaderHtmlElementDesignerExtension());
            }
            else if (SectionBodyHtmlElementDesignerExtension.IsApplicable(@class))
            {
                elementDesigner.Extensions.Add(new SectionBodyHtmlElementDesignerExtension());
            }
            else if (HeaderHtmlElementDesignerExtension.IsApplicable(@class))
            {
                elementDesigner.Extensions.Add(new HeaderHtmlElementDesignerExtension());
            }
            else if (FooterHtmlElementDesignerExtension.IsApplicable(@class))
            {
                elementDesigner.Extensions.Add(new FooterHtmlElementDesignerExtension());
            }
            else if (PlaceHolderHtmlElementDesignerExtension.IsApplicable(@class))
            {
                elementDesigner.Extensions.Add(new PlaceHolderHtmlElementDesignerExtension());
            }
            else if (RowHtmlElementDesignerExtension.IsApplicable(@class))
            {
                elementDesigner.Extensions.Add(new RowHtmlElementDesignerExtension());
            }
            else if (ColumnHtmlElementDesignerExtension.IsApplicable(@class))
            {
                elementDesigner.Extensions.Add(new ColumnHtmlElementDesignerExtension());
            }

            // Tested outside the chain, so a container extension can be added on top of whichever
            // extension was chosen above.
            if (ContainerHtmlElementDesignerExtension.IsApplicable(@class))
            {
                elementDesigner.Extensions.Add(new ContainerHtmlElementDesignerExtension());
            }
        }

        private static void DetachExtensions(HtmlElementDesigner elementDesigner)
        {
            if (elementDesigner.HasExtensions)
            {
                // Removes extensions of type LayoutHtmlElementDesignerExtensionBase, which
                // ContainerHtmlElementDesignerExtension derives from.
                elementDesigner.Extensions.RemoveAll<LayoutHtmlElementDesignerExtensionBase>();
            }
        }
    }

    /// <summary>
    /// A factory class for LayoutFormDocumentDesignerExtension.
    /// </summary>
    public sealed class LayoutFormDocumentDesignerExtensionFactory : IFormDocumentDesignerExtensionFactory
    {
        /// <summary>
        /// Attaches the extension to the designer.
        /// </summary>
        /// <param name="formDocumentDesigner">An interface for accessing the designer for a form document.</param>
        /// <returns>An instance of <see cref="IFormDocumentDesignerExtension"/>.</returns>
        public IFormDocumentDesignerExtension CreateExtension(IFormDocumentDesigner formDocumentDesigner)
        {
            // Each call returns a new extension bound to the given designer.
            return new LayoutFormDocumentDesignerExtension(formDocumentDesigner);
        }
    }
}
