/*
 * Exposes a COM-visible object whose methods forward each call to a WCF service channel held in
 * com, converting COM variants to and from object[] and turning service errors into COMException.
 * Set_Appserver must run first to build the channel. ProgramLogin should follow, because it saves
 * the login input that InicializaServer later replays. On some channel failures a method calls
 * InicializaServer, which rebuilds the channel from the saved server and port and logs in again,
 * then repeats the service call once. Dispose closes the channel, or aborts it if it has faulted.
 */
using System;
using System.Runtime.InteropServices;
using KactusDiscovery;

#pragma warning disable CS1591

namespace KAcPaansBD
{
    /// <summary>
    /// COM contract for the non-app-server operations; array-shaped arguments are typed object so
    /// COM clients can pass variants, and the class casts them to object[] before forwarding.
    /// </summary>
    [Guid("4F37D9CD-F8E3-4E5F-9C87-7E8C0FF518A3")]
    [ComVisible(true)]
    public interface IKAcPaans
    {
        void Set_Appserver(string servidor, string puerto);
        /// <summary>
        /// Returns the service's status code; InicializaServer treats a result of 1 as a failed
        /// login.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
    /// <summary>
    /// Implements both the COM contract above and the app-server interface; AutoDual also generates
    /// a class interface exposing its public members to COM clients through both dispatch and
    /// vtable calls.
    /// </summary>
    [Guid("6FA5FA43-588B-45DC-8716-7BD630BF87DE")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KAcPaansBD.KAcPaans")]
    [ComVisible(true)]
    public class KAcPaans : IKAcPaans, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Text appended to the exception type name in COMExceptions raised for timeouts and, in
        /// several methods, communication failures.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Stays null until Set_Appserver runs; before that, any forwarding call fails with a
        /// NullReferenceException, which the general catch turns into a COMException.
        /// </summary>
        private ServiceReference.IKAcPaansWCF com;
        /// <summary>
        /// g_data_in holds the last login input for replay; g_data_out only receives the replayed
        /// login's output and is otherwise unused.
        /// </summary>
        private object g_data_in, g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Saved by Set_Appserver so InicializaServer can rebuild the channel without the caller
        /// supplying them again.
        /// </summary>
        private string g_servidor, g_puerto;

        /// <summary>
        /// Reconnects in two steps: a new channel to the saved server and port, then a login
        /// replaying g_data_in. Only a login result of 1 raises a COMException carrying the
        /// service's error text; ProgramLogin returns 0 on communication errors and timeouts, so a
        /// failed replay of that kind passes through silently.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_servidor, g_puerto);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
        }

