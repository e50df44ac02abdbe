using System;

namespace SelleZo.Sequence.Monitoring
{
     /// <summary>
    /// Class that represents the object containing title and description of the dashboard, tab or filter.
    /// </summary>
    [Serializable]
    public class Text : Base<Text>
    {
        private string title;
        private string description;        
        private string language;

        /// <summary>
        /// The setters run OnChange during construction, before any list has subscribed to the
        /// text.
        /// </summary>
        internal Text(string title, string description, string language)
        {
            // Title and Language may be null; only Description is replaced by an empty string.
            Title = title;
            Description = description == null ? string.Empty : description;
            Language = language;
        }

        /// <summary>
        /// Title.
        /// </summary>
        public string Title
        {
            get { return title; }
            set 
            { 
                title = value; 
                OnChange(null); 
            }
        }

        /// <summary>
        /// Description.
        /// </summary>
        public string Description
        {
            get { return description; }
            set 
            { 
                description = value;
                OnChange(null); 
            }
        }

        /// <summary>
        /// Language.
        /// </summary>
        public string Language
        {
            get { return language; }
            set 
            { 
                language = value;
                OnChange(null); 
            }
        }
        
        /// <summary>
        /// Compares two Text according to language. 
        /// </summary>
        /// <param name="text">Text to compare with.</param>
        /// <returns>
        /// Less than zero if this Text language is less than Text text.
        /// Zero if this Text language is equal to Text text.
        /// Greater than zero if this Text language is greater than Text text.
        /// </returns>
        public override int CompareTo(Text text)
        {
            // Texts are ordered by language with culture-sensitive string comparison; a null
            // Language on this side throws.
            return Language.CompareTo(text.Language);
        }
    }
}
