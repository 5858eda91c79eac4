/*
 * WCF service contract whose three operations are all one-way, so callers get no reply and no
 * service-side fault back, and the calls return nothing.
 */
using System;
using System.ServiceModel;
using ValvoTec.Core.Enums;

namespace ValvoTec.Core.Contracts
{
    [ServiceContract]
    public interface ILocalUniqueAccountServiceContract
    {
        [OperationContract(IsOneWay = true)]
        void UpdateInstance(UniqueAccountConnectionStatus uniqueAccountStatus, DateTime lastTimeChecked);

        [OperationContract(IsOneWay = true)]
        void StartTimedValidation();

        [OperationContract(IsOneWay = true)]
        void GetInstanceInfo();
    }
}
