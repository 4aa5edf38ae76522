/*
 * Exposes a WCF client to COM callers. Each method converts COM variants such as DBNull or object
 * arrays into the shapes the service contract needs, forwards the call over the channel held in
 * com, and reports failures as COMExceptions or as error codes. Set_Appserver must run first,
 * since it builds the channel and keeps the two connection values. ProgramLogin stores its input
 * so that InicializaServer can rebuild the channel and log in again. Some methods answer a lost
 * connection or timeout by reconnecting and retrying once, others raise an inactivity message or
 * return zero with error text, and Dispose closes or aborts the channel.
 */
using System;
using System.Runtime.InteropServices;
using Midas;
using System.ServiceModel;

using KNmLiapsBD.ServiceReference;

using KactusDiscovery;


namespace KNmLiapsBD
{
    [ComVisible(true), ClassInterface(ClassInterfaceType.AutoDual), Guid("9F20F9FC-3724-457D-9696-C92C57C5E383"), ProgId("KNmLiapsBD.KNmLiaps")]
    public class KNmLiaps : IKNmLiaps, IAppServer, IDisposable
    {
        /// <summary>
        /// Replaced on every Set_Appserver, which aborts the previous channel; the current one is
        /// closed or aborted in Dispose.
        /// </summary>
        private IKNmLiapsWCF com;

        /// <summary>
        /// Input of the last ProgramLogin call, replayed by InicializaServer whenever the channel
        /// is rebuilt.
        /// </summary>
        private Object g_data_in;
        /// <summary>
        /// Receive the output and error text of the replayed login in InicializaServer; no other
        /// method reads them.
        /// </summary>
        private Object g_data_out;
        private String g_Txterror;
        /// <summary>
        /// Connection values from the last Set_Appserver call, passed to it again by
        /// InicializaServer on reconnect.
        /// </summary>
        private String g_valueA;
        private String g_valueB;

        /// <summary>
        /// Text raised for communication and timeout failures by the methods that do not retry,
        /// prefixed with the full type name of the exception.
        /// </summary>
        private string MensajeInactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Rebuilds the session: it recreates the channel from the stored connection values and
        /// then repeats the last login with g_data_in. A result of 1 from ProgramLogin is raised as
        /// a COMException carrying the server's error text. A communication or timeout failure
        /// inside ProgramLogin returns 0 instead, so nothing is raised here and the caller goes on
        /// to its retry on the new channel.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_valueA, g_valueB);

            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }

        public KNmLiaps() { }

        /// <summary>
        /// Stores the two values before building the channel from them, so a later InicializaServer
        /// can reconnect to the same endpoint.
        /// </summary>
        public void Set_Appserver(String valueA, String valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;

            // Abort ends the previous channel at once without the close handshake, and unlike
            // Close it does not throw when that channel is in the Faulted state.
            if (com != null)
                ((IClientChannel)com).Abort();
            com = new ServiceWrapper<IKNmLiapsWCF>(valueA, valueB).Channel;
        }

        #region IAppServer Members

        /// <summary>
        /// Sends a delta to the named provider. A server fault is passed on as a COMException with
        /// its message, while a communication failure or timeout triggers one reconnect through
        /// InicializaServer and one retry with the same arguments.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Object pDataOUT;

