/*
 * Describes one visual as a publish choice, holding its id, its name and whether it is chosen;
 * both constructors set the chosen flag to true.
 */
using System;

namespace SelleZo.Sequence.Analytics.Design.Publishing.PublishOptions {
    public class VisualPublishOption : IEquatable<VisualPublishOption> {

        private Guid id;
        private string name;
        private bool chosenForPublish;

        public VisualPublishOption() {
            this.chosenForPublish = true;
        }

        public VisualPublishOption(Guid id, string name) {
            this.id = id;
            this.name = name;
            this.chosenForPublish = true;
        }

        public Guid Id {
            get { return id; }
            set { id = value; }
        }

        public string Name {
            get { return name; }
            set { name = value; }
        }

        public bool ChosenForPublish {
            get { return chosenForPublish; }
            set { chosenForPublish = value; }
        }

        /// <summary>
        /// Two options are equal when both id and name match; ChosenForPublish is ignored, and a
        /// null argument is never equal.
        /// </summary>
        public bool Equals(VisualPublishOption other) {
            if (other == null)
            {
                return false;
            }

            return (this.id == other.id && this.name == other.name);
        }       
    }
}
