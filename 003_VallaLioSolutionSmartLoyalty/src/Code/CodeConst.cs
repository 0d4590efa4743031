using System.Collections.Generic;
using VallaLio.Seed.CodeTable;

namespace VallaLio.Solution.SmartLoyalty.Code
{
    /// <summary>Code tables of the SmartLoyalty programme.</summary>
    public static class CodeConst
    {
    }
}
