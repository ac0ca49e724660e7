/*
 * Command-line host that sets up one GenCFDI instance from its own appSettings, runs the single
 * library call chosen by the first argument, and prints the outcome. Later arguments are read by
 * position into a1..a3. Failures surface two ways: thrown exceptions are caught and end with exit
 * code 1, and calls that report through IsError and GetMsgLastError are checked after the switch.
 * Exit code 0 means success, 1 means an error, and 2 means bad usage.
 */
using System;
using System.Configuration;
using talnoza.genCFDI33;

namespace example
{
    /// <summary>
    /// Programa anfitrión de ejemplo: hace lo que hace el ERP que carga la biblioteca y nada más.
    /// Crea GenCFDI, le da la conexión, la aplicación y la cuenta de timbrado desde su propia
    /// configuración (example.exe.config), llama al método público que indican los argumentos e
    /// imprime el resultado.
    /// </summary>
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("Uso: example <comando> [argumentos]  (ver README.md)");
                return 2;
            }
            var cfg = ConfigurationManager.AppSettings;
            GenCFDI gen = new GenCFDI();
            gen.CnnQName = cfg["CnnQName"];
            gen.AplicationName = cfg["AplicationName"];
            gen.CtaTimbrado = cfg["CtaTimbrado"];
            gen.PwdCtaTimbrado = cfg["PwdCtaTimbrado"];
            // A missing key gives false. Any text other than true or false (in any letter case)
            // throws here, outside the try, so the program stops without the "Excepción" output.
            gen.ShowDlgFormaPagoUsoCfdi = Convert.ToBoolean(cfg["ShowDlgFormaPagoUsoCfdi"]);
            gen.IdSatFormaPago = cfg["IdSatFormaPago"];
            gen.IdSatUsoCfdi = cfg["IdSatUsoCfdi"];

            // Missing positions become empty strings rather than null, so "example venta" with no
            // number reaches int.Parse("") and fails with a FormatException that the catch turns
            // into exit code 1.
            string a1 = args.Length > 1 ? args[1] : "";
            string a2 = args.Length > 2 ? args[2] : "";
            string a3 = args.Length > 3 ? args[3] : "";
            object resultado = null;
            try
            {
                switch (args[0])
                {
                    case "conectar": gen.ConectarDataBase(); break;
                    case "acceso": gen.SetAccess(talnoza.Connections.Manager.Storage.NewAccess(gen.CnnQName)); break;
                    case "venta": gen.GetDoctoVenta(int.Parse(a1)); break;
                    case "pago": gen.GetDoctoPago(int.Parse(a1)); break;
                    case "global": gen.GenFacturaGlobal(int.Parse(a1)); break;
                    case "cancelar-venta": resultado = gen.CancelarVta(int.Parse(a1), a2); break;
                    case "cancelar-pago": resultado = gen.CancelarPago(int.Parse(a1)); break;
                    case "timbrar": gen.Timbrar(gen.CtaTimbrado, gen.PwdCtaTimbrado, System.IO.File.ReadAllText(a1)); break;
                    case "cuenta": gen.GetCtaCtiAndPassword(); resultado = gen.CtaTimbrado; break;
                    case "descargar":
                        // With three or more arguments, the three-argument overload is used, and
                        // the flag is true only when a3 is exactly "forzar". Otherwise only a1 is
                        // passed.
                        if (args.Length > 2) gen.DownloadCfdi(a1, a2, a3 == "forzar");
                        else gen.DownloadCfdi(a1);
                        break;
                    // The arguments are swapped here: the second command-line value goes first.
                    case "obtener": resultado = gen.ObtenerCfdi(a2, a1); break;
                    case "imprimir": gen.PrintCFDIs(a1); break;
                    case "exportar": gen.ExpotarFiles(a1); break;
                    case "correo": gen.SenMailCfdi(a1); break;
                    case "cfdiemail": gen.CallTalnozaCfdiEmail(a1); break;
                    case "printconfig": gen.CallTalnozaCFDIPrintConfig(a1); break;
                    case "programa": gen.CallExeProgram(a1, a2); break;
                    case "ejecutar": gen.ExecuteProcess(a1, a2); break;
                    case "certificado": resultado = gen.TestCer(a1, a2, a3); break;
                    case "xsd": gen.ValidarWithXSD(System.IO.File.ReadAllText(a1), a2); break;
                    case "movimientos": resultado = gen.ExistMovApply(int.Parse(a1)); break;
                    // This is the only command besides "conectar" that opens the database
                    // connection itself before making its call.
                    case "tasa": gen.ConectarDataBase(); resultado = gen.GetpTasaimp(int.Parse(a1), decimal.Parse(a2)); break;
                    case "capturar": gen.Capturar(); break;
                    // The text is built from the integer part and the decimal part, each parsed
                    // from the same a1 and joined with a space.
                    case "letras": resultado = NumerosEnLetras.ParteEntera(decimal.Parse(a1)) + " " + NumerosEnLetras.ParteDecimal(decimal.Parse(a1)); break;
                    default:
                        Console.WriteLine("Comando desconocido: " + args[0]);
                        return 2;
                }
            }
            catch (Exception ex)
            {
                // GetCtaCtiAndPassword informa lanzando la excepción
                Console.WriteLine("Excepción: " + ex.Message);
                return 1;
            }
            // Status is printed for every command that returns without throwing. UUIdSat and
            // Resultado appear only when they were set.
            Console.WriteLine("IsError: " + gen.IsError);
            if (gen.IsError) Console.WriteLine("Error: " + gen.GetMsgLastError());
            if (!string.IsNullOrEmpty(gen.UUIdSat)) Console.WriteLine("UUIdSat: " + gen.UUIdSat);
            if (resultado != null) Console.WriteLine("Resultado: " + resultado);
            return gen.IsError ? 1 : 0;
        }
    }
}
