/*
 * Runs KAcPaans against a live ServidorKactus host on a loopback net.tcp port and checks return
 * values, out values, and how host faults and dropped connections reach the caller. xUnit builds a
 * new instance for each test, so the constructor opens a fresh host on a free port and points the
 * client at it, and Dispose aborts it. Most tests log in first, because the host rejects every
 * operation but ProgramLogin on a session without a user.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KAcPaansBD.ServiceReference;
using KAcPaansServer;
using Xunit;

namespace KAcPaansBD.Tests
{
    public class KAcPaansTests : IDisposable
    {
        private readonly string puerto;
        private ServiceHost servidor;
        private readonly KAcPaans kactus = new KAcPaans();

        public KAcPaansTests()
        {
            // Port 0 lets the OS pick an unused port; the listener is stopped at once so the
            // ServiceHost can bind that port.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            puerto = ((IPEndPoint)libre.LocalEndpoint).Port.ToString();
            libre.Stop();
            servidor = ServidorKactus.Abrir("127.0.0.1", puerto);
            kactus.Set_Appserver("127.0.0.1", puerto);
        }

        public void Dispose()
        {
            servidor.Abort();
        }

        private void Login()
        {
            object dataOut;
            string error;
            Assert.Equal(0, kactus.ProgramLogin(new object[] { "admin", "clave" }, out dataOut, out error));
        }

        [Fact]
        public void ProgramLogin_AceptaUsuarioYRechazaElVacio()
        {
            object dataOut;
            string error;
            Assert.Equal(1, kactus.ProgramLogin(new object[] { "", "clave" }, out dataOut, out error));
            Assert.Contains("Usuario vacío", error);
            Assert.Equal(0, kactus.ProgramLogin(new object[] { "admin", "clave" }, out dataOut, out error));
            Assert.Equal(new object[] { "admin" }, dataOut);
        }

        [Fact]
        public void Generic_DevuelveLosDatosInvertidos()
        {
            Login();
            object dataOut;
            Assert.Equal(2, kactus.Generic(new object[] { "a", 7 }, out dataOut));
            Assert.Equal(new object[] { 7, "a" }, dataOut);
            // DBNull.Value is expected to reach the host as a one-element array whose element
            // comes back as an empty string, hence the count of 1.
            Assert.Equal(1, kactus.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, dataOut);
        }

        [Fact]
        public void BuscarFechaServidor_DevuelveElRelojDelServidor()
        {
            Login();
            Assert.InRange(kactus.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidasAsignaEmpresaYGenerarRMT()
        {
            Login();
            kactus.ActualizarSalidas("NM001");
            kactus.AsignaEmpresa(new object[] { "EMP01" });
            Assert.Equal(3, kactus.GenerarRMT(new object[] { "x", "y", "z" }));
        }

        [Fact]
        public void BuscarPathProgramaArreglo_DevuelveUnaRutaPorPrograma()
        {
            Login();
            object dataOut;
            kactus.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "", "U", "admin", out dataOut);
            object[] rutas = (object[])dataOut;
            Assert.Equal(2, rutas.Length);
            Assert.EndsWith("/NM002.exe", (string)rutas[1]);
        }

        [Fact]
        public void EjecutarSQL_DevuelveLosDatosORechazaLaSentenciaVacia()
        {
            Login();
            object dataOut;
            string error;
            Assert.Equal(0, kactus.EjecutarSQL(new object[] { "SELECT 1", 5 }, out dataOut, out error));
            Assert.Equal(new object[] { "SELECT 1", 5 }, dataOut);
            Assert.Equal(1, kactus.EjecutarSQL(new object[] { "" }, out dataOut, out error));
            Assert.Contains("SQL vacía", error);
        }

        [Fact]
        public void LlamadasMidas_PorIAppServer()
        {
            Login();
            Midas.IAppServer midas = kactus;
            int errores, registros;
            object owner = null, parametros = DBNull.Value;
            // The host returns null and stores the delta under the provider name; the client is
            // expected to hand the null back as DBNull.Value.
            Assert.Equal(DBNull.Value, midas.AS_ApplyUpdates("clientes", new object[] { "ana", "luis" }, -1, out errores, ref owner));
            Assert.Equal(0, errores);
            Assert.Equal(new object[] { "ana", "luis" }, midas.AS_GetRecords("clientes", -1, out registros, 0, null, ref parametros, ref owner));
            Assert.Equal(2, registros);
            // The host keeps Params as received, so DBNull.Value is expected back as {""}, and 42
            // below as {42}.
            Assert.Equal(new object[] { "" }, midas.AS_GetParams("clientes", ref owner));
            parametros = 42;
            midas.AS_GetRecords("clientes", -1, out registros, 0, "", ref parametros, ref owner);
            Assert.Equal(new object[] { 42 }, midas.AS_GetParams("clientes", ref owner));
            Assert.Contains("clientes", ((string)midas.AS_GetProviderNames()).Split(','));
            Assert.Equal(new object[] { "" }, midas.AS_DataRequest("clientes", DBNull.Value));
            Assert.Equal(new object[] { 1, "ana" }, midas.AS_RowRequest("clientes", new object[] { 1, "ana" }, 0, ref owner));
            midas.AS_Execute("clientes", "DELETE", ref parametros, ref owner);
        }

        [Fact]
        public void FallaDelServidor_LlegaComoCOMException()
        {
            object owner = null, parametros = DBNull.Value;
            int registros;
            // Before login the host throws a FaultException; its message is expected inside a
            // COMException.
            Assert.Contains("No se ha iniciado sesión", Assert.Throws<COMException>(() => kactus.GenerarRMT(new object[] { "x" })).Message);
            Login();
            Assert.Contains("Proveedor desconocido: nadie", Assert.Throws<COMException>(() => kactus.AS_GetRecords("nadie", -1, out registros, 0, "", ref parametros, ref owner)).Message);
        }

        [Fact]
        public void ServidorReiniciado_ReconectaEIngresaDeNuevo()
        {
            Login();
            object dataOut;
            string error;
            servidor.Abort();
            servidor = ServidorKactus.Abrir("127.0.0.1", puerto);
            // The first call after the restart still uses the dropped connection and fails.
            Assert.Throws<COMException>(() => kactus.EjecutarSQL(new object[] { "SELECT 2" }, out dataOut, out error));
            // The host allows this only after ProgramLogin on the new session, so success shows
            // the client reconnected and logged in again by itself.
            Assert.Equal(0, kactus.EjecutarSQL(new object[] { "SELECT 2" }, out dataOut, out error));
            Assert.Equal(new object[] { "SELECT 2" }, dataOut);

            /**************   Si la conexión cae después de ejecutar, la llamada no se repite */
            servidor.Abort();
            servidor = ServidorKactus.Abrir("127.0.0.1", puerto, typeof(ServidorQueSeCae));
            Assert.Throws<COMException>(() => kactus.EjecutarSQL(new object[] { "SELECT 3" }, out dataOut, out error));
            Assert.Equal(0, ServidorQueSeCae.Ejecuciones);
            Assert.Throws<COMException>(() => kactus.EjecutarSQL(new object[] { "INSERT 1" }, out dataOut, out error));
            // The host ran the INSERT once, then dropped the connection; a count of 1 shows the
            // client did not resend it, and the ApplyUpdates below raises the count to 2 in the
            // same way.
            Assert.Equal(1, ServidorQueSeCae.Ejecuciones);
            int errores;
            object owner = null;
            Assert.Throws<COMException>(() => kactus.AS_ApplyUpdates("clientes", new object[] { "ana" }, -1, out errores, ref owner));
            Assert.Equal(2, ServidorQueSeCae.Ejecuciones);
        }

        /// <summary>
        /// Listing IKAcPaansWCF again makes the two new methods implement the contract in place of
        /// the base's, so WCF dispatches those operations here and all others to ServidorKactus.
        /// </summary>
        public class ServidorQueSeCae : ServidorKactus, IKAcPaansWCF
        {
            /// <summary>
            /// Static because the host creates a service instance per session, and each
            /// reconnection opens a new session.
            /// </summary>
            public static int Ejecuciones;

            public new int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
            {
                Ejecuciones++;
                int resultado = base.EjecutarSQL(pDataIN, out pDataOUT, out pStError);
                // Aborting after the work is done makes the client see a failure for a call the
                // host already carried out.
                OperationContext.Current.Channel.Abort();
                return resultado;
            }

            public new object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
            {
                Ejecuciones++;
                object resultado = base.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                OperationContext.Current.Channel.Abort();
                return resultado;
            }
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            Login();
            kactus.Dispose();
            // After Dispose the client is expected to report the channel's ObjectDisposedException
            // inside a COMException message.
            Assert.Contains("ObjectDisposedException", Assert.Throws<COMException>(() => kactus.BuscarFechaServidor()).Message);
        }
    }
}
