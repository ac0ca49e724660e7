/*
 * Exercises payment CFDIs: stamping the advance payment of sale 3, choosing one of several
 * payments, refusing sales with no movements or a cancelled capture, and cancelling stamped
 * payments. The shared Entorno fixture starts the cancellation service these tests call. Apoyo
 * answers the payment, list and motive dialogs and loads stamped XML from TIMBRADO33_DIR. Database
 * checks go through Entorno.Valor on demo data reloaded before each test, so ids such as 3, 41 and
 * 42 are fixed.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using MySqlConnector;
using talnoza.genCFDI33;
using Xunit;

namespace tests
{
    /// <summary>
    /// CFDI de pago (GetDoctoPago / CfdiPago) y su cancelación (CancelarPago).
    /// </summary>
    [Collection("bd")]
    public class PagosTests
    {
        public PagosTests() { Entorno.Recargar(); }

        [Fact]
        public void AnticipoTimbraFacturaYSuCfdiDePago()
        {
            GenCFDI gen = Entorno.Nuevo();
            // Returns the payment UUID; the invoice UUID is read next from its type 3 row.
            string uuid = Apoyo.TimbrarVentaConAnticipo(gen);

            string factura = Entorno.Valor("SELECT uf_FolioSAT FROM cfdi WHERE uf_IVenta = 3 AND uf_Tipo = 3");
            // The payment's row is type 2 and is linked to application 31 and account 3.
            Assert.Equal("2", Entorno.Valor("SELECT uf_Tipo FROM cfdi WHERE uf_FolioSAT = @p AND uf_aplcxc = 31 AND uf_IDCxC = 3", uuid));
            XElement c = Apoyo.Xml(uuid);
            Assert.Equal("P", (string)c.Attribute("TipoDeComprobante"));
            Assert.Equal("06000", (string)c.Attribute("LugarExpedicion"));
            XElement pago = c.Descendants(Apoyo.Pago10 + "Pago").Single();
            Assert.Equal("03", (string)pago.Attribute("FormaDePagoP"));
            Assert.Equal("MXN", (string)pago.Attribute("MonedaP"));
            Assert.Equal("300.00", (string)pago.Attribute("Monto"));
            XElement dr = pago.Element(Apoyo.Pago10 + "DoctoRelacionado");
            Assert.Equal(factura, (string)dr.Attribute("IdDocumento"));
            Assert.Equal("1", (string)dr.Attribute("NumParcialidad"));
            // Balance arithmetic: 876.96 before, minus 300.00 paid, leaves 576.96.
            Assert.Equal("876.96", (string)dr.Attribute("ImpSaldoAnt"));
            Assert.Equal("300.00", (string)dr.Attribute("ImpPagado"));
            Assert.Equal("576.96", (string)dr.Attribute("ImpSaldoInsoluto"));
        }

        [Fact]
        public void ConVariosPagosSoloSeTimbraElElegido()
        {
            GenCFDI gen = Entorno.Nuevo();
            Dialogos.Responder(() => gen.GetDoctoPago(4), f =>
            {
                // Only the row with PkAplCxc 42 is chosen, so application 41 must end up with no
                // cfdi row.
                if (f is dlgListPagos) Apoyo.ElegirFila(f, "PkAplCxc", "42");
                else if (f is dlgPago) Apoyo.CapturarPago(f);
                else Dialogos.Cerrar(f);
            });
            Assert.False(gen.IsError, gen.GetMsgLastError());

            Assert.Equal("0", Entorno.Valor("SELECT COUNT(*) FROM cfdi WHERE uf_aplcxc = 41"));
            Assert.Equal(gen.UUIdSat, Entorno.Valor("SELECT uf_FolioSAT FROM cfdi WHERE uf_aplcxc = 42 AND uf_Tipo = 2"));
            XElement dr = Apoyo.Xml(gen.UUIdSat).Descendants(Apoyo.Pago10 + "DoctoRelacionado").Single();
            Assert.Equal("A1B2C3D4-0004-4E5F-8A9B-000000000004", (string)dr.Attribute("IdDocumento"));
            // Second installment of the invoice: 1900.00 before and 900.00 paid.
            Assert.Equal("2", (string)dr.Attribute("NumParcialidad"));
            Assert.Equal("1900.00", (string)dr.Attribute("ImpSaldoAnt"));
            Assert.Equal("900.00", (string)dr.Attribute("ImpPagado"));
        }

        [Fact]
        public void PagoSinMovimientosOCanceladoNoSeTimbra()
        {
            GenCFDI gen = Entorno.Nuevo();
            // Sale 2 has no applied movements, so the error is set and nothing is stamped.
            Dialogos.Responder(() => gen.GetDoctoPago(2), Dialogos.Cerrar);
            Assert.True(gen.IsError);
            Assert.StartsWith("No existen movimientos aplicados", gen.GetMsgLastError());

            // Choosing row 41 and then cancelling the payment dialog must report a user
            // cancellation.
            Dialogos.Responder(() => gen.GetDoctoPago(4), f =>
            {
                if (f is dlgListPagos) Apoyo.ElegirFila(f, "PkAplCxc", "41");
                else if (f is dlgPago) Dialogos.Control<Button>(f, "btnCancel").PerformClick();
                else Dialogos.Cerrar(f);
            });
            Assert.True(gen.IsError);
            Assert.Equal("Proceso cancelado por el usuario...", gen.GetMsgLastError());
            // The number of type 2 rows must still be the expected 2 after both refusals.
            Assert.Equal("2", Entorno.Valor("SELECT COUNT(*) FROM cfdi WHERE uf_Tipo = 2"));
        }

        [Fact]
        public void CancelarPagoTimbradoLoMarcaCancelado()
        {
            GenCFDI gen = Entorno.Nuevo();
            string uuid = Apoyo.TimbrarVentaConAnticipo(gen);

            bool r = false;
            // r is assigned inside the action so its value is available after Responder returns.
            var textos = Dialogos.Responder(() => r = gen.CancelarPago(3), f =>
            {
                if (f is dlgMotivoCancelacionGen) Apoyo.ElegirMotivo(f, "02");
                else Dialogos.Cerrar(f);
            });
            Assert.True(r, gen.GetMsgLastError());
            Assert.Contains("Se ha enviado la petición de cancelación correctamente.", textos);
            Assert.Equal("1", Entorno.Valor("SELECT StatusCancelacion FROM cfdi WHERE uf_FolioSAT = @p AND uf_Tipo = 2", uuid));
            // Only the payment row changes status; the rows of sale 3 stay at 0.
            Assert.Equal("0", Entorno.Valor("SELECT StatusCancelacion FROM cfdi WHERE uf_IVenta = 3"));
            // The .cancelado file for the UUID must carry motive 02 in its text.
            Assert.Contains("\"motivo\":\"02\"", File.ReadAllText(Path.Combine(Apoyo.Timbrados, uuid + ".cancelado")));
            Assert.Equal("1", gen.StatusCancelacion);
        }

        [Fact]
        public void CancelarPagoRechazadoPorElServicioRegresaFalso()
        {
            // Los pagos de la venta 8 no los timbró el sustituto: el servicio rechaza el elegido
            GenCFDI gen = Entorno.Nuevo();
            // r starts as true, so Assert.False shows that CancelarPago actually returned false.
            bool r = true;
            // The list of stamped payments appears here; its title is asserted among the collected
            // texts.
            var textos = Dialogos.Responder(() => r = gen.CancelarPago(8), f =>
            {
                if (f is dlgMotivoCancelacionGen) Apoyo.ElegirMotivo(f, "02");
                else if (f is dlgListPagosCancelacion) Apoyo.ElegirFila(f, "Id", "B1C2D3E4-0082-4F5A-9B8C-000000000082");
                else Dialogos.Cerrar(f);
            });
            Assert.False(r);
            Assert.True(gen.IsError);
            Assert.Contains("Pagos timbrados [CFDI 3.3]", textos);
            Assert.Contains("B1C2D3E4-0082-4F5A-9B8C-000000000082", gen.GetMsgLastError());
            // After a rejection StatusCancelacion stays empty, and no cfdi row of account 8 gets a
            // cancellation status.
            Assert.Equal("", gen.StatusCancelacion);
            Assert.Equal("0", Entorno.Valor("SELECT SUM(StatusCancelacion) FROM cfdi WHERE uf_IDCxC = 8"));
        }
    }

    /// <summary>
    /// Ayudas de las pruebas de pagos, correo y diálogos: respuestas a los diálogos, lectura de la
    /// base de demostración y de los CFDI timbrados.
    /// </summary>
    internal static class Apoyo
    {
        /// <summary>
        /// CFDI 3.3 namespace used to find elements in the stamped XML.
        /// </summary>
        public static readonly XNamespace Cfdi = "http://www.sat.gob.mx/cfd/3";
        /// <summary>
        /// Namespace of the payments complement, used to find Pago and DoctoRelacionado.
        /// </summary>
        public static readonly XNamespace Pago10 = "http://www.sat.gob.mx/Pagos";
        /// <summary>
        /// Read on each access, so it reflects the variable that the Entorno constructor sets.
        /// </summary>
        public static string Timbrados { get { return Environment.GetEnvironmentVariable("TIMBRADO33_DIR"); } }

        /// <summary>
        /// Timbra la venta 3 (factura y CFDI de su anticipo) y regresa el UUID del pago.
        /// </summary>
        public static string TimbrarVentaConAnticipo(GenCFDI gen)
        {
            // Any form other than dlgPago, such as a message box, is closed with OK.
            Dialogos.Responder(() => gen.GetDoctoVenta(3), f =>
            {
                if (f is dlgPago) CapturarPago(f);
                else Dialogos.Cerrar(f);
            });
            // Fails the calling test right here if stamping set an error.
            Assert.False(gen.IsError, gen.GetMsgLastError());
            return gen.UUIdSat;
        }

        /// <summary>
        /// Contesta el diálogo del pago: transferencia, MXN, lugar de expedición 06000 y Aceptar.
        /// </summary>
        public static void CapturarPago(Form f)
        {
            ComboBox forma = Dialogos.Control<ComboBox>(f, "cboFormaPago");
            // First throws if no item has value 03.
            forma.SelectedItem = forma.Items.Cast<CboItm>().First(i => i.Value == "03");
            Dialogos.Control<ComboBox>(f, "cboMoneda").Text = "MXN";
            Dialogos.Control<TextBox>(f, "txtDomExp").Text = "06000";
            Dialogos.Control<Button>(f, "btnAceptar").PerformClick();
        }

        /// <summary>
        /// Elige en la lista de un diálogo la fila cuya columna tiene el valor dado y pulsa Aceptar.
        /// </summary>
        public static void ElegirFila(Form f, string columna, string valor)
        {
            DataGridView g = Dialogos.Control<DataGridView>(f, "dgvData");
            // Selection is cleared first so only the matching row ends up selected; First throws
            // if no row matches.
            g.ClearSelection();
            g.Rows.Cast<DataGridViewRow>().First(x => Convert.ToString(x.Cells[columna].Value) == valor).Selected = true;
            Dialogos.Control<Button>(f, "btnAceptar").PerformClick();
        }

        /// <summary>
        /// Elige el motivo de cancelación por su clave y pulsa Aceptar.
        /// </summary>
        public static void ElegirMotivo(Form f, string clave)
        {
            ComboBox m = Dialogos.Control<ComboBox>(f, "cbxMotivos");
            // The motive items are MotivoCancelacion objects matched by clave.
            m.SelectedItem = m.Items.Cast<MotivoCancelacion>().First(x => x.clave == clave);
            Dialogos.Control<Button>(f, "btnMotivoAceptar").PerformClick();
        }

        /// <summary>
        /// El comprobante timbrado que guardó el sustituto de timbrado.
        /// </summary>
        public static XElement Xml(string uuid)
        {
            // Returns the root element of the file named after the UUID.
            return XDocument.Load(Path.Combine(Timbrados, uuid + ".xml")).Root;
        }

    }
}
