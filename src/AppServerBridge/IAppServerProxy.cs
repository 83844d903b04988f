/*
 * Declares the COM-visible interface for the proxy's session and utility operations, covering
 * everything except the AS_ data-provider calls.
 */
namespace AppServerBridge {
    
    
    /// <summary>
    /// The fixed GUID identifies this interface to COM, so changing it breaks clients bound to it.
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("9A7C6B3F-1B72-4D7A-BE37-2475DF977371")]
    [System.Runtime.InteropServices.ComVisibleAttribute(true)]
    public interface IAppServerProxy {
        
        /// <summary>
        /// Must be called before any other member, because it creates the channel that they all
        /// use.
        /// </summary>
        void Set_Appserver(string servidor, string servicio);
        
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        
        int Generic(object pDataIN, out object pDataOUT);
        
        System.DateTime BuscarFechaServidor();
        
        void ActualizarSalidas(string pStCodProg);
        
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        
        int GenerarRMT(object pDataIN);
        
        void AsignaEmpresa(object pDataIN);
        
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
