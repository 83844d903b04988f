// Hace la parte del cliente COM (Delphi) que crea AppServerProxy por su ProgId KNmDphdnBD.KNmDphdn.
// Uso: Cliente.exe servidor(host:puerto) servicio usuario clave proveedor
namespace Cliente {
    using System;
    using System.Data;
    using System.IO;
    using AppServerBridge;
    
    public static class Program {
        
        /// <summary>
        /// Sends the login before anything else, because the later calls run on that logged-in
        /// session.
        /// </summary>
        public static int Main(string[] args)
        {
            AppServerProxy servidor = new AppServerProxy();
            servidor.Set_Appserver(args[0], args[1]);
            object datos;
            string error;
            // A result of 1 means the login was refused and error holds the reason, so the program
            // stops with exit code 1.
            if (servidor.ProgramLogin(new object[] { args[2], args[3] }, out datos, out error) == 1)
            {
                Console.WriteLine("Ingreso rechazado: " + error);
                return 1;
            }
            Console.WriteLine("Fecha del servidor: " + servidor.BuscarFechaServidor());
            Console.WriteLine("Proveedores: " + servidor.AS_GetProviderNames());
            int registros;
            // DBNull.Value stands for no query parameters, and a null CommandText reads the
            // provider's whole table.
            object parametros = DBNull.Value;
            object propietario = null;
            DataTable tabla = new DataTable();
            // Count -1 asks for every record. The XML packet carries its own schema, so ReadXml
            // rebuilds the columns, and registros receives the row count.
            tabla.ReadXml(new MemoryStream((byte[])servidor.AS_GetRecords(args[4], -1, out registros, 0, null, ref parametros, ref propietario)));
            Console.WriteLine(args[4] + ": " + registros + " registros");
            foreach (DataRow fila in tabla.Rows)
            {
                Console.WriteLine(string.Join(" | ", fila.ItemArray));
            }
            servidor.Dispose();
            return 0;
        }
    }
}
