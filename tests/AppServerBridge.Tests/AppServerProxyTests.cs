/*
 * Runs AppServerProxy against ServidorKactus, which is hosted in this same process on
 * localhost:8818 and shared by every test through the static host field. Static initialization
 * opens the host first. The static constructor then logs in once to create and fill the clientes
 * table. Each test instance logs in its own proxy, and Dispose closes it. Helpers decode the
 * server's XML packets into DataTables, and two tests abort and reopen the host to check how the
 * proxy handles a lost session.
 */
namespace AppServerBridge.Tests {
    using System;
    using System.Data;
    using System.IO;
    using System.Linq;
    using System.Net.Sockets;
    using System.Runtime.InteropServices;
    using System.ServiceModel;
    using AppServer;
    using Xunit;
    
    // Cada prueba llama a AppServerProxy como el cliente COM, contra el servidor sustituto en loopback.
    public class AppServerProxyTests : IDisposable {
        
        private const string Servidor = "localhost:8818";
        private const string Servicio = "KNmDphdnBD.KNmDphdn";
        /// <summary>
        /// Every restart below passes ":memory:" again, but Abrir only opens a connection while its
        /// static one is null, so restarts keep the same database and its tables.
        /// </summary>
        private static ServiceHost host = ServidorKactus.Abrir(Servidor, Servicio, ":memory:");
        
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets a freshly logged-in proxy.
        /// Conectar fails the test if ProgramLogin returns anything but 0.
        /// </summary>
        private readonly AppServerProxy proxy = Conectar();
        
        /// <summary>
        /// Runs after the host field initializer has opened the host. The inserts give id 1 to Ana
        /// and id 2 to Luis, which the row and query tests rely on.
        /// </summary>
        static AppServerProxyTests()
        {
            using (AppServerProxy proxy = Conectar())
            {
                Ejecutar(proxy, "CREATE TABLE clientes (id INTEGER PRIMARY KEY, nombre TEXT); INSERT INTO clientes (nombre) VALUES ('Ana'), ('Luis')");
            }
        }
        
        // El servidor atiende pocas sesiones a la vez: cada prueba cierra la suya.
        public void Dispose()
        {
            this.proxy.Dispose();
        }
        
        private static AppServerProxy Conectar()
        {
            AppServerProxy proxy = new AppServerProxy();
            proxy.Set_Appserver(Servidor, Servicio);
            object datos;
            string error;
            Assert.Equal(0, proxy.ProgramLogin(new object[] { "ana", "secreto" }, out datos, out error));
            return proxy;
        }
        
        /// <summary>
        /// EjecutarSQL puts its result in the first element of datos: a packet for a query, or the
        /// affected-row count for other statements.
        /// </summary>
        private static object Ejecutar(AppServerProxy proxy, string sql)
        {
            object datos;
            string error;
            Assert.Equal(0, proxy.EjecutarSQL(new object[] { sql }, out datos, out error));
            return ((object[])datos)[0];
        }
        
        private static DataTable Leer(object paquete)
        {
            DataTable tabla = new DataTable();
            tabla.ReadXml(new MemoryStream((byte[])paquete));
            // ReadXml loads rows as Added. AcceptChanges marks them Unchanged, so later edits show
            // up as Modified, Deleted or Added, and a delta holds only those edits.
            tabla.AcceptChanges();
            return tabla;
        }
        
        private static DataTable Registros(AppServerProxy proxy, string proveedor, object parametros, string sql = null)
        {
            int registros;
            object propietario = null;
            DataTable tabla = Leer(proxy.AS_GetRecords(proveedor, -1, out registros, 0, sql, ref parametros, ref propietario));
            // Checks that RecsOut matches the number of rows actually decoded from the packet.
            Assert.Equal(tabla.Rows.Count, registros);
            return tabla;
        }
        
        [Fact]
        public void Set_Appserver_SinServidorDaElErrorDeConexion()
        {
            // Nothing listens on port 8819, so Set_Appserver is expected to fail at once with the
            // socket error.
            Assert.Throws<SocketException>(() => new AppServerProxy().Set_Appserver("localhost:8819", Servicio));
        }
        
        [Fact]
        public void ProgramLogin_DevuelveLosDatosDelServidorYRechazaElUsuarioVacio()
        {
            object datos;
            string error;
            Assert.Equal(1, this.proxy.ProgramLogin(new object[] { "", "secreto" }, out datos, out error));
            Assert.Contains("obligatorios", error);
            Assert.Equal(0, this.proxy.ProgramLogin(new object[] { "ana", "secreto" }, out datos, out error));
            Assert.Equal("ana", ((object[])datos)[0]);
            // After the restart the proxy's old session is gone, and the test expects ProgramLogin
            // to return 1 with a message rather than throw.
            host.Abort();
            host = ServidorKactus.Abrir(Servidor, Servicio, ":memory:");
            Assert.Equal(1, this.proxy.ProgramLogin(new object[] { "ana", "secreto" }, out datos, out error));
            Assert.NotEmpty(error);
        }
        
