/*
 * Exposes a remote service to COM clients: each public method forwards its arguments to the
 * channel in com and turns every failure into a COMException. Set_Appserver must run first to
 * build the channel and record the server and service. ProgramLogin then records the login input,
 * which lets InicializaServer rebuild the channel and log in again when a call fails with a
 * communication or timeout error. Several methods repeat their call once after that reconnect.
 * COM-side object and DBNull arguments are reshaped into the object[] values the service contract
 * expects, and Dispose closes or aborts the channel.
 */
#pragma warning disable 1591
namespace AppServerBridge {
    using System.Runtime.InteropServices;
    using System;
    
    /// <summary>
    /// AutoDual exposes the public members to COM through a class interface usable both early- and
    /// late-bound. The fixed Guid and ProgId are how COM clients find and create the class, so
    /// changing them breaks registered clients.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    [Guid("1E2D49C8-3AB6-46A8-A5FF-32140787BA01"), ProgId("KNmDphdnBD.KNmDphdn")]
    public class AppServerProxy : IAppServerProxy, Midas.IAppServer, System.IDisposable {
        
        /// <summary>
        /// Service channel built by Set_Appserver and replaced on every reconnect. It is null until
        /// Set_Appserver runs, so a forwarded call made earlier fails with a
        /// NullReferenceException, which the general catch reports as a COMException naming that
        /// type.
        /// </summary>
        private AppServerBridge.ServiceReference.IAppServerService com;
        /// <summary>
        /// Login input saved by ProgramLogin, plus the server and service saved by Set_Appserver.
        /// InicializaServer replays these to open a fresh session; g_data_out and g_Txterror only
        /// receive the replayed login's results.
        /// </summary>
        private object g_data_in;
        private object g_data_out;
        private string g_Txterror;
        private string g_servidor;
        private string g_servicio;
        
        /// <summary>
        /// Appended to the exception type name in several communication and timeout handlers,
        /// giving for example System.TimeoutException followed directly by this text, or with two
        /// spaces between them in the methods from BuscarFechaServidor on.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Leaves the channel unset; callers must call Set_Appserver, and normally ProgramLogin,
        /// before any other method.
        /// </summary>
        public AppServerProxy()
        {
            
        }
        
        /// <summary>
        /// Reopens the channel to the stored server and service and repeats the last login with the
        /// stored input. ProgramLogin reports communication and timeout failures as return value 1
        /// with the error text, so a server that is still unreachable surfaces here as a
        /// COMException carrying that text. Any other return value is accepted as a successful
        /// login.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_servidor, g_servicio);
            if (this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }

        }
        
