using System;
using System.Collections.Generic;
using System.Windows.Forms;
using talnoza.Data.DataAccess;
using talnoza.Connections.Manager;


namespace talnoza.genCFDI33
{
    /// <summary>
    /// Process-wide state shared by the whole assembly: Conectar must run before AccessData,
    /// QueryData or gvLoadSQL are used, since they stay null until then.
    /// </summary>
    static class Utils
    {
        /// <summary>
        /// Acceso a la base de datos
        /// </summary>
        public static talnoza.Data.DataAccess.Access AccessData;

        /// <summary>
        /// Objeto que construye queries
        /// </summary>
        public static talnoza.Data.DataAccess.Query QueryData;

        /// <summary>
        /// Diccionario para intercambio de datos temporales
        /// </summary>
        public static System.Collections.Generic.Dictionary<string, System.Object> ValuesTemp;

        /// <summary>
        /// Clave del cliente
        /// </summary>
        public static int ICliente;



        /// <summary>
        /// Expone la excepción generada por DataAccess
        /// </summary>
        public static Exception AccessDataError
        {
            get
            {
                try
                {
                    // Any failure while reading the last exception, including AccessData not yet
                    // assigned or no exception recorded, falls to the catch below, so callers
                    // always get a non-null Exception.
                    return AccessData.LastException.Exception as Exception;
                }
                catch
                {
                    return new Exception("Error Desconocido");
                }
            }
        }

        /// <summary>
        /// Lanza una advertencia
        /// </summary>
        /// <param name="Msg">Mensaje a desplegar</param>
        public static void Advertencia(string Msg)
        {
            MessageBox.Show(Msg, "GenCFDI", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        /// <summary>
        /// Hace una pregunta si (Yes) o no (No)
        /// </summary>
        /// <param name="Msg">Pregunta a desplegar</param>
        /// <returns>True si la respuesta es "Yes". False de caso contrario</returns>
        public static bool Preguntar(string Msg)
        {
            DialogResult Respuesta;

            // Button2 makes "No" the default, so pressing Enter without choosing returns false.
            Respuesta = MessageBox.Show(Msg, "GenCFDI", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button2);

            return (Respuesta == DialogResult.Yes);
        }

        /// <summary>
        /// Inicia el estado de espera
        /// </summary>
        public static void WaitCursorInitialize()
        {
            // DoEvents between each step lets pending paint messages run so the wait cursor shows
            // before the caller starts blocking work.
            Application.DoEvents();
            Application.UseWaitCursor = true;
            Application.DoEvents();
            Cursor.Current = Cursors.WaitCursor;
            Application.DoEvents();
        }

        /// <summary>
        /// Finaliza el estado de espera
        /// </summary>
        public static void WaitCursorDispose()
        {
            // Same pumping as WaitCursorInitialize, in reverse, so the normal cursor is painted
            // again after the blocking work ends.
            Application.DoEvents();
            Application.UseWaitCursor = false;
            Application.DoEvents();
            Cursor.Current = Cursors.Default;
            Application.DoEvents();
        }

        /// <summary>
        /// Conectar a la base de datos
        /// </summary>
        /// <param name="CnnQName">Nombre Cualificado de Conexión</param>
        public static void Conectar(string CnnQName)
        {
            // Fails early on an unknown connection name instead of letting NewAccess return an
            // unusable object.
            if (!talnoza.Connections.Manager.Storage.Exist(CnnQName))
                throw new Exception("El nombre cualificado de conexión no existe");

            AccessData = talnoza.Connections.Manager.Storage.NewAccess(CnnQName);

            // NewAccess reports failure through the error code on Storage rather than by throwing,
            // so it is checked here and turned into an exception.
            if (talnoza.Connections.Manager.Storage.lastErrorCode > 0)
                throw new Exception(talnoza.Connections.Manager.Storage.lastError);

            // The default schema is selected before the query builder is taken and the SQL
            // dictionary loaded, so both work against that schema.
            AccessData.setDB(AccessData.Engine.DefaultSchema);

            QueryData = AccessData.getDataQuery() as talnoza.Data.DataAccess.Query;

            // Engine-specific SQL is loaded last because gvLoadSQL reads AccessData.Engine, which
            // exists only after the steps above.
            gvLoadSQL();
        }
        

        /// <summary>
        /// Genera una cadena de texto único no delimitado, de 32 caracteres.
        /// </summary>
        public static string GetGuid
        {
            get
            {
                // Format "N" drops the hyphens, giving 32 hex digits, upper-cased here.
                return System.Guid.NewGuid().ToString("N").ToUpper();
            }
        }

        /// <summary>
        /// Genera una cadena de texto único delimitada por guiones, de 36 caracteres.
        /// </summary>
        public static string GetGuidSat
        {
            get
            {
                // The default format keeps the hyphens: 36 characters, lower-case.
                return System.Guid.NewGuid().ToString();
            }
        }
        
        internal static void gvLoadSQL()
        {
            System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
            // Resource names are namespace plus file name, for example
            // "talnoza.genCFDI33.MySql.xml", so a resource file's name must match the cases below
            // exactly.
            string qualifiedManifestResourceStreamName = typeof(Utils).Namespace;

            switch (AccessData.Engine.Name)
            {
                case "MY_SQL":
                    qualifiedManifestResourceStreamName += ".MySql.xml";
                    break;
                case "POSTGRE_SQL":
                    qualifiedManifestResourceStreamName += ".Postgre.xml";
                    break;
                case "SQL_SERVER":
                    qualifiedManifestResourceStreamName += ".SQLSvr.xml";
                    break;
                default:
                    // Only the three engines listed have an embedded SQL file; any other engine
                    // stops the connection here.
                    throw new Exception("El motor de base de datos no está soportado");
            }

            string xmlSQLquery;

            // GetManifestResourceStream returns null when no resource has that name, so a missing
            // or misnamed resource makes the StreamReader constructor throw.
            using (System.IO.Stream manifestResourceStream = assembly.GetManifestResourceStream(qualifiedManifestResourceStreamName))
            {
                using (System.IO.StreamReader streamReader = new System.IO.StreamReader(manifestResourceStream))
                {
                    xmlSQLquery = streamReader.ReadToEnd();
                }
            }

            // The whole XML file is passed as one string; parsing and keying the queries is left
            // to the engine's SQL dictionary.
            AccessData.Engine.SQLdictionary.sqlAddDictionary(xmlSQLquery);
        }

    }
}