        [Fact]
        public void AS_GetRecords_TraeElPaqueteConParametrosDBNullOUnSoloValor()
        {
            int registros;
            object parametros = DBNull.Value;
            object propietario = null;
            // Count 1 becomes LIMIT 1 on the server, so only one of the two clientes rows comes
            // back. The table name comes from the packet's schema.
            DataTable tabla = Leer(this.proxy.AS_GetRecords("clientes", 1, out registros, 0, null, ref parametros, ref propietario));
            Assert.Equal("clientes", tabla.TableName);
            Assert.Equal(1, registros);
            Assert.Single(tabla.Rows);
            // The single non-array parameter binds to the one ? in the custom query, so only Luis
            // is returned.
            Assert.Equal("Luis", Registros(this.proxy, "clientes", "Luis", "SELECT * FROM clientes WHERE nombre = ?").Rows[0]["nombre"]);
        }
        
        [Fact]
        public void AS_ApplyUpdates_EscribeLosCambiosYCuentaLosErrores()
        {
            Ejecutar(this.proxy, "CREATE TABLE productos (id INTEGER PRIMARY KEY, nombre TEXT); INSERT INTO productos VALUES (1, 'mesa'), (2, 'silla')");
            // The table starts as 1 mesa and 2 silla. The edits below update row 1, delete row 2
            // and add 3 lampara, so the server should end with exactly rows 1 and 3.
            DataTable tabla = Registros(this.proxy, "productos", DBNull.Value);
            tabla.Rows[0]["nombre"] = "mesa larga";
            tabla.Rows[1].Delete();
            tabla.Rows.Add(3, "lampara");
            int errores;
            object propietario = null;
            // On success the server returns null, and the test expects the proxy to hand that back
            // as DBNull.Value.
            Assert.Equal(DBNull.Value, this.proxy.AS_ApplyUpdates("productos", Delta(tabla), 0, out errores, ref propietario));
            Assert.Equal(0, errores);
            Assert.Equal("1 mesa larga,3 lampara", string.Join(",", Registros(this.proxy, "productos", DBNull.Value).Rows.Cast<DataRow>().Select(fila => fila["id"] + " " + fila["nombre"])));
            // After AcceptChanges the deleted row is gone, so Rows[1] is id 3. Deleting id 3 on
            // the server first leaves the update no row to change. ContinueUpdateOnError records
            // that as one row error, so a string and a count of 1 come back.
            tabla.AcceptChanges();
            Ejecutar(this.proxy, "DELETE FROM productos WHERE id = 3");
            tabla.Rows[1]["nombre"] = "borrada";
            Assert.IsType<string>(this.proxy.AS_ApplyUpdates("productos", Delta(tabla), 0, out errores, ref propietario));
            Assert.Equal(1, errores);
        }
        
        private static byte[] Delta(DataTable tabla)
        {
            MemoryStream delta = new MemoryStream();
            // The DiffGram format carries each changed row's original values, current values and
            // state, which the server's command builder needs to match rows for UPDATE and DELETE.
            tabla.GetChanges().WriteXml(delta, XmlWriteMode.DiffGram);
            return delta.ToArray();
        }
        
        [Fact]
        public void AS_Execute_EjecutaElComandoConSuParametro()
        {
            Ejecutar(this.proxy, "CREATE TABLE notas (texto TEXT)");
            // A single string goes as the only parameter and binds to the ?.
            object parametros = "hola";
            object propietario = null;
            this.proxy.AS_Execute("notas", "INSERT INTO notas VALUES (?)", ref parametros, ref propietario);
            Assert.Equal("hola", Registros(this.proxy, "notas", DBNull.Value).Rows[0]["texto"]);
        }
        
        [Fact]
        public void AS_GetProviderNames_NombraLasTablas()
        {
            // The names come back as one comma-joined string, so the string is split before the
            // check.
            Assert.Contains("clientes", ((string)this.proxy.AS_GetProviderNames()).Split(','));
        }
        
        [Fact]
        public void AS_GetParams_DaLosCamposDelProveedor()
        {
            object propietario = null;
            // The server reads with LIMIT 0, which returns the provider's columns with no rows.
            DataTable tabla = Leer(this.proxy.AS_GetParams("clientes", ref propietario));
            Assert.Equal(new[] { "id", "nombre" }, tabla.Columns.Cast<DataColumn>().Select(columna => columna.ColumnName));
            Assert.Empty(tabla.Rows);
        }
        
        [Fact]
        public void AS_RowRequest_TraeLaFilaPedida()
        {
            object propietario = null;
            // Row 2 is matched against rowid, and id, as INTEGER PRIMARY KEY, is the rowid, so
            // this is Luis.
            Assert.Equal("Luis", Leer(this.proxy.AS_RowRequest("clientes", 2, 0, ref propietario)).Rows[0]["nombre"]);
        }
        
