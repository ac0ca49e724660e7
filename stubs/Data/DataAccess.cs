// Sustituto (stand-in) de la biblioteca de acceso a datos del ERP: acceso, motor, diccionario SQL,
// consultas y parámetros (talnoza.Data.DataAccess) sobre MySqlConnector y MariaDB.
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;
using MySqlConnector;
using talnoza.Connections.Manager;

namespace talnoza.Data.DataAccess
{
    /// <summary>
    /// Acceso a la base de datos de una conexión con nombre
    /// </summary>
    public class Access
    {
        internal readonly Conexion Cnn;
        internal string Schema;

        internal Access(Conexion cnn)
        {
            Cnn = cnn;
            Schema = cnn.Schema;
            Engine = new Engine(cnn.Engine, cnn.Schema);
        }

        /// <summary>
        /// Motor de la conexión
        /// </summary>
        public Engine Engine { get; private set; }

        /// <summary>
        /// Última excepción de una consulta (null si la última consulta no falló)
        /// </summary>
        public ErrorInfo LastException { get; internal set; }

        /// <summary>
        /// Selecciona el esquema sobre el que se ejecutan las consultas
        /// </summary>
        public void setDB(string schema)
        {
            Schema = schema;
        }

        /// <summary>
        /// Objeto de consultas sobre este acceso (se devuelve como object, igual que el original)
        /// </summary>
        public object getDataQuery()
        {
            return new Query(this);
        }
    }

    /// <summary>
    /// Excepción guardada por el acceso
    /// </summary>
    public class ErrorInfo
    {
        internal ErrorInfo(Exception ex) { Exception = ex; }

        public object Exception { get; private set; }
    }

    /// <summary>
    /// Motor de base de datos: nombre, esquema por omisión y diccionario SQL
    /// </summary>
    public class Engine
    {
        internal Engine(string name, string schema)
        {
            Name = name;
            DefaultSchema = schema;
            SQLdictionary = new SQLdictionary();
        }

        public string Name { get; private set; }
        public string DefaultSchema { get; private set; }
        public SQLdictionary SQLdictionary { get; private set; }
    }

    /// <summary>
    /// Diccionario clave -> sentencia SQL
    /// </summary>
    public class SQLdictionary
    {
        internal readonly Dictionary<string, string> Sentencias = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Agrega las sentencias de un XML &lt;sql&gt;&lt;query id="clave"&gt;SQL&lt;/query&gt;&lt;/sql&gt;
        /// </summary>
        public void sqlAddDictionary(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            foreach (XmlElement q in doc.DocumentElement.SelectNodes("query"))
                Sentencias[q.GetAttribute("id")] = q.InnerText.Trim();
        }
    }

    /// <summary>
    /// Parámetros de una consulta: cada nombre es @nombre en la sentencia
    /// </summary>
    public class Parameters
    {
        internal readonly Dictionary<string, object> Valores = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public void add(string name, object value)
        {
            Valores[name] = value;
        }

        public void clear()
        {
            Valores.Clear();
        }

        /// <summary>
        /// Pasa los valores al comando; null (o nullable sin valor) se envía como NULL
        /// </summary>
        internal static void Asignar(MySqlCommand cmd, IDictionary<string, object> valores)
        {
            if (valores == null) return;
            foreach (KeyValuePair<string, object> v in valores)
                cmd.Parameters.AddWithValue("@" + v.Key, v.Value ?? DBNull.Value);
        }
    }

    /// <summary>
    /// Ejecuta las sentencias del diccionario por su clave. En caso de error datatable/scalar devuelven null,
    /// execute devuelve -1 y la excepción queda en Access.LastException.
    /// </summary>
    public class Query
    {
        private readonly Access access;

        internal Query(Access access)
        {
            this.access = access;
        }

        /// <summary>
        /// Devuelve un DataTable con el resultado
        /// </summary>
        public object datatable(string key, Parameters parameters)
        {
            return Ejecutar(key, parameters, null, cmd =>
            {
                DataTable dt = new DataTable();
                using (MySqlDataAdapter da = new MySqlDataAdapter(cmd))
                    da.Fill(dt);
                return dt;
            });
        }

        /// <summary>
        /// Devuelve la primera columna del primer renglón (null si no hay renglones)
        /// </summary>
        public object scalar(string key, Parameters parameters)
        {
            return Ejecutar(key, parameters, null, cmd => cmd.ExecuteScalar());
        }

        /// <summary>
        /// Devuelve el número de renglones afectados (-1 en caso de error)
        /// </summary>
        public int execute(string key, Parameters parameters)
        {
            return (int)Ejecutar(key, parameters, -1, cmd => cmd.ExecuteNonQuery());
        }

        private object Ejecutar(string key, Parameters parameters, object siFalla, Func<MySqlCommand, object> accion)
        {
            access.LastException = null;
            try
            {
                string sql;
                if (key == null || !access.Engine.SQLdictionary.Sentencias.TryGetValue(key, out sql))
                    throw new KeyNotFoundException("La consulta '" + key + "' no existe en el diccionario SQL");
                // Una conexión por llamada, sobre el esquema elegido con setDB
                using (MySqlConnection cnn = new MySqlConnection(access.Cnn.CadenaConexion(access.Schema)))
                {
                    cnn.Open();
                    using (MySqlCommand cmd = new MySqlCommand(sql, cnn))
                    {
                        Parameters.Asignar(cmd, parameters == null ? null : parameters.Valores);
                        return accion(cmd);
                    }
                }
            }
            catch (Exception ex)
            {
                access.LastException = new ErrorInfo(ex);
                return siFalla;
            }
        }
    }
}
