/*
 * Declares the service contract the proxy's channel is built from. Each operation is bound to a
 * fixed action and reply action, and the contract requires a session. Most operations declare
 * object[] as a known type, so values typed object can carry arrays. Several parameters are typed
 * object[] here while the COM-facing proxy accepts object, which is why the proxy casts or wraps
 * them before calling.
 */
#pragma warning disable 1591

namespace AppServerBridge.ServiceReference {
    
    /// <summary>
    /// SessionMode.Required means the binding must support sessions and each channel is one
    /// session, so a reconnect in the proxy starts a new session and needs ProgramLogin again.
    /// ConfigurationName is the name endpoint configuration uses to refer to this contract.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.ServiceModel.ServiceContractAttribute(Namespace="http://kactus", ConfigurationName="ServiceReference.IKNmDphdnWCF", SessionMode=System.ServiceModel.SessionMode.Required)]
    public interface IAppServerService {

        /// <summary>
        /// Action and ReplyAction must match the service's operation exactly; on a mismatch the
        /// message is not dispatched to this operation.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmDphdnWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKNmDphdnWCF/AS_ApplyUpdatesResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]        
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
        
        /// <summary>
        /// Params is an object[] passed by reference here, while the proxy's COM method takes
        /// object, so the proxy wraps single values in an array first.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmDphdnWCF/AS_GetRecords", ReplyAction="http://kactus/IKNmDphdnWCF/AS_GetRecordsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]        
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);
        
        /// <summary>
        /// Data is an object[] here; the proxy substitutes a one-element array for DBNull.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmDphdnWCF/AS_DataRequest", ReplyAction="http://kactus/IKNmDphdnWCF/AS_DataRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_DataRequest(string ProviderName, object[] Data);
        
        /// <summary>
        /// Unlike most operations, this one declares no known type for its object result.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmDphdnWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKNmDphdnWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmDphdnWCF/AS_GetParams", ReplyAction="http://kactus/IKNmDphdnWCF/AS_GetParamsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmDphdnWCF/AS_RowRequest", ReplyAction="http://kactus/IKNmDphdnWCF/AS_RowRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmDphdnWCF/AS_Execute", ReplyAction="http://kactus/IKNmDphdnWCF/AS_ExecuteResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
        
        /// <summary>
        /// Returns the status the proxy relays. The proxy itself uses 1 for the communication and
        /// timeout failures it catches, and treats 1 as a failed login when reconnecting.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmDphdnWCF/ProgramLogin", ReplyAction="http://kactus/IKNmDphdnWCF/ProgramLoginResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmDphdnWCF/Generic", ReplyAction="http://kactus/IKNmDphdnWCF/GenericResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);
        
        /// <summary>
        /// Returns a DateTime directly, so no known type is declared.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmDphdnWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKNmDphdnWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmDphdnWCF/ActualizarSalidas", ReplyAction="http://kactus/IKNmDphdnWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmDphdnWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKNmDphdnWCF/BuscarPathProgramaArregloResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmDphdnWCF/GenerarRMT", ReplyAction="http://kactus/IKNmDphdnWCF/GenerarRMTResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int GenerarRMT(object[] pDataIN);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmDphdnWCF/AsignaEmpresa", ReplyAction="http://kactus/IKNmDphdnWCF/AsignaEmpresaResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);
        
        /// <summary>
        /// Like ProgramLogin, returns an int and passes an output array and error text through out
        /// parameters.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmDphdnWCF/EjecutarSQL", ReplyAction="http://kactus/IKNmDphdnWCF/EjecutarSQLResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
    }
}

#pragma warning restore 1591
