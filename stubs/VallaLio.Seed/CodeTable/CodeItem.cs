// Stand-in for the maker's VallaLio.Seed framework: code-table items.
using VallaLio.Seed.NLayer.Exception;

namespace VallaLio.Seed.CodeTable
{
    public class CodeItem
    {
        public CodeItem(string code, string name = null, string description = null)
        {
            Code = code;
            Name = name ?? code;
            Description = description ?? Name;
        }

        public string Code { get; private set; }
        public string Name { get; private set; }
        public string Description { get; private set; }

        public override string ToString() => Code;
    }

    /// <summary>An item of a business-rules code table: a code with the message shown when the rule is broken.</summary>
    public class BusinessRuleItem : CodeItem
    {
        public BusinessRuleItem(string code, string message) : base(code, code, message)
        {
            Message = message;
        }

        public string Message { get; private set; }

        public BusinessRulesException NewBusinessException()
        {
            return new BusinessRulesException(Code, Message);
        }
    }
}
