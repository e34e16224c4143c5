// Stand-in del back end de Kactus: no es el servidor real, sino un servicio WCF IKEdMpascWCF pequeño que corre bajo Mono
// para que KEdMpascBD tenga con quién hablar. Guarda los proveedores en memoria, y por sesión el usuario y la empresa.
// Uso: mono KEdMpascWCF.exe PUERTO
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Threading;
using KEdMpascBD.ServiceReference;

namespace KEdMpascWCF
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class KEdMpascWCF : IKEdMpascWCF
    {
        static readonly Dictionary<string, List<object[]>> proveedores = new Dictionary<string, List<object[]>>();
        string usuario = "";
        string empresa = "";

        List<object[]> Proveedor(string ProviderName)
        {
            List<object[]> filas;
            if (!proveedores.TryGetValue(ProviderName, out filas))
            {
                throw new FaultException("Proveedor no encontrado: " + ProviderName);
            }
            return filas;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            lock (proveedores)
            {
                if (!proveedores.ContainsKey(ProviderName))
                {
                    proveedores[ProviderName] = new List<object[]>();
                }
                proveedores[ProviderName].AddRange(((object[])Delta).Cast<object[]>());
            }
            Console.WriteLine("AS_ApplyUpdates " + ProviderName);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Console.WriteLine("AS_GetRecords " + ProviderName);
            object[] filas;
            lock (proveedores)
            {
                filas = Proveedor(ProviderName).Take(Count < 0 ? int.MaxValue : Count).ToArray<object>();
            }
            RecsOut = filas.Length;
            return filas;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Console.WriteLine("AS_DataRequest " + ProviderName);
            return Data;
        }

        public object AS_GetProviderNames()
        {
            Console.WriteLine("AS_GetProviderNames");
            lock (proveedores)
            {
                return string.Join(",", proveedores.Keys);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Console.WriteLine("AS_GetParams " + ProviderName);
            lock (proveedores)
            {
                return new object[] { ProviderName, Proveedor(ProviderName).Count };
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Console.WriteLine("AS_RowRequest " + ProviderName);
            lock (proveedores)
            {
                return Proveedor(ProviderName).FirstOrDefault(fila => Equals(fila[0], Row));
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Console.WriteLine("AS_Execute " + ProviderName);
            OwnerData = CommandText;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin");
            pDataOUT = null;
            if (pDataIN == null || pDataIN.Length < 2 || string.IsNullOrEmpty(pDataIN[0] as string) || string.IsNullOrEmpty(pDataIN[1] as string))
            {
                pStError = "Usuario o clave vacíos";
                return 1;
            }
            usuario = (string)pDataIN[0];
            pDataOUT = new object[] { usuario, OperationContext.Current.SessionId };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Console.WriteLine("Generic");
            pDataOUT = new object[] { usuario, empresa }.Concat(pDataIN).ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Console.WriteLine("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Console.WriteLine("ActualizarSalidas " + usuario + " " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Console.WriteLine("BuscarPathProgramaArreglo");
            pDataOUT = pArrPrograma.Select(programa => (object)(programa + ".exe")).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Console.WriteLine("GenerarRMT");
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Console.WriteLine("AsignaEmpresa");
            empresa = (string)pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("EjecutarSQL");
            pDataOUT = null;
            if (pDataIN == null || pDataIN.Length == 0 || string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = "Sentencia SQL vacía";
                return 1;
            }
            pDataOUT = new object[] { usuario, pDataIN[0] };
            pStError = "";
            return 0;
        }
    }

    //el formateador de Mono ignora los tipos conocidos de la operación: se agrega object[]
    class SerializadorConArreglos : DataContractSerializerOperationBehavior
    {
        public SerializadorConArreglos(OperationDescription operacion) : base(operacion)
        {
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            return new DataContractSerializer(type, name, ns, knownTypes.Concat(new[] { typeof(object[]) }));
        }
    }

    //las respuestas de falla de Mono no llevan RelatesTo: se arma el mensaje de falla aquí
    class ManejadorDeFallas : IErrorHandler, IServiceBehavior
    {
        public bool HandleError(Exception error)
        {
            return true;
        }

        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            MessageFault falla = MessageFault.CreateFault(new FaultCode("Sender"), new FaultReason(error.Message));
            fault = Message.CreateMessage(version, falla, null);
            fault.Headers.RelatesTo = OperationContext.Current.IncomingMessageHeaders.MessageId;
        }

        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            foreach (ChannelDispatcher canal in serviceHostBase.ChannelDispatchers)
            {
                canal.ErrorHandlers.Add(this);
            }
        }

        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
        {
        }

        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
        }
    }

    static class Programa
    {
        static void Main(string[] args)
        {
            string direccion = "net.tcp://localhost:" + args[0] + "/IKEdMpascWCF";
            ServiceHost host = new ServiceHost(typeof(KEdMpascWCF));
            ServiceEndpoint punto = host.AddServiceEndpoint(typeof(IKEdMpascWCF), new NetTcpBinding(SecurityMode.None), direccion);
            foreach (OperationDescription operacion in punto.Contract.Operations)
            {
                operacion.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operacion.Behaviors.Add(new SerializadorConArreglos(operacion));
            }
            host.Description.Behaviors.Add(new ManejadorDeFallas());
            host.Open();
            Console.WriteLine("Escuchando en " + direccion);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
