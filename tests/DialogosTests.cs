/*
 * Drives the additional-attributes dialog that GetDoctoVenta opens when ShowDlgFormaPagoUsoCfdi is
 * true, then checks the related invoices and relation type in the stamped XML. Dialogos.Responder
 * passes each newly visible form to the lambda. Forms other than dlgAttributesAdd are closed with
 * OK. The dialog's own steps are queued with BeginInvoke. The message texts collected during the
 * call are asserted after GetDoctoVenta returns.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using talnoza.genCFDI33;
using Xunit;

namespace tests
{
    /// <summary>
    /// Diálogo de atributos adicionales (dlgAttributesAdd): su icono y la relación de facturas de
    /// una nota de crédito.
    /// </summary>
    [Collection("bd")]
    public class DialogosTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so the demo database is reloaded before each
        /// one and sale numbers such as 5 and 1 always start from the same data.
        /// </summary>
        public DialogosTests() { Entorno.Recargar(); }

        [Fact]
        public void DialogoDeAtributosCargaSuIcono()
        {
            Assert.NotNull(talnoza.genCFDI33.Properties.Resources.CFDI2);
            // Checks the icon on a newly constructed dialog without showing it.
            using (var d = new dlgAttributesAdd()) Assert.NotNull(d.Icon);
        }

        [Fact]
        public void NotaDeCreditoRelacionaLasFacturasBuscadas()
        {
            GenCFDI gen = Entorno.Nuevo();
            gen.ShowDlgFormaPagoUsoCfdi = true;
            int porFechas = 0, porReferencia = 0;
            // Responder returns the text of every form it saw, in order, including the message
            // boxes that each search opens.
            var textos = Dialogos.Responder(() => gen.GetDoctoVenta(5), f =>
            {
                if (!(f is dlgAttributesAdd)) { Dialogos.Cerrar(f); return; }
                // Los pasos van en la cola de mensajes del diálogo, para que el temporizador
                // cierre los cuadros de mensaje que abre cada búsqueda.
                f.BeginInvoke((Action)(() =>
                {
                    ComboBox facturas = Dialogos.Control<ComboBox>(f, "cboFacRel");
                    Dialogos.Control<TabControl>(f, "tabControl1").SelectedIndex = 1;
                    // Facturas del cliente 1 de los últimos 20 días: ventas 4 y 6
                    Dialogos.Control<DateTimePicker>(f, "dtIni").Value = DateTime.Today.AddDays(-20);
                    Dialogos.Control<DateTimePicker>(f, "dtFin").Value = DateTime.Today;
                    Dialogos.Control<Button>(f, "btnApli").PerformClick();
                    // The count is read right after the date search, before the reference search
                    // refills the same combo; the test expects 2.
                    porFechas = facturas.Items.Count;
                    // Picks the item whose value ends in 0006, one of the two found by date, and
                    // adds it to the relation list.
                    facturas.SelectedItem = facturas.Items.Cast<CboItm>().First(i => i.Value.EndsWith("0006"));
                    Dialogos.Control<Button>(f, "btn_agregarcmb").PerformClick();
                    // Los espacios de la referencia son comodines
                    Dialogos.Control<TextBox>(f, "txtRef").Text = "VTA 08";
                    Dialogos.Control<Button>(f, "btnFind").PerformClick();
                    // The reference search replaces the combo's items, so with one match, index 0
                    // is that invoice.
                    porReferencia = facturas.Items.Count;
                    facturas.SelectedIndex = 0;
                    Dialogos.Control<Button>(f, "btn_agregarcmb").PerformClick();
                    ComboBox tipo = Dialogos.Control<ComboBox>(f, "cboTRel");
                    // Relation type 03 is chosen here and later asserted as TipoRelacion.
                    tipo.SelectedItem = tipo.Items.Cast<CboItm>().First(i => i.Value == "03");
                    // Sin concepto Aceptar se rechaza; el segundo Aceptar no repite las facturas
                    TextBox concepto = Dialogos.Control<TextBox>(f, "txtDesNC");
                    // The concept is saved so it can be restored after the empty-concept attempt.
                    string texto = concepto.Text;
                    concepto.Text = "";
                    // This click, with an empty concept, raises the message asserted below and
                    // leaves the dialog open for the second click.
                    Dialogos.Control<Button>(f, "btnAceptar").PerformClick();
                    concepto.Text = texto;
                    Dialogos.Control<Button>(f, "btnAceptar").PerformClick();
                }));
            });
            Assert.False(gen.IsError, gen.GetMsgLastError());
            Assert.Equal(2, porFechas);
            Assert.Equal(1, porReferencia);
            Assert.Contains("Se encontraron 2 coincidencias.", textos);
            Assert.Contains("Se encontraron 1 coincidencias.", textos);
            Assert.Contains("Es necesario indique el concepto de la nota de crédito.", textos);

            XElement c = Apoyo.Xml(gen.UUIdSat);
            Assert.Equal("E", (string)c.Attribute("TipoDeComprobante"));
            XElement rel = c.Element(Apoyo.Cfdi + "CfdiRelacionados");
            Assert.Equal("03", (string)rel.Attribute("TipoRelacion"));
            // Sequence comparison: the date-search pick was added before the reference pick, so
            // the order of CfdiRelacionado elements matters.
            Assert.Equal(new[] { "A1B2C3D4-0006-4E5F-8A9B-000000000006", "A1B2C3D4-0008-4E5F-8A9B-000000000008" },
                rel.Elements(Apoyo.Cfdi + "CfdiRelacionado").Select(e => (string)e.Attribute("UUID")));
        }

        [Fact]
        public void VentaRelacionaUnUuidConElTipoElegido()
        {
            GenCFDI gen = Entorno.Nuevo();
            gen.ShowDlgFormaPagoUsoCfdi = true;
            // The same UUID is typed into the dialog and expected as the only related UUID.
            const string uuid = "A1B2C3D4-0006-4E5F-8A9B-000000000006";
            var textos = Dialogos.Responder(() => gen.GetDoctoVenta(1), f =>
            {
                if (!(f is dlgAttributesAdd)) { Dialogos.Cerrar(f); return; }
                f.BeginInvoke((Action)(() =>
                {
                    Dialogos.Control<TabControl>(f, "tabControl1").SelectedIndex = 1;
                    Dialogos.Control<TextBox>(f, "txtUUIDRel").Text = uuid;
                    Dialogos.Control<Button>(f, "btnAddUUID").PerformClick();
                    // Un tipo escrito a mano no es uno de la lista: Aceptar lo pide
                    ComboBox tipo = Dialogos.Control<ComboBox>(f, "cboTipoRel");
                    // Clearing the selection leaves only typed text, so Aceptar should refuse it
                    // with the message asserted below.
                    tipo.SelectedIndex = -1;
                    tipo.Text = "99";
                    // The finally block chooses type 04 and presses Aceptar even if the first
                    // click throws, so GetDoctoVenta is not left waiting on an open modal dialog.
                    try { Dialogos.Control<Button>(f, "btnAceptar").PerformClick(); }
                    finally
                    {
                        tipo.SelectedItem = tipo.Items.Cast<CboItm>().First(i => i.Value == "04");
                        Dialogos.Control<Button>(f, "btnAceptar").PerformClick();
                    }
                }));
            });
            Assert.False(gen.IsError, gen.GetMsgLastError());
            Assert.Contains("Es necesario seleccione el tipo de relación.", textos);
            XElement rel = Apoyo.Xml(gen.UUIdSat).Element(Apoyo.Cfdi + "CfdiRelacionados");
            Assert.Equal("04", (string)rel.Attribute("TipoRelacion"));
            Assert.Equal(new[] { uuid }, rel.Elements(Apoyo.Cfdi + "CfdiRelacionado").Select(e => (string)e.Attribute("UUID")));
        }
    }
}
