// Stand-in for the Kactus application server: serves the contract IKNmDphdnWCF (src/AppServerBridge/Service/Reference.cs)
// over net.tcp on this machine, with the tables of a SQLite database as its providers.
namespace AppServer {
    using System;
    using System.Data;
    using System.IO;
    using System.Linq;
    using System.ServiceModel;
    using AppServerBridge.ServiceReference;
    using Mono.Data.Sqlite;
    
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ServidorKactus : IAppServerService {
        
        private static SqliteConnection conexion;
        private string usuario;
        private string empresa;
        
        public static void Main(string[] args)
        {
            ServiceHost host = Abrir(args.Length > 0 ? args[0] : "localhost:8808", args.Length > 1 ? args[1] : "KNmDphdnBD.KNmDphdn", args.Length > 2 ? args[2] : ":memory:");
            Console.WriteLine("Escuchando en " + host.Description.Endpoints[0].Address);
            Console.In.ReadToEnd();
            host.Close();
        }
        
        public static ServiceHost Abrir(string servidor, string servicio, string baseDatos)
        {
            if (conexion == null)
            {
                conexion = new SqliteConnection("Data Source=" + baseDatos);
                conexion.Open();
            }
            ServiceHost host = new ServiceHost(typeof(ServidorKactus));
            host.AddServiceEndpoint(typeof(IAppServerService), new NetTcpBinding(SecurityMode.Transport), "net.tcp://" + servidor + "/" + servicio);
            host.Open();
            return host;
        }
        
        private void VerificarIngreso()
        {
            if (this.usuario == null)
            {
                throw new FaultException("La sesión no ha ingresado: llame primero a ProgramLogin");
            }
        }
        
        private SqliteCommand Comando(string sql, object parametros)
        {
            this.VerificarIngreso();
            SqliteCommand comando = new SqliteCommand(sql, conexion);
            foreach (object valor in parametros as object[] ?? new object[] { parametros })
            {
                comando.Parameters.Add(new SqliteParameter { Value = valor });
            }
            return comando;
        }
        
        private static DataTable Tabla(string proveedor, SqliteCommand comando)
        {
            DataTable tabla = new DataTable(proveedor);
            using (IDataReader lector = comando.ExecuteReader())
            {
                tabla.Load(lector);
            }
            return tabla;
        }
        
        private static byte[] Paquete(DataTable tabla)
        {
            MemoryStream paquete = new MemoryStream();
            tabla.WriteXml(paquete, XmlWriteMode.WriteSchema);
            return paquete.ToArray();
        }
        
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            SqliteDataAdapter adaptador = new SqliteDataAdapter(this.Comando("SELECT * FROM " + ProviderName, null));
            new SqliteCommandBuilder(adaptador);
            adaptador.ContinueUpdateOnError = true;
            DataTable tabla = new DataTable(ProviderName);
            adaptador.FillSchema(tabla, SchemaType.Source);
            tabla.ReadXml(new MemoryStream((byte[])Delta));
            adaptador.Update(tabla);
            DataRow[] fallidas = tabla.GetErrors();
            ErrorCount = fallidas.Length;
            return ErrorCount == 0 ? null : string.Join("; ", fallidas.Select(fila => fila.RowError));
        }
        
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            // Un LIMIT negativo no pone límite: Count < 0 trae todos los registros.
            string sql = CommandText == "" ? "SELECT * FROM " + ProviderName : CommandText;
            DataTable tabla = Tabla(ProviderName, this.Comando("SELECT * FROM (" + sql + ") LIMIT " + Count, Params));
            RecsOut = tabla.Rows.Count;
            return Paquete(tabla);
        }
        
        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            this.VerificarIngreso();
            return string.Join(",", Data);
        }
        
        public object AS_GetProviderNames()
        {
            return this.Comando("SELECT group_concat(name) FROM sqlite_master WHERE type = 'table'", null).ExecuteScalar();
        }
        
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return Paquete(Tabla(ProviderName, this.Comando("SELECT * FROM " + ProviderName + " LIMIT 0", null)));
        }
        
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return Paquete(Tabla(ProviderName, this.Comando("SELECT * FROM " + ProviderName + " WHERE rowid = ?", Row)));
        }
        
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            this.Comando(CommandText, Params).ExecuteNonQuery();
        }
        
        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = null;
            pStError = "";
            if (string.IsNullOrEmpty(pDataIN[0] as string) || string.IsNullOrEmpty(pDataIN[1] as string))
            {
                pStError = "Usuario y clave son obligatorios";
                return 1;
            }
            this.usuario = (string)pDataIN[0];
            pDataOUT = new object[] { this.usuario, DateTime.Now };
            return 0;
        }
        
        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            this.VerificarIngreso();
            pDataOUT = pDataIN;
            return 0;
        }
        
        public DateTime BuscarFechaServidor()
        {
            this.VerificarIngreso();
            return DateTime.Now;
        }
        
        public void ActualizarSalidas(string pStCodProg)
        {
            this.VerificarIngreso();
            Console.WriteLine(this.usuario + " (" + this.empresa + ") salió del programa " + pStCodProg);
        }
        
        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            this.VerificarIngreso();
            pDataOUT = pArrPrograma.Select(programa => (object)(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, programa + ".exe") + " " + pStParams)).ToArray();
        }
        
        public int GenerarRMT(object[] pDataIN)
        {
            this.VerificarIngreso();
            Console.WriteLine(this.usuario + " (" + this.empresa + ") generó RMT con " + string.Join(",", pDataIN));
            return pDataIN.Length;
        }
        
        public void AsignaEmpresa(object[] pDataIN)
        {
            this.VerificarIngreso();
            this.empresa = string.Join(",", pDataIN);
            Console.WriteLine(this.usuario + " asignó la empresa " + this.empresa);
        }
        
        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            SqliteCommand comando = this.Comando((string)pDataIN[0], pDataIN.Skip(1).ToArray());
            pDataOUT = null;
            pStError = "";
            try
            {
                DataTable tabla = new DataTable("EjecutarSQL");
                int filas;
                using (IDataReader lector = comando.ExecuteReader())
                {
                    tabla.Load(lector);
                    filas = lector.RecordsAffected;
                }
                pDataOUT = new object[] { tabla.Columns.Count > 0 ? Paquete(tabla) : (object)filas };
                return 0;
            }
            catch (SqliteException ex)
            {
                pStError = ex.Message;
                return 1;
            }
        }
    }
}
