/*
 * Describes a span of the loader's text by start and end positions, both inclusive. Text is
 * obtained through the loader, and registration with the loader is delegated to it.
 */
namespace SelleZo.Sequence.Forms.Design.Asp
{
    internal class AspTextFragment
    {
        private AspTextPosition start;
        private AspTextPosition end;
        private AspLoader loader;

        internal AspTextFragment(AspTextPosition start,
            AspTextPosition end, AspLoader loader)
        {
            this.start = start;
            this.end = end;
            this.loader = loader;
        }

        internal AspTextPosition Start
        {
            get { return start; }
        }

        internal AspTextPosition End
        {
            get { return end; }
        }

        internal int Length
        {
            // Both ends are inclusive, so start 5 and end 9 give a length of 5.
            get { return End.Offset - Start.Offset + 1; }
        }

        /// <summary>
        /// Settable so a fragment can be detached. With no loader, ToString returns an empty
        /// string.
        /// </summary>
        internal AspLoader Loader
        {
            get { return loader; }
            set { loader = value; }
        }

        internal void Register()
        {
            loader.RegisterFragment(this);
        }

        internal void Unregister()
        {
            loader.UnregisterFragment(this);
        }

        public override string ToString()
        {
            if (loader != null)
                return loader.GetText(this);
            return string.Empty;
        }
    }
}
