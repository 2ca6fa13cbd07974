// Stand-in for the application server that KNmSopss reaches over net.tcp. The real server runs the
// business procedures on the company's database; this one hosts IKNmSopssWCF under Mono and answers
// each call from the call's own input, so that a caller sees what arrived.
// Usage: mono AppServer.exe PORT [SERVICE]. It runs until its standard input closes.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using KNmSopssBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class StandInService : IKNmSopssWCF
    {
        string user;
        string company;
        readonly Dictionary<string, object> providers = new Dictionary<string, object>();

        static void Log(string operation, params object[] args)
        {
            Console.WriteLine(operation + "(" + string.Join(", ", args.Select(Show)) + ")");
        }

        static string Show(object value)
        {
            object[] array = value as object[];
            return array == null ? Convert.ToString(value) : "{" + string.Join(", ", array.Select(Show)) + "}";
        }

        void Call(string operation, params object[] args)
        {
            Log(operation, args);
            if (user == null)
            {
                throw new FaultException(new FaultReason(operation + ": this session has not logged in"), new FaultCode("Sender"));
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Log("ProgramLogin", pDataIN);
            string password = pDataIN.Length > 1 ? Convert.ToString(pDataIN[1]) : "";
            if (password == "")
            {
                pDataOUT = new object[0];
                pStError = "Login refused: empty password";
                return 1;
            }
            user = Convert.ToString(pDataIN[0]);
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        int Echo(string operation, object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call(operation, pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            string error;
            return Echo("Generic", pDataIN, out pDataOUT, out error);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            return Echo("EjecutarSQL", pDataIN, out pDataOUT, out pStError);
        }

        public int Procesar(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            return Echo("Procesar", pDataIn, out pDataOut, out pStError);
        }

        public int Progreso(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            return Echo("Progreso", pDataIn, out pDataOut, out pStError);
        }

        public DateTime BuscarFechaServidor()
        {
            Call("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Call("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Call("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(p => (object)("/" + pStTipUsua + "/" + pStCodUsua + "/" + p + "?" + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Call("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Call("AsignaEmpresa", pDataIN);
            company = Show(pDataIN);
            Console.WriteLine("company of " + user + ": " + company);
        }

        /// <summary>
        /// In MIDAS, AS_ApplyUpdates returns the records that failed and counts them in ErrorCount.
        /// This stub only stores the delta under the provider's name, always reports zero errors
        /// and returns null.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Call("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            providers[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        // The contract gives this reply no known types, so the names travel as one comma-separated string.
        public object AS_GetProviderNames()
        {
            Call("AS_GetProviderNames");
            return string.Join(",", providers.Keys);
        }

        /// <summary>
        /// In MIDAS, AS_GetRecords returns a data packet of records and sets RecsOut to how many it
        /// holds. This stub returns the provider, the command and the parameters instead, and
        /// RecsOut is the number of parameters.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Call("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            RecsOut = Params.Length;
            return new object[] { ProviderName, CommandText, Params };
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Call("AS_DataRequest", ProviderName, Data);
            return Data;
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Call("AS_GetParams", ProviderName, OwnerData);
            return new object[] { ProviderName, OwnerData };
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Call("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            OwnerData = RequestType;
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Call("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            OwnerData = ProviderName + ": " + CommandText;
        }
    }

    // Mono drops the contract's [ServiceKnownType] for synchronous operations; this serializer
    // behaviour supplies object[] itself, so object-typed values can hold arrays.
    class ArrayKnownBehavior : DataContractSerializerOperationBehavior
    {
        public ArrayKnownBehavior(OperationDescription operation) : base(operation) { }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            return new DataContractSerializer(type, name, ns, knownTypes.Concat(new[] { typeof(object[]) }));
        }
    }

    // Mono replies to a fault with the generic internal-error text and no RelatesTo header, so the
    // caller can't match it to its request: this handler replies with the FaultException's own reason.
    // (Mono can't write a fault without a code, so the service gives each one a code.)
    class FaultReplies : IServiceBehavior, IErrorHandler
    {
        public void ApplyDispatchBehavior(ServiceDescription description, ServiceHostBase host)
        {
            foreach (ChannelDispatcher dispatcher in host.ChannelDispatchers)
            {
                dispatcher.ErrorHandlers.Add(this);
            }
        }

        public void AddBindingParameters(ServiceDescription description, ServiceHostBase host, Collection<ServiceEndpoint> endpoints, BindingParameterCollection parameters) { }

        public void Validate(ServiceDescription description, ServiceHostBase host) { }

        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            FaultException exception = error as FaultException;
            if (exception != null && OperationContext.Current != null)
            {
                fault = Message.CreateMessage(version, exception.CreateMessageFault(), exception.Action);
                fault.Headers.RelatesTo = OperationContext.Current.IncomingMessageHeaders.MessageId;
            }
        }

        public bool HandleError(Exception error)
        {
            return false;
        }
    }

    static class Program
    {
        static void Main(string[] args)
        {
            string service = args.Length > 1 ? args[1] : "KNmSopss";
            Uri address = new Uri("net.tcp://localhost:" + int.Parse(args[0]) + "/" + service);

            ServiceHost host = new ServiceHost(typeof(StandInService));
            ServiceEndpoint endpoint = host.AddServiceEndpoint(typeof(IKNmSopssWCF), new NetTcpBinding(SecurityMode.None), address);
            foreach (OperationDescription operation in endpoint.Contract.Operations)
            {
                operation.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operation.Behaviors.Add(new ArrayKnownBehavior(operation));
            }
            host.Description.Behaviors.Add(new FaultReplies());
            host.Open();
            Console.WriteLine("Listening on " + address);

            Console.In.ReadToEnd();
            host.Close();
        }
    }
}
