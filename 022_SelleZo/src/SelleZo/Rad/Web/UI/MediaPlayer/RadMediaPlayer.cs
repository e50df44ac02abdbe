/*
 * Holds the settings of a media player control: a collection of additional sources, and scalar
 * options kept in view state with defaults returned while unset. The sources collection is a plain
 * field rather than view state, so it is set again from markup on each request.
 */
using System.ComponentModel;
using System.Web.UI;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>A player of audio and video sources.</summary>
    [EmbeddedSkin("MediaPlayer")]
    [ParseChildren(true)]
    [PersistChildren(false)]
    public class RadMediaPlayer : RadWebControl
    {
        /// <summary>
        /// This field is never null, because the setter replaces a null with a new empty
        /// collection, so callers can add to Sources without a check.
        /// </summary>
        private MediaPlayerSourcesCollection sources = new MediaPlayerSourcesCollection();

        /// <summary>The sources the player chooses from, besides Source and HDSource.</summary>
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public MediaPlayerSourcesCollection Sources
        {
            get { return sources; }
            set { sources = value ?? new MediaPlayerSourcesCollection(); }
        }

        public virtual string Source
        {
            get { return GetViewStateValue("Source", string.Empty); }
            set { ViewState["Source"] = value; }
        }

        public virtual string HDSource
        {
            get { return GetViewStateValue("HDSource", string.Empty); }
            set { ViewState["HDSource"] = value; }
        }

        public virtual string Poster
        {
            get { return GetViewStateValue("Poster", string.Empty); }
            set { ViewState["Poster"] = value; }
        }

        public virtual string Title
        {
            get { return GetViewStateValue("Title", string.Empty); }
            set { ViewState["Title"] = value; }
        }

        public virtual bool AutoPlay
        {
            get { return GetViewStateValue("AutoPlay", false); }
            set { ViewState["AutoPlay"] = value; }
        }

        public virtual int StartVolume
        {
            // Returns 100 until a value is stored, and a stored value is returned as given.
            get { return GetViewStateValue("StartVolume", 100); }
            set { ViewState["StartVolume"] = value; }
        }

        public virtual double StartTime
        {
            // The 0d default keeps the fallback a double, the same type as a stored value.
            get { return GetViewStateValue("StartTime", 0d); }
            set { ViewState["StartTime"] = value; }
        }
    }
}
