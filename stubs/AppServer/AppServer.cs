// Stand-in for the application server, which can't be had here: it hosts IKBiHdepeWCF over
// net.tcp with no database. Each session logs in, may set a company, and every answer is made from
// what the call sent and from that session, so that a caller can see what arrived.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using KBiHdepeBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppService : IKBiHdepeWCF
    {
        private string user;
        private string company;
        private string exited;
        private readonly List<string> providers = new List<string>();

        public static ServiceHost Host(string port)
        {
            var host = new ServiceHost(typeof(AppService));
            host.AddServiceEndpoint(typeof(IKBiHdepeWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/IKBiHdepeWCF");
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            using (Host(args[0]))
            {
                Console.WriteLine("IKBiHdepeWCF listening on port " + args[0]);
                System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            }
        }

        // The session's user and company, then the parts given, joined by "|".
        private string Echo(params object[] parts)
        {
            if (user == null)
            {
                throw new FaultException("The session has not logged in");
            }
            return string.Join("|", new object[] { user, company }.Concat(parts));
        }

        private object Provider(string name, params object[] parts)
        {
            if (!providers.Contains(name))
            {
                providers.Add(name);
            }
            return Echo(new object[] { name }.Concat(parts).ToArray());
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = new object[0];
            if (string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = "User is required";
                return 1;
            }
            user = (string)pDataIN[0];
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Echo();
            company = pDataIN[0] as string;
        }

        public DateTime BuscarFechaServidor()
        {
            Echo();
            return DateTime.Now;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = new object[] { Echo(exited) }.Concat(pDataIN).ToArray();
            return pDataIN.Length;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = new object[] { Echo(pDataIN) };
            pStError = pDataIN[0] as string == "" ? "No SQL text" : "";
            return pStError == "" ? 0 : 1;
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = pArrPrograma.Select(p => (object)Echo(pStTipUsua, pStCodUsua, p + pStParams)).ToArray();
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Echo();
            exited = pStCodProg;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Echo();
            return pDataIN.Length;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            RecsOut = Count;
            object result = Provider(ProviderName, Options, CommandText, string.Join(",", Params), OwnerData);
            Params = new object[0];
            return result;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            ErrorCount = 0;
            OwnerData = Provider(ProviderName, Delta, MaxErrors);
            return null;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            OwnerData = Provider(ProviderName, CommandText, Params);
        }

        public object AS_GetProviderNames()
        {
            return Echo(string.Join(",", providers));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return Provider(ProviderName, OwnerData);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return Provider(ProviderName, Data);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return Provider(ProviderName, Row, RequestType, OwnerData);
        }
    }
}
