// Sustituto (stand-in) de la biblioteca de acceso a datos del ERP: administrador de conexiones con nombre
// (talnoza.Connections.Manager.Storage), leídas de un archivo de configuración tipo INI.
using System;
using System.Collections.Generic;
using System.IO;
using MySqlConnector;
using talnoza.Data.DataAccess;

namespace talnoza.Connections.Manager
{
    /// <summary>
    /// Datos de una conexión con nombre
    /// </summary>
    internal class Conexion
    {
        public string Engine = "";
        public string Connection = "";
        public string Schema = "";

        /// <summary>
        /// Cadena de conexión apuntando al esquema indicado (o al de la cadena si viene vacío)
        /// </summary>
        public string CadenaConexion(string schema)
        {
            MySqlConnectionStringBuilder sb = new MySqlConnectionStringBuilder(Connection);
            if (!string.IsNullOrEmpty(schema)) sb.Database = schema;
            return sb.ConnectionString;
        }
    }

    /// <summary>
    /// Conexiones con nombre. Archivo: variable de entorno TALNOZA_CONNECTIONS, si no connections.ini junto al ejecutable.
    /// Formato: [nombre] seguido de engine=, connection= y schema=.
    /// </summary>
    public static class Storage
    {
        /// <summary>
        /// Código del último error de NewAccess (0 = sin error)
        /// </summary>
        public static int lastErrorCode { get; private set; }

        /// <summary>
        /// Descripción del último error de NewAccess
        /// </summary>
        public static string lastError { get; private set; } = "";

        /// <summary>
        /// Indica si existe la conexión con ese nombre
        /// </summary>
        public static bool Exist(string qname)
        {
            return Buscar(qname) != null;
        }

        /// <summary>
        /// Crea el acceso a datos de la conexión con nombre; en caso de error devuelve null y deja lastErrorCode/lastError
        /// </summary>
        public static Access NewAccess(string qname)
        {
            lastErrorCode = 0;
            lastError = "";
            Conexion cnn = Buscar(qname);
            if (cnn == null)
                return Fallo(1, "No existe la conexión '" + qname + "' en " + RutaArchivo());
            if (cnn.Engine != "MY_SQL")
                return Fallo(2, "El motor '" + cnn.Engine + "' de la conexión '" + qname + "' no está soportado");
            try
            {
                // Se prueba la conexión para reportar el error desde aquí
                using (MySqlConnection c = new MySqlConnection(cnn.CadenaConexion(cnn.Schema)))
                    c.Open();
            }
            catch (Exception ex)
            {
                return Fallo(3, "No se pudo conectar a '" + qname + "': " + ex.Message);
            }
            return new Access(cnn);
        }

        private static Access Fallo(int codigo, string mensaje)
        {
            lastErrorCode = codigo;
            lastError = mensaje;
            return null;
        }

        internal static string RutaArchivo()
        {
            string ruta = Environment.GetEnvironmentVariable("TALNOZA_CONNECTIONS");
            if (string.IsNullOrEmpty(ruta))
                ruta = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "connections.ini");
            return ruta;
        }

        /// <summary>
        /// Lee el archivo y devuelve la conexión con ese nombre (null si no existe)
        /// </summary>
        internal static Conexion Buscar(string qname)
        {
            string ruta = RutaArchivo();
            if (string.IsNullOrEmpty(qname) || !File.Exists(ruta)) return null;
            Dictionary<string, Conexion> lista = new Dictionary<string, Conexion>(StringComparer.OrdinalIgnoreCase);
            Conexion actual = null;
            foreach (string l in File.ReadAllLines(ruta))
            {
                string linea = l.Trim();
                if (linea.Length == 0 || linea.StartsWith(";") || linea.StartsWith("#")) continue;
                if (linea.StartsWith("[") && linea.EndsWith("]"))
                {
                    actual = new Conexion();
                    lista[linea.Substring(1, linea.Length - 2).Trim()] = actual;
                    continue;
                }
                int i = linea.IndexOf('=');
                if (actual == null || i < 0) continue;
                // Sólo el primer '=' separa: la cadena de conexión contiene más
                string clave = linea.Substring(0, i).Trim().ToLowerInvariant();
                string valor = linea.Substring(i + 1).Trim();
                if (clave == "engine") actual.Engine = valor;
                else if (clave == "connection") actual.Connection = valor;
                else if (clave == "schema") actual.Schema = valor;
            }
            Conexion cnn;
            return lista.TryGetValue(qname, out cnn) ? cnn : null;
        }
    }
}
