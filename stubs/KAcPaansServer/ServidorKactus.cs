// Stand-in for the Kactus WCF application server, which can't be had: a plain ServiceHost for IKAcPaansWCF
// whose answers come from each call's inputs and from its own state. Start: mono KAcPaansServer.exe <host> <port>
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KAcPaansBD.ServiceReference;
using KactusDiscovery;

namespace KAcPaansServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ServidorKactus : IKAcPaansWCF
    {
        /**************   Proveedores MIDAS, en memoria para todo el servidor */
        private static readonly Dictionary<string, object> proveedores = new Dictionary<string, object>();
        private static readonly Dictionary<string, object[]> parametros = new Dictionary<string, object[]>();
        private string usuario, empresa;

        public static ServiceHost Abrir(string host, string port, Type servicio = null)
        {
            ServiceHost servidor = new ServiceHost(servicio ?? typeof(ServidorKactus));
            KnownTypesBehavior.Aplicar(servidor.AddServiceEndpoint(typeof(IKAcPaansWCF), new NetTcpBinding(SecurityMode.None), string.Format("net.tcp://{0}:{1}/", host, port)));
            servidor.Open();
            return servidor;
        }

        public static void Main(string[] args)
        {
            Abrir(args[0], args[1]);
            Console.WriteLine("KAcPaansServer escucha en net.tcp://{0}:{1}/", args[0], args[1]);
            Thread.Sleep(Timeout.Infinite);
        }

        private static string Texto(object valor)
        {
            object[] arreglo = valor as object[];
            return arreglo == null ? Convert.ToString(valor) : "{" + string.Join(", ", arreglo.Select(Texto)) + "}";
        }

        private void Llamada(string operacion, params object[] argumentos)
        {
            Console.WriteLine("[{0}/{1}] {2}({3})", usuario, empresa, operacion, string.Join(", ", argumentos.Select(Texto)));
            if (usuario == null && operacion != "ProgramLogin")
                throw new FaultException("No se ha iniciado sesión: llame primero a ProgramLogin");
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Llamada("ProgramLogin", pDataIN);
            pDataOUT = null;
            pStError = null;
            if (string.IsNullOrEmpty(Convert.ToString(pDataIN[0])))
            {
                pStError = "Usuario vacío: ingrese el usuario";
                return 1;
            }
            usuario = Convert.ToString(pDataIN[0]);
            pDataOUT = new object[] { usuario };
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Llamada("Generic", pDataIN);
            pDataOUT = pDataIN.Reverse().ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Llamada("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Llamada("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Llamada("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(codigo => (object)Path.Combine(AppDomain.CurrentDomain.BaseDirectory, codigo + ".exe")).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Llamada("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Llamada("AsignaEmpresa", pDataIN);
            empresa = Texto(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Llamada("EjecutarSQL", pDataIN);
            pDataOUT = null;
            pStError = null;
            if (string.IsNullOrEmpty(Convert.ToString(pDataIN[0])))
            {
                pStError = "Sentencia SQL vacía";
                return 1;
            }
            pDataOUT = pDataIN;
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Llamada("AS_ApplyUpdates", ProviderName, Delta, MaxErrors);
            proveedores[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Llamada("AS_GetRecords", ProviderName, Count, Options, CommandText, Params);
            object datos;
            if (!proveedores.TryGetValue(ProviderName, out datos))
                throw new FaultException("Proveedor desconocido: " + ProviderName);
            parametros[ProviderName] = Params;
            RecsOut = datos is object[] ? ((object[])datos).Length : 1;
            return datos;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Llamada("AS_DataRequest", ProviderName, Data);
            return Data;
        }

        public object AS_GetProviderNames()
        {
            Llamada("AS_GetProviderNames");
            return string.Join(",", proveedores.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Llamada("AS_GetParams", ProviderName);
            object[] tParams;
            parametros.TryGetValue(ProviderName, out tParams);
            return tParams;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Llamada("AS_RowRequest", ProviderName, Row, RequestType);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Llamada("AS_Execute", ProviderName, CommandText, Params);
        }
    }
}
