/*
 * Holds the two values deserialized from the picker's postback JSON: the event name that selects
 * the event to raise and the Base64-encoded expression.
 */
namespace SelleZo.Sequence.Design.Web.UI.Expressions
{
    public class BusinessRuleExpressionPickerTextBoxPostBackArguments
    {
        private string eventName;
        private string expression;

        public string EventName
        {
            get { return eventName; }
            set { eventName = value; }
        }

        public string Expression
        {
            get { return expression; }
            set { expression = value; }
        }

    }
}
