/*
 * Tests cancelling a sale's CFDI through GenCFDI.CancelarVta, driving the cancellation-reason
 * dialog with Dialogos.Responder and then reading the cfdi and venta rows back with Entorno.Valor.
 * The successful case first stamps sale 1 and follows the request to its receipt file in
 * TIMBRADO33_DIR. The other cases are refusals: an already cancelled sale, a sale with a current
 * payment, reason index 0 with no replacement folio, and a rejection by the service. In every
 * refusal StatusCancelacion must stay "0".
 */
using System;
using System.IO;
using System.Windows.Forms;
using talnoza.genCFDI33;
using Xunit;

namespace tests
{
    /// <summary>
    /// Cancelación del CFDI de una venta con el diálogo de motivo.
    /// </summary>
    [Collection("bd")]
    public class CancelacionTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so the reload runs before every test; the
        /// "bd" collection keeps these tests from running in parallel with the other classes that
        /// share the database.
        /// </summary>
        public CancelacionTests() { Entorno.Recargar(); }

        /// <summary>
        /// Elige el motivo en el diálogo y lo acepta; cierra los cuadros de mensaje.
        /// </summary>
        private static Action<Form> Motivo(int indice)
        {
            // The handler is called for each form that appears. Only the reason dialog has an
            // entry picked and accepted; any other form, such as a message box, is closed so the
            // flow can go on.
            return f =>
            {
                if (f is dlgMotivoCancelacionGen)
                {
                    // Index 1 is the entry that the first test finds sent as "02"; index 0 is the
                    // one that needs a replacement folio.
                    Dialogos.Control<ComboBox>(f, "cbxMotivos").SelectedIndex = indice;
                    Dialogos.Control<Button>(f, "btnMotivoAceptar").PerformClick();
                }
                else Dialogos.Cerrar(f);
            };
        }

        [Fact]
        public void CancelarVentaTimbradaConMotivo02()
        {
            GenCFDI gen = Entorno.Nuevo();
            gen.GetDoctoVenta(1);
            Assert.False(gen.IsError, gen.GetMsgLastError());
            // Kept now because the cfdi row and the receipt file are both keyed by this UUID.
            string uuid = gen.UUIdSat;
            bool r = false;
            // CancelarVta's result is kept by assigning r inside the lambda; textos holds the
            // dialog title followed by the confirmation message.
            var textos = Dialogos.Responder(() => r = gen.CancelarVta(1), Motivo(1));
            Assert.True(r, gen.GetMsgLastError());
            Assert.Equal(new[] { "Motivo de cancelación", "Se ha enviado la petición de cancelación correctamente." }, textos);
            Assert.Equal("1", Entorno.Valor("SELECT StatusCancelacion FROM cfdi WHERE uf_FolioSAT = @p", uuid));
            Assert.NotNull(Entorno.Valor("SELECT FechaCancelacion FROM cfdi WHERE uf_FolioSAT = @p", uuid));
            Assert.Equal("False", Entorno.Valor("SELECT Timbrado FROM venta WHERE Sys_PK = @p", 1));
            // El sustituto del servicio (FXCA316x) recibió la petición con el motivo 02
            string acuse = Path.Combine(Environment.GetEnvironmentVariable("TIMBRADO33_DIR"), uuid + ".cancelado");
            Assert.Contains("\"motivo\":\"02\"", File.ReadAllText(acuse));
        }

        [Fact]
        public void NoSeCancelaUnaVentaYaCanceladaOConPagoVigente()
        {
            GenCFDI gen = Entorno.Nuevo();
            // Sale 7 is refused before any form opens and reports only through the last error;
            // sale 8 shows exactly one message box about its payment.
            var textos = Dialogos.Responder(() => Assert.False(gen.CancelarVta(7)), Dialogos.Cerrar);
            Assert.Empty(textos);
            Assert.Equal("El documento ya se encuentra cancelado.", gen.GetMsgLastError());
            textos = Dialogos.Responder(() => Assert.False(gen.CancelarVta(8)), Dialogos.Cerrar);
            Assert.Equal(new[] { "El documento cuenta con al menos un pago vigente" }, textos);
            Assert.Equal("0", Entorno.Valor("SELECT StatusCancelacion FROM cfdi WHERE uf_IVenta = @p AND uf_Tipo = 3", 8));
        }

        [Fact]
        public void Motivo01SinFolioDeSustitucionNoSeAcepta()
        {
            GenCFDI gen = Entorno.Nuevo();
            bool r = true, abierto = false;
            var textos = Dialogos.Responder(() => r = gen.CancelarVta(6), f =>
            {
                // Other forms are dismissed at once.
                if (!(f is dlgMotivoCancelacionGen)) { Dialogos.Cerrar(f); return; }
                // Fuera del temporizador, para que éste conteste el cuadro de mensaje que abre Aceptar
                f.BeginInvoke(new Action(() =>
                {
                    // Accepting with index 0 and an empty folio must leave the dialog open; this
                    // is recorded in abierto before btnCancelar closes it and CancelarVta returns
                    // false.
                    Motivo(0)(f);
                    abierto = f.Visible;
                    Dialogos.Control<Button>(f, "btnCancelar").PerformClick();
                }));
            });
            Assert.False(r);
            Assert.True(abierto);
            Assert.Equal(new[] { "Motivo de cancelación", "El campo Folio de sustitución es requerido" }, textos);
            Assert.Equal("0", Entorno.Valor("SELECT StatusCancelacion FROM cfdi WHERE uf_IVenta = @p AND uf_Tipo = 3", 6));
        }

        [Fact]
        public void CancelacionRechazadaPorElServicioNoMarcaLaVenta()
        {
            // El CFDI de la venta 6 no lo timbró el sustituto: el servicio lo rechaza
            GenCFDI gen = Entorno.Nuevo();
            bool r = true;
            // Sale 6 gets past the dialog, but the service refuses it; its 404 status must appear
            // in the last error text.
            var textos = Dialogos.Responder(() => r = gen.CancelarVta(6), Motivo(1));
            Assert.False(r);
            Assert.True(gen.IsError);
            Assert.Contains("404", gen.GetMsgLastError());
            Assert.Equal(new[] { "Motivo de cancelación" }, textos);
            Assert.Equal("0", Entorno.Valor("SELECT StatusCancelacion FROM cfdi WHERE uf_IVenta = @p AND uf_Tipo = 3", 6));
        }
    }
}