        [Fact]
        public void AS_DataRequest_EnviaLosDatosYDBNullComoCadenaVacia()
        {
            // The server joins Data with commas, so the two elements give "a,b", and DBNull.Value
            // is expected to join to an empty string.
            Assert.Equal("a,b", this.proxy.AS_DataRequest("clientes", new object[] { "a", "b" }));
            Assert.Equal("", this.proxy.AS_DataRequest("clientes", DBNull.Value));
        }
        
        [Fact]
        public void EjecutarSQL_DevuelveLaConsultaOElMensajeDeLaBaseDeDatos()
        {
            Assert.Equal("Ana", Leer(Ejecutar(this.proxy, "SELECT nombre FROM clientes WHERE id = 1")).Rows[0][0]);
            object datos;
            string error;
            // A failing statement returns 1 with SQLite's own message in error instead of
            // throwing.
            Assert.Equal(1, this.proxy.EjecutarSQL(new object[] { "SELECT * FROM inexistente" }, out datos, out error));
            Assert.Contains("no such table", error);
        }
        
        [Fact]
        public void Generic_DevuelveLosDatosYEnviaDBNullComoCadenaVacia()
        {
            object datos;
            Assert.Equal(0, this.proxy.Generic(new object[] { "x", 7 }, out datos));
            Assert.Equal(new object[] { "x", 7 }, datos);
            // Generic echoes its input, so { "" } shows that DBNull.Value reaches the server as a
            // one-element array holding an empty string.
            this.proxy.Generic(DBNull.Value, out datos);
            Assert.Equal(new object[] { "" }, datos);
        }
        
        [Fact]
        public void BuscarFechaServidor_DaLaFechaDelServidor()
        {
            // Server and test read the same clock, so the one-minute window on either side only
            // absorbs call time.
            Assert.InRange(this.proxy.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }
        
        [Fact]
        public void AsignaEmpresa_YActualizarSalidas_LleganAlServidor()
        {
            // The server writes to Console in this process, so swapping Console.Out captures its
            // lines. The finally block restores the writer even if a call throws.
            TextWriter consola = Console.Out;
            StringWriter salida = new StringWriter();
            Console.SetOut(salida);
            try
            {
                this.proxy.AsignaEmpresa(new object[] { "01" });
                this.proxy.ActualizarSalidas("NOM001");
            }
            finally
            {
                Console.SetOut(consola);
            }
            // The line joins the logged-in user ana with the company set by AsignaEmpresa.
            Assert.Contains("ana (01) salió del programa NOM001", salida.ToString());
        }
        
        [Fact]
        public void BuscarPathProgramaArreglo_DaUnaRutaPorPrograma()
        {
            object datos;
            // Each name becomes the base directory plus name.exe, then a space and the params, so
            // CON gives a path ending in "CON.exe /p".
            this.proxy.BuscarPathProgramaArreglo(new object[] { "NOM", "CON" }, "/p", "A", "ana", out datos);
            Assert.Equal(2, ((object[])datos).Length);
            Assert.EndsWith("CON.exe /p", (string)((object[])datos)[1]);
        }
        
        [Fact]
        public void GenerarRMT_CuentaLosDatos()
        {
            Assert.Equal(3, this.proxy.GenerarRMT(new object[] { "a", "b", "c" }));
        }
        
        [Fact]
        public void FallaDelServidor_LlegaComoCOMExceptionConSuMensaje()
        {
            // This proxy never logs in, so the server's fault, which names ProgramLogin, is
            // expected to surface as a COMException message.
            using (AppServerProxy nuevo = new AppServerProxy())
            {
                nuevo.Set_Appserver(Servidor, Servicio);
                Assert.Contains("ProgramLogin", Assert.Throws<COMException>(() => nuevo.BuscarFechaServidor()).Message);
            }
            int registros;
            object parametros = DBNull.Value;
            object propietario = null;
            // A SQLite error raised inside the server is expected to arrive the same way, with its
            // text in the message.
            Assert.Contains("no such table", Assert.Throws<COMException>(() => this.proxy.AS_GetRecords("inexistente", -1, out registros, 0, null, ref parametros, ref propietario)).Message);
        }
        
        [Fact]
        public void SesionCaida_VuelveAIngresarOAvisaLaInactividad()
        {
            // The table survives the restart through the shared connection. The new host only
            // serves logged-in sessions, so getting the 2 rows back shows the proxy logged in
            // again by itself.
            host.Abort();
            host = ServidorKactus.Abrir(Servidor, Servicio, ":memory:");
            Assert.Equal(2, Registros(this.proxy, "clientes", DBNull.Value).Rows.Count);
            host.Abort();
            host = ServidorKactus.Abrir(Servidor, Servicio, ":memory:");
            // A second restart is expected to give a COMException whose message mentions
            // inactividad.
            Assert.Contains("inactividad", Assert.Throws<COMException>(() => this.proxy.BuscarFechaServidor()).Message);
        }
        
        [Fact]
        public void Dispose_CierraElCanal()
        {
            // Once the channel is closed, any later call is expected to throw COMException.
            this.proxy.Dispose();
            Assert.Throws<COMException>(() => this.proxy.AS_GetProviderNames());
        }
    }
}
