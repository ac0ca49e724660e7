using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using MySqlConnector;
using System.Net.Sockets;
using System.Windows.Forms;
using talnoza.genCFDI33;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace tests
{
    /// <summary>
    /// Entorno común de las pruebas: la carpeta de trabajo es la del ejecutable (certificados,
    /// XSLT y programas acompañantes), la carpeta del sustituto de timbrado es nueva en cada
    /// corrida y el sustituto del servicio de cancelación escucha en 127.0.0.1.
    /// </summary>
    public class Entorno : IDisposable
    {
        public static readonly string Base = AppDomain.CurrentDomain.BaseDirectory;
        private readonly Process cancelacion;

        public Entorno()
        {
            Environment.CurrentDirectory = Base;
            Environment.SetEnvironmentVariable("TIMBRADO33_DIR", Path.Combine(Path.GetTempPath(), "timbrado33-pruebas-" + Process.GetCurrentProcess().Id));
            cancelacion = Process.Start(new ProcessStartInfo("mono", "CancelService.exe") { UseShellExecute = false, WorkingDirectory = Base });
            for (int i = 0; i < 50; i++)
            {
                try { using (new TcpClient("127.0.0.1", 18089)) break; }
                catch (SocketException) { System.Threading.Thread.Sleep(200); }
            }
        }

        /// <summary>
        /// Carga de nuevo la base de demostración, para que cada prueba empiece con los mismos datos.
        /// </summary>
        public static void Recargar()
        {
            string raiz = Base;
            while (!File.Exists(Path.Combine(raiz, "stubs", "mariadb.sh"))) raiz = Path.GetDirectoryName(raiz.TrimEnd('/'));
            var p = Process.Start(new ProcessStartInfo("bash", "stubs/mariadb.sh src/schema.mysql.sql example/demo/demo.sql") { UseShellExecute = false, WorkingDirectory = raiz, RedirectStandardOutput = true });
            p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            Assert.Equal(0, p.ExitCode);
        }

        /// <summary>
        /// Un GenCFDI como lo prepara el anfitrión, sin el diálogo de atributos adicionales.
        /// </summary>
        public static GenCFDI Nuevo()
        {
            return new GenCFDI { CnnQName = "demo", AplicationName = "pruebas", CtaTimbrado = "demo", PwdCtaTimbrado = "demo", ShowDlgFormaPagoUsoCfdi = false, IdSatUsoCfdi = "G03" };
        }

        /// <summary>
        /// Primer valor de una consulta directa a la base de demostración, con el parámetro @p,
        /// como texto (null si no hay fila o es NULL); también ejecuta un UPDATE.
        /// </summary>
        public static string Valor(string sql, object p = null)
        {
            string cadena = File.ReadAllLines(Path.Combine(Base, "connections.ini")).First(l => l.StartsWith("connection=")).Substring("connection=".Length);
            using (var cn = new MySqlConnection(cadena))
            using (var cmd = new MySqlCommand(sql, cn))
            {
                cn.Open();
                cmd.Parameters.AddWithValue("@p", p);
                object o = cmd.ExecuteScalar();
                return o == null || o is DBNull ? null : o is DateTime ? ((DateTime)o).ToString("yyyy-MM-ddTHH:mm:ss") : Convert.ToString(o, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        public void Dispose()
        {
            try { cancelacion.Kill(); } catch { }
        }
    }

    [CollectionDefinition("bd")]
    public class ColeccionBd : ICollectionFixture<Entorno> { }

    /// <summary>
    /// Responde desde la prueba los diálogos modales que abre la biblioteca: un temporizador del
    /// mismo hilo revisa los formularios abiertos y le pasa cada uno, una sola vez, a 'responder'.
    /// </summary>
    public static class Dialogos
    {
        public static List<string> Responder(Action accion, Action<Form> responder)
        {
            var vistos = new HashSet<Form>();
            var textos = new List<string>();
            using (var t = new Timer { Interval = 300 })
            {
                t.Tick += (s, e) =>
                {
                    foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                    {
                        if (!f.Visible || !vistos.Add(f)) continue;
                        textos.Add(Texto(f));
                        responder(f);
                    }
                };
                t.Start();
                accion();
            }
            return textos;
        }

        /// <summary>
        /// Busca un control por nombre dentro del formulario.
        /// </summary>
        public static T Control<T>(Form f, string nombre) where T : Control
        {
            return (T)f.Controls.Find(nombre, true).First();
        }

        /// <summary>
        /// El texto de un cuadro de mensaje (MessageBoxForm de Mono), o el título de otro formulario.
        /// </summary>
        public static string Texto(Form f)
        {
            var campo = f.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            return campo != null ? (string)campo.GetValue(f) : f.Text;
        }

        /// <summary>
        /// Cierra un cuadro de mensaje (o cualquier formulario que no se espera) con Aceptar.
        /// </summary>
        public static void Cerrar(Form f)
        {
            f.DialogResult = DialogResult.OK;
            f.Close();
        }
    }
}
