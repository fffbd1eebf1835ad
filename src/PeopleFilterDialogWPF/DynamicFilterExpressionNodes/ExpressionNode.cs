/*
 * Builds a small hierarchy of expression nodes. ExpressionNode is an empty abstract base,
 * ValueExpressionNode holds a value set once at construction, and StringValueExpressionNode gives
 * that value a string type.
 */
namespace FTM.UI.Common.PeopleFilterDialogWPF.DynamicFilterExpressionNodes
{
    public abstract class ExpressionNode
    {
        protected internal ExpressionNode()
        {
        }
    }

    public abstract class ValueExpressionNode : ExpressionNode
    {
        public ValueExpressionNode(object value)
        {
            Value = value;
        }

        public object Value { get; }
    }

    public class StringValueExpressionNode : ValueExpressionNode
    {
        public StringValueExpressionNode(string value)
            : base(value)
        {
        }

        /// <summary>
        /// This hides the base Value rather than overriding it, so reading Value through a
        /// ValueExpressionNode reference still returns object.
        /// </summary>
        public new string Value
        {
            get { return (string)base.Value; }
        }
    }
}