        /// <summary>
        /// Forwards a delta and retries once after reconnecting on communication or timeout errors.
        /// A null result is returned as DBNull.Value, so COM callers receive a database null rather
        /// than an empty reference.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            // Service faults are caught before CommunicationException because FaultException
            // derives from it; in the other order a fault would trigger a reconnect instead of
            // being reported with its own message.
            try
            {
                object returnValue = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (returnValue == null)
                {
                    return DBNull.Value;
                }

                return returnValue;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Reconnect and log in again, then repeat the same call once with the original
                // arguments.
                this.InicializaServer();
                object returnValue = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (returnValue == null)
                {
                    return DBNull.Value;
                }

                return returnValue;
            }
            catch (System.TimeoutException)
            {
                // Timeouts get the same reconnect-and-retry treatment as communication errors in
                // this method.
                this.InicializaServer();
                object returnValue = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (returnValue == null)
                {
                    return DBNull.Value;
                }

                return returnValue;
            }
            catch (Exception ex)
            {
                // Any other error becomes a COMException whose text is the exception type name
                // joined directly to its message.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        
        /// <summary>
        /// Normalises COM arguments before the call: a null CommandText becomes an empty string,
        /// and Params always reaches the service as an object[]. For example, DBNull becomes "" and
        /// is then wrapped as a one-element array holding "", a single value 5 becomes { 5 }, and
        /// an existing object[] passes through unchanged.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null) { CommandText = ""; }
            if (Params is DBNull) { Params = ""; }

            object[] _Params;
            if (Params is object[] && !(Params is DBNull)) { _Params = (Object[])Params; }
            else
            {
                _Params = new object[1];
                _Params[0] = Params;
            }
            try
            {
                object returnValue = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref _Params, ref OwnerData);
                // After a successful call the caller's Params is reset to an empty string, so
                // values the service returns in _Params are not passed back to COM.
                Params = "";
                return returnValue;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Communication errors and timeouts both reconnect and repeat the call with the
                // already-normalised _Params.
                this.InicializaServer();
                object returnValue = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref _Params, ref OwnerData);
                Params = "";
                return returnValue;
            }
            catch (System.TimeoutException)
            {
                this.InicializaServer();
                object returnValue = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref _Params, ref OwnerData);
                Params = "";
                return returnValue;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        
        /// <summary>
        /// A DBNull Data becomes a one-element array holding an empty string. Any other value must
        /// already be an object[], since the cast throws for anything else.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] OData;
            if (!(Data is DBNull)) { OData = (object[])Data; }
            else
            {
                OData = new object[1];
                OData[0] = "";
            }
            try
            {
                return this.com.AS_DataRequest(ProviderName, OData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Communication errors reconnect and retry once. A timeout is reported with
                // Message and is not retried, unlike in AS_ApplyUpdates and AS_GetRecords.
                this.InicializaServer();
                return this.com.AS_DataRequest(ProviderName, OData);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        
        /// <summary>
        /// Follows the same pattern as AS_DataRequest: one retry after reconnecting on
        /// communication errors, and none on timeouts.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return this.com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                this.InicializaServer();
                return this.com.AS_GetProviderNames();
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            // OwnerData travels by reference, so whatever the service returns replaces the
            // caller's value.
            try { return this.com.AS_GetParams(ProviderName, ref OwnerData); }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                this.InicializaServer();
                return this.com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            // Row is passed through as received, with no DBNull or array conversion; retries
            // follow the AS_DataRequest pattern.
            try { return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData); }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                this.InicializaServer();
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        
        /// <summary>
        /// Never reconnects: communication errors and timeouts both end in a COMException, so a
        /// dropped session is not recovered by this call. Params is passed without the
        /// normalisation AS_GetRecords applies.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                this.com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        
        /// <summary>
        /// Records the server and service for later reconnects, then builds a new channel from
        /// them.
        /// </summary>
        public void Set_Appserver(string servidor, string servicio)
        {
            this.g_servidor = servidor;
            this.g_servicio = servicio;
            // The wrapper's Channel becomes the target of every forwarded call until the next
            // Set_Appserver or reconnect.
            this.com = new KactusDiscovery.ServiceWrapper<AppServerBridge.ServiceReference.IAppServerService>(servidor, servicio).Channel;
        }
        
        /// <summary>
        /// Stores the input before calling, so InicializaServer can replay it even if this login
        /// fails. Communication and timeout failures do not throw; they return 1 with p_data_out
        /// set to 0 and the exception message in p_txtError, which is what InicializaServer checks.
        /// Faults and other errors, including a p_data_in that is not an object[], throw a
        /// COMException.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                this.g_data_in = p_data_in;
                object[] p_data_out_param;

                int returnValue = this.com.ProgramLogin((object[])p_data_in, out p_data_out_param, out p_txtError);
                p_data_out = p_data_out_param;

                return returnValue;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);

            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (System.TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
        }
        
        /// <summary>
        /// DBNull input is replaced by a one-element array holding an empty string; other input
        /// must be an object[]. Generic never reconnects, and communication and timeout errors both
        /// report Message.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] _pDataIN;
            if (pDataIN is DBNull)
            {
                _pDataIN = new object[1];
                _pDataIN[0] = "";
            }
            else
            {
                _pDataIN = (object[])pDataIN;
            }

            try
            {
                object[] pDataOut;
                int returnValue = com.Generic(_pDataIN, out pDataOut);
                pDataOUT = pDataOut;
                return returnValue;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        
        /// <summary>
        /// Returns the service's date and time. Like every method after it except EjecutarSQL, it
        /// never reconnects.
        /// </summary>
        public System.DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        
        /// <summary>
        /// Forwards the program code only; all errors, including communication failures, end in a
        /// COMException.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        
        /// <summary>
        /// pArrPrograma must be an object[]. The cast sits inside the try, so a wrong type becomes
        /// a COMException whose text begins with System.InvalidCastException.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] _pDataOUT;
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out _pDataOUT);
                pDataOUT = _pDataOUT;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the service's integer unchanged; the input must be an object[].
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        
        /// <summary>
        /// The input must be an object[]; there is no retry on a lost connection.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        
        /// <summary>
        /// Unlike the other methods after ProgramLogin, this one retries once after reconnecting on
        /// both communication and timeout errors. pDataOUT and pStError come from whichever attempt
        /// completed.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] _pDataOUT;
                int returnValue = com.EjecutarSQL((object[])pDataIN, out _pDataOUT, out pStError);
                pDataOUT = _pDataOUT;
                return returnValue;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                this.InicializaServer();
                object[] _pDataOUT;
                int returnValue = com.EjecutarSQL((object[])pDataIN, out _pDataOUT, out pStError);
                pDataOUT = _pDataOUT;
                return returnValue;
            }
            catch (System.TimeoutException)
            {
                this.InicializaServer();
                object[] _pDataOUT;
                int returnValue = com.EjecutarSQL((object[])pDataIN, out _pDataOUT, out pStError);
                pDataOUT = _pDataOUT;
                return returnValue;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Close on a faulted channel throws, so a faulted channel is aborted instead. The casts
        /// rely on the channel object also implementing IClientChannel, and a null com, as before
        /// Set_Appserver, is skipped.
        /// </summary>
        public void Dispose()
        {
            if (this.com != null)
            {
                if (((System.ServiceModel.IClientChannel)this.com).State == System.ServiceModel.CommunicationState.Faulted)
                {
                    ((System.ServiceModel.IClientChannel)this.com).Abort();
                }
                else
                {
                    ((System.ServiceModel.IClientChannel)this.com).Close();
                }
            }
        }
    }
}
#pragma warning restore 1591