            try
            {
                pDataOUT = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, so the COM caller gets a database
                // null instead of a null reference.
                return pDataOUT == null ? System.DBNull.Value : pDataOUT;
            }
            catch (FaultException e)
            {
                // FaultException derives from CommunicationException, so this clause has to stay
                // above the next one; otherwise errors reported by the server would be treated as
                // lost connections and retried.
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer(); /* Rehacer Conexion */
                // An exception from this retry is thrown from inside a catch clause, so the later
                // clauses do not see it and it reaches the caller unwrapped.
                object answerReboot = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return answerReboot == null ? System.DBNull.Value : answerReboot;
            }
            catch (TimeoutException)
            {
                InicializaServer(); /* Rehacer Conexion */
                object answerReboot = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return answerReboot == null ? System.DBNull.Value : answerReboot;
            }
            catch (Exception e)
            {
                // Prefixing the full type name lets the caller tell, for example, an
                // InvalidCastException apart from a message sent by the server.
                throw new COMException(e.GetType().FullName + e.Message);
            }            
        }

        /// <summary>
        /// Reads records from the named provider after normalising the COM inputs: a null
        /// CommandText becomes an empty string, and Params is sent as an object array in every
        /// case. Lost connections and timeouts each get one reconnect and retry.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            Object pDataOUT;
            object[] _Params;

            if (CommandText == null)
                CommandText = "";

            // A DBNull Params becomes an empty string, which the next branch wraps, so the service
            // receives the one-element array {""}.
            if (Params is System.DBNull)
                Params = "";

            // An array is passed through as is, and any other value, such as 5, is wrapped as the
            // one-element array {5}.
            if (Params is object[] && !(Params is System.DBNull))
                _Params = (object[])Params;
            else
            {
                _Params = new object[1];
                _Params[0] = Params;
            }
            try
            {
                pDataOUT = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref _Params, ref OwnerData);
                // The COM caller gets an empty string back in Params rather than the array the
                // service returned by reference into _Params.
                Params = "";
                return pDataOUT;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Reconnects and replays the login, then runs the same request once more with the
                // already normalised arguments.
                InicializaServer(); /* Rehacer Conexion */
                object answerReboot = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref _Params, ref OwnerData);
                Params = "";
                return answerReboot;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object answerReboot = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref _Params, ref OwnerData);
                Params = "";
                return answerReboot;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
     
        /// <summary>
        /// Sends a data request to the named provider. A DBNull Data becomes the one-element array
        /// {""}, and any other value is cast to an object array outside the try block, so a
        /// non-array raises InvalidCastException to the caller without being wrapped in a
        /// COMException.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] _Data;
            if (!(Data is DBNull))
                _Data = (object[])Data;
            else
            {
                _Data = new object[1];
                _Data[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, _Data);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // A lost connection is retried once after reconnecting, but a timeout in the next
                // clause is not retried and is reported with the inactivity message.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, _Data);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Returns the provider names from the service with the same policy as AS_DataRequest:
        /// reconnect and retry once on a lost connection, and the inactivity message on timeout.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Fetches the named provider's parameters, with OwnerData sent to the service and returned
        /// by reference; the error policy matches AS_GetProviderNames.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Forwards a row request without normalising Row, so DBNull or non-array values reach the
        /// service as they are; the error policy matches AS_GetProviderNames.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer(); /* Rehacer Conexion */
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Runs a command on the named provider with no reconnect. A lost connection is raised with
        /// the exception's own message and a timeout with the inactivity message, both as
        /// COMException.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        #endregion

        #region IKNmLiaps Members

        /// <summary>
        /// Logs in and records the input in g_data_in before the cast, so a later InicializaServer
        /// replays exactly this input. The service's return code is passed on unchanged, and
        /// InicializaServer treats 1 as a failed login.
        /// </summary>
        public int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError)
        {            
            try
            {                
                g_data_in = p_data_in;
                // A non-array input throws InvalidCastException, which the general clause below
                // wraps in a COMException with the message only.
                Object[] _Parametros = (Object[])p_data_in;
                Object[] _p_data_out;                
                Int32 ret = com.ProgramLogin(_Parametros, out _p_data_out, out p_txtError);
                p_data_out = _p_data_out;                
                return ret;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // A lost connection or timeout is not raised: the method returns 0, sets
                // p_data_out to the boxed integer 0 and puts the exception message in p_txtError,
                // so the failure shows only in the error text.
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (Exception e)
            {
                throw new COMException(e.Message);
            }
        }

        /// <summary>
        /// Passes a generic request to the service. DBNull input becomes {""}, and other input is
        /// cast to an object array before the try block. Lost connections and timeouts are not
        /// retried and are raised with the inactivity message.
        /// </summary>
        public int Generic(Object pDataIN, out Object pDataOUT)
        {
            Object[] _pDataIN;

            if (pDataIN is DBNull)
            {
                _pDataIN = new Object[1];
                _pDataIN[0] = "";
            }
            else
                _pDataIN = (Object[])pDataIN;

            try
            {
                Object[] _pDataOUT;
                Int32 ret = com.Generic(_pDataIN, out _pDataOUT);
                pDataOUT = _pDataOUT;                
                return ret;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + MensajeInactividad);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Returns the server's date and time with no reconnect. Failures other than server faults
        /// are raised as COMException with two spaces between the type name and the message.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Sends a program code to the service and expects no result; its error handling matches
        /// BuscarFechaServidor.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Casts the program array inside the try block, so a non-array input is reported as a
        /// COMException naming InvalidCastException. pDataOUT is set only on success, because every
        /// failure path throws.
        /// </summary>
        public void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT)
        {
            try
            {
                Object[] _pArrPrograma = (Object[])pArrPrograma;
                Object[] _pDataOUT;
                com.BuscarPathProgramaArreglo(_pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out _pDataOUT);
                pDataOUT = _pDataOUT;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Returns the service's integer result for the input array, with no reconnect on
        /// communication failures or timeouts.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                Object[] _pDataIN = (Object[])pDataIN;                
                return com.GenerarRMT(_pDataIN);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception e)
            {

                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Sends the input array to the service without a result or a reconnect; each failure,
        /// including a bad cast, leaves as a COMException.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {

                Object[] _pDataIN = (Object[])pDataIN;
                com.AsignaEmpresa(_pDataIN);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        #endregion


        #region IKNmLiaps Members


        /// <summary>
        /// The retry branches cast the input again, as the compiler does not count the cast in the
        /// try block as done.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {            
            Object[] _pDataIN;

            try
            {
                _pDataIN = (Object[])pDataIN;
                Object[] _pDataOUT ;
                Int32 ret = com.EjecutarSQL(_pDataIN, out _pDataOUT, out pStError);
                pDataOUT = _pDataOUT;
                return ret;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Reconnects, replays the login and runs the statement once more with the same
                // input; the return code and error text come from this second call only.
                InicializaServer();
                _pDataIN = (Object[])pDataIN;
                Object[] _pDataOUT;
                Int32 ret = com.EjecutarSQL(_pDataIN, out _pDataOUT, out pStError);
                pDataOUT = _pDataOUT;
                return ret;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                _pDataIN = (Object[])pDataIN;
                Object[] _pDataOUT;
                Int32 ret = com.EjecutarSQL(_pDataIN, out _pDataOUT, out pStError);
                pDataOUT = _pDataOUT;
                return ret;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }   
        }

        /// <summary>
        /// Sends the input for processing and handles failures the way ProgramLogin does. A lost
        /// connection or timeout returns 0 with the exception message in pStError and the boxed
        /// integer 0 in pDataOut, and no reconnect is made.
        /// </summary>
        public int Procesar(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                Object[] _pDataIN = (Object[])pDataIn;
                Object[] _pDataOUT;

                Int32 _ret = com.Procesar(_pDataIN, out _pDataOUT, out pStError);
                pDataOut = _pDataOUT;
                return _ret;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                pDataOut = 0;
                pStError = e.Message;
                return 0;
            }
            catch (TimeoutException e)
            {
                pDataOut = 0;
                pStError = e.Message;
                return 0;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Queries progress for the input array, reconnecting and retrying once on a lost
        /// connection or timeout, as EjecutarSQL does.
        /// </summary>
        public int Progreso(object pDataIn, out object pDataOut, out string pStrError)
        {
            // Both arrays are declared before the try block, so the retry clauses can reuse them
            // for the second call.
            Object[] _pDataIn;
            Object[] _pDataOut;

            try
            {
                _pDataIn = (Object[])pDataIn;

                Int32 _ret = com.Progreso(_pDataIn, out _pDataOut, out pStrError);
                pDataOut = _pDataOut;
                return _ret;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                _pDataIn = (Object[])pDataIn;                

                Int32 _ret = com.Progreso(_pDataIn, out _pDataOut, out pStrError);
                pDataOut = _pDataOut;
                return _ret;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                _pDataIn = (Object[])pDataIn;                
                
                Int32 _ret = com.Progreso(_pDataIn, out _pDataOut, out pStrError);
                pDataOut = _pDataOut;
                return _ret;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        #endregion

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        #region IDisposable Members

        /// <summary>
        /// Closes the channel gracefully when it is usable and aborts it when it is Faulted,
        /// because Close on a faulted WCF channel throws CommunicationObjectFaultedException.
        /// Nothing happens if Set_Appserver was never called.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted) // Canal Malogrado
                    ((IClientChannel)com).Abort();
                else
                    ((IClientChannel)com).Close();
            }
        }

        #endregion
    }
}
