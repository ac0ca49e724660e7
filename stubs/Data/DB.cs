// Sustituto (stand-in) de la biblioteca de acceso a datos del ERP: conexión directa con transacción
// (talnoza.API.DB.Database) y registro de parámetros (Record) sobre MySqlConnector.
using System;
using System.Collections.Generic;
using MySqlConnector;
using talnoza.Connections.Manager;

namespace talnoza.API.DB
{
    /// <summary>
    /// Registro de valores: cada campo es el parámetro @nombre de la sentencia
    /// </summary>
    public class Record
    {
        internal readonly Dictionary<string, object> Campos = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public Record(string name, object value)
        {
            Add(name, value);
        }

        public void Add(string name, object value)
        {
            Campos[name] = value;
        }
    }

    /// <summary>
    /// Conexión abierta a una conexión con nombre. Los errores se lanzan como excepción.
    /// </summary>
    public class Database
    {
        private readonly MySqlConnection cnn;
        private MySqlTransaction trans;

        /// <summary>
        /// Abre la conexión con nombre sobre su esquema por omisión
        /// </summary>
        public Database(string qname)
        {
            Conexion c = Storage.Buscar(qname);
            if (c == null)
                throw new Exception("No existe la conexión '" + qname + "' en " + Storage.RutaArchivo());
            cnn = new MySqlConnection(c.CadenaConexion(c.Schema));
            cnn.Open();
        }

        public void BeginTrans()
        {
            trans = cnn.BeginTransaction();
        }

        public void Commit()
        {
            trans.Commit();
            trans = null;
        }

        public void RollBack()
        {
            trans.Rollback();
            trans = null;
        }

        public void Close()
        {
            if (trans != null) trans.Dispose();
            trans = null;
            cnn.Close();
        }

        /// <summary>
        /// Primera columna del primer renglón (null si no hay renglones)
        /// </summary>
        public object GetScalar(string sql, Record record)
        {
            using (MySqlCommand cmd = Comando(sql, record))
                return cmd.ExecuteScalar();
        }

        /// <summary>
        /// Ejecuta la sentencia y devuelve los renglones afectados
        /// </summary>
        public int Execute(string sql, Record record)
        {
            using (MySqlCommand cmd = Comando(sql, record))
                return cmd.ExecuteNonQuery();
        }

        private MySqlCommand Comando(string sql, Record record)
        {
            MySqlCommand cmd = new MySqlCommand(sql, cnn, trans);
            talnoza.Data.DataAccess.Parameters.Asignar(cmd, record == null ? null : record.Campos);
            return cmd;
        }
    }
}