        /// <summary>
        /// Only a faulted channel, not every CommunicationException, triggers the
        /// reconnect-and-retry here.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object tra = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is replaced with DBNull.Value so the COM caller receives a null
                // variant rather than an empty one.
                return (tra == null) ? DBNull.Value : tra;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationObjectFaultedException)
            {
                // The retry runs inside the catch block, so if it fails too, its exception leaves
                // the method unconverted, because the other catch clauses of the same try do not
                // handle exceptions thrown from a catch.
                InicializaServer();
                object tra = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return (tra == null) ? DBNull.Value : tra;
            }
            catch (TimeoutException ex)
            {
                // Reconnects for the caller's next attempt but does not retry; the caller still
                // gets a COMException.
                InicializaServer();
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                // The type name is concatenated directly with the message, e.g.
                // "System.InvalidCastException" followed immediately by its text.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Broader recovery than AS_ApplyUpdates: any CommunicationException or timeout triggers a
        /// reconnect and one retry.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            /*********************   Comunicación con midas */
           if (CommandText == null) CommandText = "";
            // Params is normalized to an object[] for the service: DBNull becomes "" and then
            // {""}, a scalar such as 5 becomes {5}, and an existing array passes through as is.
            if (Params is DBNull) Params = "";
            object[] tParams;
            if (Params is object[] && (!(Params is DBNull)))
            {

                tParams = (object[])Params;
            }
            else
            {
                tParams = new object[1];
                tParams[0] = Params;

            }
            try
            {
                object tra = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref tParams, ref OwnerData);
                // The caller's Params is always reset to "" after a successful call, so any values
                // the service wrote back into tParams do not reach the caller.
                Params="";
                return tra;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Same single retry as the first attempt; a second failure propagates unconverted
                // from inside this catch.
                InicializaServer();
                object tra = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref tParams, ref OwnerData);
                Params = "";
                return tra;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object tra = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref tParams, ref OwnerData);
                Params = "";
                return tra;
           }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Data must be DBNull or an object[]; the cast sits before the try, so a cast failure
        /// escapes as InvalidCastException instead of a COMException.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] tData;
            if (!(Data is DBNull))
            {
                tData = (object[])Data;
            }
            else
            {
                // DBNull is sent as a one-element array holding "", so the service never receives
                // a null array.
                tData = new object[1];

                tData[0] = "";
            }
            try
            { 
                return com.AS_DataRequest(ProviderName, tData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, tData);
            }
            catch (TimeoutException ex)
            {
                // Unlike the communication case, a timeout neither reconnects nor retries.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Follows the same pattern: one reconnect-and-retry on communication failure, COMException
        /// otherwise.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            { 
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Same error handling as AS_GetProviderNames; OwnerData is passed through by reference so
        /// the service's changes reach the caller.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            { 
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Row is forwarded unchanged, with no array normalization.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            { 
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Every failure, including communication failures, becomes a COMException; this method
        /// never reconnects.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {

                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            { 
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Expects p_data_in to be an object[]. It is saved to g_data_in before the cast, so even
        /// input that fails the cast is kept and will be replayed by InicializaServer.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                /**************   Conexión inicial, esta función es la primera en ser llamada, por ello se salv el parámetro */
                g_data_in = p_data_in;
                object[] tData_in = (object[])p_data_in;
                object[] tData_out;
                int tiProgramLogin = com.ProgramLogin(tData_in, out tData_out, out p_txtError);
                p_data_out = tData_out;
                return tiProgramLogin;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Communication failures and timeouts are reported through the outputs instead of
                // an exception: p_data_out becomes a boxed 0, the error text is the exception
                // message, and the method returns 0.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                // Here the COMException carries only the message, without the type name the other
                // methods prepend.
                throw new COMException(ex.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] tData_in;
            // DBNull becomes {""}; any other value must already be an object[], and the cast sits
            // outside the try, so a mismatch throws InvalidCastException unconverted.
            if (pDataIN is DBNull)
            {
                tData_in = new object[1];
                tData_in[0] = "";
            }
            else
            {
                tData_in = (object[])pDataIN;
            }
            
            try
            {
                object[] tData_out;
                int tiPrograma = com.Generic(tData_in, out tData_out);
                pDataOUT = tData_out;
                return tiPrograma;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // No reconnect here; a communication failure is reported with the inactivity text
                // as if the session had expired.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// The messages in this and the following methods put two spaces between the type name and
        /// the text, unlike the earlier methods.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try 
	        {	        
		        com.ActualizarSalidas(pStCodProg);
            }
	        catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// The cast is inside the try, so a non-array pArrPrograma becomes a COMException naming
        /// InvalidCastException.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams,string pStTipUsua,string pStCodUsua, out object pDataOUT)
        {
            try
            {
                /***************   Proceso que devuelve la ruta del programa */
                object[] tPrograma = (object[])pArrPrograma;
                object[] tData_out;
                com.BuscarPathProgramaArreglo(tPrograma, pStParams,pStTipUsua,pStCodUsua, out tData_out);
                pDataOUT = tData_out;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the service's integer result unchanged; a non-array input surfaces as a
        /// COMException.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] tPrograma = (object[])pDataIN;
                return com.GenerarRMT(tPrograma);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Same conversion and error mapping as GenerarRMT, with no result returned.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] tPrograma = (object[])pDataIN;
                com.AsignaEmpresa(tPrograma);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the service's status code; the service's error text arrives through pStError
        /// only when the call itself succeeds.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] aDtIn = (object[])pDataIN;
                object[] aDtOut;
                int tiPrograma = com.EjecutarSQL(aDtIn, out aDtOut, out pStError);
                pDataOUT = aDtOut;
                return tiPrograma;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }

            catch (System.ServiceModel.CommunicationObjectFaultedException)
            {
                // The input is cast again because the first attempt's locals are scoped to the try
                // block; a failure of this retry escapes unconverted.
                InicializaServer();
                object[] aDtIn = (object[])pDataIN;
                object[] aDtOut;
                int tiPrograma = com.EjecutarSQL(aDtIn, out aDtOut, out pStError);
                pDataOUT = aDtOut;
                return tiPrograma;
            }
            catch (TimeoutException ex)
            {
                // Reconnects for the next call but still reports the timeout as a COMException.
                InicializaServer();
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Every call replaces com with a new channel and overwrites the saved server and port,
        /// which InicializaServer passes back in here on each reconnect.
        /// </summary>
        public void Set_Appserver(string servidor, string puerto)
        {
            /******************   Proceso que llama al serviceWrapper para descubrir el EndPoint del servicio */
            g_servidor = servidor;
            g_puerto = puerto;
            com = new ServiceWrapper<ServiceReference.IKAcPaansWCF>(servidor, puerto).Channel;
        }

        void OnChannelFaulted(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Channel close here is required because the service contract requires a session, which
        /// stays open on the service until the channel ends.
        /// </summary>
        public void Dispose()
        {
            /*
             * Para este caso lo que se hace es cerrar la comunicacion con el EndPoint del servicio, que permaneció abierta.
             */
            if (com != null)
            {
                // A faulted channel is aborted rather than closed, since WCF's Close throws on a
                // channel in the Faulted state.
                if (((System.ServiceModel.IClientChannel)com).State == System.ServiceModel.CommunicationState.Faulted)
                {
                    ((System.ServiceModel.IClientChannel)com).Abort();
                }
                else
                {
                    ((System.ServiceModel.IClientChannel)com).Close();
                }
                       
             
            }
        }

    }
}
