using System;
using SelleZo.Sequence.ComponentModel;

namespace SelleZo.Sequence.Forms
{
    [Serializable]
    [DeploymentActions(CanBeSelectedForImport = false)]
    public class FormFieldStyle : WorkflowElement
    {
        /// <summary>
        /// Indicates if the top property is set.
        /// Used by the form for auto configuring with WYSIWYG editor.
        /// </summary>
        internal bool IsTopSet
        {
            get { return Get<bool>("IsTopSet", false); }
            private set { Set("IsTopSet", value); }
        }

        /// <summary>
        /// Indicates if the ZIndex order property is set.
        /// Used by the form for auto configuring with WYSIWYG editor.
        /// </summary>
        internal bool IsZIndexSet
        {
            get { return Get<bool>("IsZIndexSet", false); }
            private set { Set("IsZIndexSet", value); }
        }

        public int Width { get { return Get<int>("Width"); } set { Set<int>("Width", value); } }

        public int Height { get { return Get<int>("Height"); } set { Set<int>("Height", value); } }

        public int Left { get { return Get<int>("Left"); } set { Set<int>("Left", value); } }

        public int Top { get { return Get<int>("Top"); } set { Set<int>("Top", value); IsTopSet = true; } }

        public int ZIndex { get { return Get<int>("ZIndex"); } set { Set("ZIndex", value); IsZIndexSet = true; } }

        public string ClassName { get { return Get<string>("ClassName"); } set { Set("ClassName", value); } }
    }
}
