/*
 * Exposes to COM a class that forwards every IKEdMpasc and IAppServer call over a session-based
 * WCF channel to a remote service. Along the way it turns COM variants such as DBNull or untyped
 * objects into the object arrays the service contract expects. Set_Appserver must run first
 * because it creates the channel all other calls use, and ProgramLogin records the login payload.
 * When a call fails to communicate or times out, some methods rebuild the channel from those
 * stored values, log in again and repeat the call once. The other methods report a fixed message
 * instead, and most remaining failures reach the caller as COMException.
 */
using System;
using System.ServiceModel;
using Midas;
using KactusDiscovery; //agregar el proyecto KactusDiscovery a la solución

namespace KEdMpascBD
{
    [System.Runtime.InteropServices.ProgId("KEdMpascBD.KEdMpasc")]
    [System.Runtime.InteropServices.Guid("DA7DCEC1-89A2-4A44-9803-695E61F00B21")]
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    public class KEdMpasc : IKEdMpasc, IAppServer, IDisposable
    {
        /// <summary>
        /// Channel that every forwarded call goes through. It stays null until Set_Appserver runs,
        /// and Dispose skips closing it while it is null.
        /// </summary>
        ServiceReference.IKEdMpascWCF com;
        /// <summary>
        /// Last login payload given to ProgramLogin, kept so InicializaServer can log in again with
        /// the same data after the channel is rebuilt.
        /// </summary>
        object g_data_in;  //guarda los datos de login
        /// <summary>
        /// Receives the output of a replayed login. InicializaServer checks whether it is an int to
        /// detect a login that never reached the service.
        /// </summary>
        object g_data_out;  //guarda los datos de login
        /// <summary>
        /// Error text from a replayed login, used as the COMException message when reconnecting
        /// fails.
        /// </summary>
        string g_Txterror;  //guarda los datos de login
        /// <summary>
        /// Connection values last given to Set_Appserver, reused by InicializaServer to build a
        /// fresh channel.
        /// </summary>
        string g_valueA;   //guarda los datos de login
        string g_valueB;    //guarda los datos de login
        /// <summary>
        /// Fixed user-facing text appended to the exception type name when a communication or
        /// timeout failure is reported instead of retried.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Creates no channel, so Set_Appserver must be called before any forwarded method.
        /// </summary>
        public KEdMpasc()
        {
        }

        #region Método que inicializar el appserver cuando se rompe la conexion
        /// <summary>
        /// Recovers a broken session: it builds a fresh channel from the stored connection values,
        /// then replays the stored login on it. The caller's single retry only runs if this returns
        /// normally.
        /// </summary>
        void InicializaServer()
        {
            Set_Appserver(g_valueA, g_valueB);

            //ProgramLogin deja p_data_out = 0 cuando el ingreso no llegó al back end
            if (this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1 || g_data_out is int)
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }
        #endregion

        #region Métodos
        /// <summary>
        /// Stores both values for InicializaServer, then replaces the channel with a new one built
        /// by ServiceWrapper from the same two values.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_valueA = valueA; //guarda los datos de login
            g_valueB = valueB; //guarda los datos de login
            com = new ServiceWrapper<ServiceReference.IKEdMpascWCF>(valueA, valueB).Channel;
        }
        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }
        #endregion
        #region Interface AppServer
        /// <summary>
        /// Sends a delta to the service. A null result is returned as DBNull.Value, so the COM
        /// caller receives a null variant rather than a null reference.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors,out int ErrorCount, ref object OwnerData)
        {
            object _value;
            // FaultException derives from CommunicationException, so its handler must stay ahead
            // of the communication handler. Otherwise server-side logic errors would trigger a
            // reconnect and retry.
            try
            {
             _value = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors,out ErrorCount, ref OwnerData);
                return ((_value == null) ? DBNull.Value : _value);
            }
            catch (FaultException e) //cuando hay un error de lógica
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // After a broken connection, rebuild the channel, log in again and repeat the call
                // once. The retry sits outside any try, so a second failure reaches the caller as
                // the raw WCF exception, not a COMException.
                InicializaServer();
                _value = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return ((_value == null) ? DBNull.Value : _value);
            }
            catch (TimeoutException)
            {
                // A timeout is treated like a broken connection here: reconnect and retry once.
                InicializaServer();
                _value = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return ((_value == null) ? DBNull.Value : _value);
            }
            catch (Exception e)
            {
                // Any other error is reported with the exception's full type name placed directly
                // before its message, with no separator.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Normalises the COM inputs before calling the service: a null CommandText becomes an
        /// empty string, and Params always becomes an object array because the contract takes ref
        /// object[].
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            //controla un parámetro con valor nulo en un databse seven
            if (CommandText == null)
            {
                CommandText = "";
            }
            // Example: a DBNull Params becomes "" here and then the one-element array {""} below.
            // An object[] passes through unchanged, and any other single value is wrapped as
            // {value}.
            if (Params is DBNull)
            {
                Params = "";
            }
            object[] _params;
            if (Params is object[] && !(Params is DBNull))
            {
                _params = (object[])Params;
            }
            else
            {
                _params = new object[] { Params };
            }
            object _value;
            try
            {
                _value = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref _params, ref OwnerData);
                // The caller's Params is reset to an empty string after the call, so anything the
                // service writes back into _params is not returned through Params. OwnerData, by
                // contrast, does flow back.
                Params = "";
                return _value;
            }
            catch (FaultException e) //cuando hay un error de lógica
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Retries once with the same normalised arguments after rebuilding the session,
                // resetting Params the same way.
                InicializaServer();
                _value = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref _params, ref OwnerData);
                Params = "";
                return _value;
            }
            catch (TimeoutException)
            {
                // Timeouts get the same single reconnect and retry as a broken connection.
                InicializaServer();
                _value = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref _params, ref OwnerData);
                Params = "";
                return _value;
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// A DBNull Data is sent as {""}, and anything else must already be an object[]. The cast
        /// runs before the try, so a different type raises InvalidCastException that is not
        /// converted to COMException.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] _data;
            if (!(Data is DBNull))
            {
                _data = (object[])Data;
            }
            else
            {
                _data = new object[] { "" };
            }
            try
            {
                return this.com.AS_DataRequest(ProviderName, _data);
            }
            catch (FaultException e) //cuando hay un error de lógica
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Only a broken connection is retried here. A timeout is reported with the fixed
                // message instead.
                InicializaServer();
                return this.com.AS_DataRequest(ProviderName, _data);
            }
             catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Returns the provider names from the service. A broken connection is retried once after
        /// reconnecting, while timeouts are reported with the fixed message.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return this.com.AS_GetProviderNames();
            }
            catch (FaultException e) //cuando hay un error de lógica
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return this.com.AS_GetProviderNames();
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }
        /// <summary>
        /// OwnerData is passed by ref, so changes made by the service reach the COM caller. Retry
        /// and timeout handling match AS_GetProviderNames.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return this.com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException e) //cuando hay un error de lógica
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return this.com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }
        /// <summary>
        /// Row is passed on as a plain object without array conversion, because the contract takes
        /// object here. A broken connection is retried once; timeouts are not.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException e) //cuando hay un error de lógica
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }
        //método que ejecuta una sentencia sql, no se disaparan eventos pero si se pueden pasar parámetros
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            // This method never reconnects. A broken connection is reported as a COMException
            // carrying the WCF message, and the COM caller has to recover.
            try
            {
                this.com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException e) //cuando hay un error de lógica
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }
        #endregion
        #region Metodos del IAppServer
        /// <summary>
        /// Stores p_data_in before the cast so InicializaServer can replay it later. A non-array
        /// input then fails inside the try and surfaces as COMException.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                object[] _pDataIn = (object[])p_data_in;
                object[] _pDataOut;
                // The service's result code is returned unchanged, and the output array is handed
                // back as object for COM.
                int _return = this.com.ProgramLogin(_pDataIn, out _pDataOut, out p_txtError);
                p_data_out = _pDataOut;
                return _return;
            }
            catch (FaultException e) //cuando hay un error de lógica
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e) //Error de comunicación
            {
                // Communication failures do not throw here: the method returns 0, sets p_data_out
                // to the boxed int 0 and passes the error text out. InicializaServer relies on
                // this int to spot a login that never arrived.
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (TimeoutException e) //Timeout error.
            {
                // Timeouts are reported the same way as communication failures: return 0, int
                // output, error text.
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
        }
        /// <summary>
        /// A DBNull input is sent as {""}. Any other value is cast before the try, so a non-array
        /// raises InvalidCastException unconverted. Communication and timeout failures are reported
        /// with the fixed message and not retried.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] _pDataIn;
            if (pDataIN is DBNull)
            {
                _pDataIn = new object[] { "" };
            }
            else
            {
                _pDataIn = (object[])pDataIN;
            }
            try
            {
                object[] _pDataOut;
                int _return = this.com.Generic(_pDataIn, out _pDataOut);
                pDataOUT = _pDataOut;
                return _return;
            }
            catch (FaultException e) //cuando hay un error de lógica
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        #endregion
        /// <summary>
        /// Returns the server's date and time. No failure is retried, and messages put two spaces
        /// between the type name and the text.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return this.com.BuscarFechaServidor();
            }
            catch (FaultException e) //cuando hay un error de lógica
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Forwards the program code and returns nothing. Failure handling matches
        /// BuscarFechaServidor.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                this.com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException e) //cuando hay un error de lógica
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// The cast sits inside the try, so a non-array program argument surfaces as COMException.
        /// The service's out array is returned as object.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] _pArrPrograma = (object[])pArrPrograma;
                object[] _pData;
                this.com.BuscarPathProgramaArreglo(_pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out _pData);
                pDataOUT = _pData;
            }
            catch (FaultException e) //cuando hay un error de lógica
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Returns the service's int result for the given array, with no reconnect on any failure.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] _pDataIN = (object[])pDataIN;
                return this.com.GenerarRMT(_pDataIN);
            }
            catch (FaultException e) //cuando hay un error de lógica
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Forwards the array and returns nothing. Every failure inside the try surfaces as
        /// COMException without reconnecting.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] _pDataIN = (object[])pDataIN;
                this.com.AsignaEmpresa(_pDataIN);
            }
            catch (FaultException e) //cuando hay un error de lógica
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Together with AS_ApplyUpdates and AS_GetRecords, this is one of the methods that retries
        /// a timed-out call as well as a broken connection.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            //metodo que ejecuta una sentencia sql
            try
            {
                object[] _pDataIN = (object[])pDataIN;
                object[] _pDataOUT;
                int _return = this.com.EjecutarSQL(_pDataIN, out _pDataOUT, out pStError);
                pDataOUT = _pDataOUT; // saca la info que retorna el metodo
                return _return;
            }
            catch (FaultException e) //cuando hay un error de lógica
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException) //cuando se rompe la conexion
            {
                // Reconnects, then repeats the whole call once, including the cast. The out values
                // come only from this retry.
                InicializaServer();
                object[] _pDataIN = (object[])pDataIN;
                object[] _pDataOUT;//guarda el valor del metodo
                int _return = this.com.EjecutarSQL(_pDataIN, out _pDataOUT, out pStError);
                pDataOUT = _pDataOUT; // saca la info que retorna el metodo
                return _return;
            }
            catch (TimeoutException) //cuando se rompe la conexion
            {
                // Same single reconnect and retry for a timeout.
                InicializaServer();
                object[] _pDataIN = (object[])pDataIN;
                object[] _pDataOUT;//guarda el valor del metodo
                int _return = this.com.EjecutarSQL(_pDataIN, out _pDataOUT, out pStError);
                pDataOUT = _pDataOUT; // saca la info que retorna el metodo
                return _return;
            }
            catch (Exception ex)
            {
                // Any other failure is reported with the type name and message separated by two
                // spaces.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Closes the channel normally, but aborts it when it is faulted, since calling Close on a
        /// faulted WCF channel throws. The cast relies on WCF channel proxies also implementing
        /// IClientChannel.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                IClientChannel channel = (IClientChannel)com;
                // Any other state, including one already closed, goes to Close.
                if (channel.State == CommunicationState.Faulted)
                {
                    channel.Abort();
                }
                else
                {
                    channel.Close();
                }
            }
        }
    }
}
