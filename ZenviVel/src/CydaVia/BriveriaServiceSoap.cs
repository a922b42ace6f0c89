using System;
using System.CodeDom.Compiler;
using System.ServiceModel;
using System.Threading.Tasks;

namespace CydaVia
{
    [GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [ServiceContractAttribute(Namespace="http://www.briveria.com/", ConfigurationName="CydaVia.BriveriaServiceSoap")]
    public interface BriveriaServiceSoap
    {
        [OperationContractAttribute(Action="http://www.briveria.com/call", ReplyAction="*")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        callResponse call(callRequest request);
        
        [OperationContractAttribute(Action="http://www.briveria.com/call", ReplyAction="*")]
        Task<callResponse> callAsync(callRequest request);
    }

    [GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [MessageContractAttribute(WrapperName="call", WrapperNamespace="http://www.briveria.com/", IsWrapped=true)]
    public partial class callRequest
    {
        [MessageBodyMemberAttribute(Namespace="http://www.briveria.com/", Order=0)]
        public string input;
    }

    [GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [MessageContractAttribute(WrapperName="callResponse", WrapperNamespace="http://www.briveria.com/", IsWrapped=true)]
    public partial class callResponse
    {
        [MessageBodyMemberAttribute(Namespace="http://www.briveria.com/", Order=0)]
        public string callResult;
    }
}
