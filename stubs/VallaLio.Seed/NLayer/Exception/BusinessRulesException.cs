// Stand-in for the maker's VallaLio.Seed framework: a broken business rule, made by
// BusinessRuleItem.NewBusinessException() and carrying the rule's code and message.
namespace VallaLio.Seed.NLayer.Exception
{
    public class BusinessRulesException : System.Exception
    {
        public string Code { get; private set; }

        public BusinessRulesException(string code, string message) : base(message)
        {
            Code = code;
        }
    }
}
