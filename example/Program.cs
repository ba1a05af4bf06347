// Does the Delphi MIDAS client's part: KAcPaans' host, which can't run here.
// mono KAcPaansBD.Example.exe <host> <port> <user> <password> <provider> <value>...
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace KAcPaansBD.Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            KAcPaans kactus = new KAcPaans();
            try
            {
                // The host and port must be set before any other call; the usage line gives the
                // order of the arguments.
                kactus.Set_Appserver(args[0], args[1]);
                object dataOut;
                string error;
                // User and password go as a two-element array; a result of 1 counts as failure,
                // with the reason in error.
                int login = kactus.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
                Console.WriteLine("ProgramLogin: {0}", login);
                if (login == 1)
                {
                    Console.WriteLine("Error: {0}", error);
                    return 1;
                }
                Console.WriteLine("BuscarFechaServidor: {0}", kactus.BuscarFechaServidor());

                // The AS_* calls go through the Midas.IAppServer interface that KAcPaans
                // implements.
                Midas.IAppServer midas = kactus;
                // Skip(5) drops host, port, user, password and provider, so the trailing arguments
                // become the values sent as the delta.
                object[] valores = args.Skip(5).ToArray<object>();
                object owner = null, parametros = DBNull.Value;
                int errores, registros;
                midas.AS_ApplyUpdates(args[4], valores, -1, out errores, ref owner);
                // Count -1 and an empty command text ask for records from the provider the values
                // were just applied to.
                object datos = midas.AS_GetRecords(args[4], -1, out registros, 0, "", ref parametros, ref owner);
                Console.WriteLine("AS_GetRecords: {0} (RecsOut {1})", string.Join(", ", (object[])datos), registros);
                Console.WriteLine("AS_GetProviderNames: {0}", midas.AS_GetProviderNames());

                Console.WriteLine("Generic: {0} -> {1}", kactus.Generic(valores, out dataOut), string.Join(", ", (object[])dataOut));
                kactus.Dispose();
                return 0;
            }
            catch (COMException ex)
            {
                // Failures of the remote calls arrive as COMException and end with exit code 1, as
                // a failed login does.
                Console.WriteLine("COMException: {0}", ex.Message);
                return 1;
            }
        }
    }
}
