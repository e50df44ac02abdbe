using SelleZo.Sequence.Obs;

namespace SelleZo.Sequence.Messaging
{
    /// <summary>
    /// What expressions see of a message: a sent message instance, or a message definition
    /// not sent yet (then nothing is known of its recipient).
    /// </summary>
    public class MessageView
    {
        private readonly MessageInstance instance;
        private UserView to;

        protected internal MessageView(MessageInstance instance)
        {
            this.instance = instance;
        }

        internal MessageView(Message message)
        {
        }

        public long MessageInstanceId
        {
            get { return instance != null ? instance.Id : 0; }
        }

        public UserView To
        {
            get
            {
                if (to == null && instance != null && instance.To != null)
                {
                    to = new UserView(instance.To);
                }
                return to;
            }
        }
    }
}
