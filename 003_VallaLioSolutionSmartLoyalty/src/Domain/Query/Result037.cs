namespace VallaLio.Solution.SmartLoyalty.Domain.Query
{
    /// <summary>A value of the cards indicator: Type is "Cards.&lt;objective&gt;.&lt;MM&gt;-&lt;yyyy&gt;", the objective a CodeConst.CardIndicatorType code.</summary>
    public class Result037
    {
        public string Type { get; set; }
        public int Value { get; set; }
    }
}
