using VallaLio.Solution.SmartLoyalty.Service.CustomerContext;

namespace VallaLio.Solution.SmartLoyalty.Service.CallCenterProviderContext
{
    /// <summary>
    /// The call centre's lookup of a customer by document.
    /// </summary>
    public interface ICallCenterProviderApplicationService
    {
        CallCenterProviderCustomerResponse GetCustomer(string uidCode, string uidSerie);
    }

    /// <summary>
    /// The answer to a call-centre lookup: a pending card sign-up (Pending, with its card) or a customer.
    /// </summary>
    public class CallCenterProviderCustomerResponse
    {
        public CustomerDto Customer { get; set; }
        public bool Pending { get; set; }
        public string UidCode { get; set; }
        public string UidSerie { get; set; }
        public string CardNumber { get; set; }
    }
}
