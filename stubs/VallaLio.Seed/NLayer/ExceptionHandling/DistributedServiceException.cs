// Stand-in for the maker's VallaLio.Seed framework: the error that application services send to callers.

namespace VallaLio.Seed.NLayer.ExceptionHandling
{
    public class DistributedServiceException : System.Exception
    {
        public string Code { get; private set; }

        public DistributedServiceException(string message, string code, System.Exception innerException = null)
            : base(message, innerException)
        {
            Code = code;
        }
    }
}
