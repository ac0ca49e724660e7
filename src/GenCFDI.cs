/*
 * Builds, seals, stamps, stores, cancels, downloads, prints and mails Mexican CFDI 3.3 electronic
 * vouchers for sales, credit notes, global invoices and payment receipts. All data comes through
 * keyed queries on the shared Utils data layer, and settings come from GetVariable. Each
 * generating method fills the shared DoctoCFDI and Certificado fields from query rows and dialogs,
 * seals the document through the SAT original-string XSLT, fetches the stamping account, calls
 * Timbrar and then SaveInfoXmlTimbrado. So sealing must follow the last change to the document,
 * and saving must follow a successful stamp. The generating, stamping, download and cancellation
 * methods catch their own exceptions and record them in pIsError and pLastError, which callers
 * read through IsError, LastError or GetMsgLastError; inner steps report the same way, so each
 * caller tests pIsError after them. Files live in the folder given by PathCfdiExplorer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Data;
using System.Xml.Schema;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.IO;
using System.Net.Security;
using System.Net;
using System.Net.Cache;
using talnoza.Data.DataAccess;
using talnoza.cfdi.v33;
using talnoza.cfdi.v33.complementos;
using System.Net.Mail;
using System.Diagnostics;

namespace talnoza.genCFDI33
{
    /// <summary>
    /// One instance carries the state of one document at a time. DoctoCFDI, Certificado, Params,
    /// the stamp ids, the decimal counts and the error flags are overwritten by each call, so calls
    /// on the same instance must not overlap and each result must be read before the next call.
    /// </summary>
    public class GenCFDI: IGenCFDI
    {
        /// <summary>
        /// El valor de esta bandera se utiliza para saber si ejecuta el dialogo que solicita el regimen fiscal de la empresa
        /// y el uso de CFDI del cliente
        /// </summary>
        internal static bool PedirAtributosAdicionales;
        /// <summary>
        /// Ruta del XSLT de la cadena original del CFDI
        /// </summary>
        public string PathXsltCadOriCfdi;
        /// <summary>
        /// Nombre de la conexión a la base de datos
        /// </summary>
        public string CnnQName;
        /// <summary>
        /// Capturing a payment is not offered here. The call only stores a NotSupportedException in
        /// LastError, sets IsError and returns null, so callers must test IsError or the null
        /// result.
        /// </summary>
        public InfoPago Capturar()
        {
            pIsError = true;
            pLastError = new NotSupportedException();
            return null;
        }
        /// <summary>
        /// Editing a payment is unsupported in the same way: the given InfoPago is not touched, the
        /// error flag is set and null comes back.
        /// </summary>
        public InfoPago Editar(InfoPago pInfoPago)
        {
            pIsError = true;
            pLastError = new NotSupportedException();
            return null;
        }
        /// <summary>
        /// Produces the CFDI of a sale paid in full. CfdiLoadVtaBase fills DoctoCFDI and
        /// Certificado, the payment method becomes PUE, and the document is sealed, stamped and
        /// recorded against the sale. CfdiLoadVtaBase and Timbrar report failure through pIsError
        /// instead of throwing, so the two checks below are what stop the flow; an exception from
        /// sealing or from GetCtaCtiAndPassword lands in the catch.
        /// </summary>
        public void CfdiContado(int PkDocumento)
        {
            try
            {
                // The flag is reset first so a failure left by an earlier call on this instance
                // does not stop this one at the check below.
                pIsError = false;
                //Cargar la venta base
                CfdiLoadVtaBase(PkDocumento);
                if (pIsError) return;
                //La venta es de contado
                DoctoCFDI.metodoDePago = "PUE";
                //sellar la cadena original
                talnoza.cfdi.v33.CFDI.SAT_XSLT_Path = "cadenaoriginal_3_3.xslt";
                // The static XSLT path must be set before sellarEmisor, which computes the seal
                // over the original string that transform yields. Sealing has to come after every
                // change to DoctoCFDI, including the payment method set just above, because a
                // later change would no longer match the seal.
                talnoza.cfdi.v33.CFDI.sellarEmisor(Certificado, DoctoCFDI,talnoza.cfdi.v33.CFDI.OriginalStringsGeneratingMethod.UsingXSLT);
                //Asignación de Cuenta de Timbrado
                GetCtaCtiAndPassword();
                //Timbrar
                IsTimbrado = false;
                // IsTimbrado is cleared before the call and set only after Timbrar leaves pIsError
                // false, so a failed stamp leaves it false and skips SaveInfoXmlTimbrado.
                Timbrar(CtaTimbrado, PwdCtaTimbrado, DoctoCFDI.XML());
                if (pIsError) return;
                IsTimbrado = true;
                //Guardar la informacion del papel fondo digital
                SaveInfoXmlTimbrado(PkVta: PkDocumento);
            }
            catch (Exception ex)
            {
                pIsError = true;
                pLastError = ex;
            }
        }
        /// <summary>
        /// Credit-sale CFDIs are not produced by this method; it only flags a
        /// NotSupportedException. GetDoctoVenta sends sales with pending balances to
        /// CfdiParcialidades instead.
        /// </summary>
        public void CfdiCredito(int PkDocumento)
        {
            pIsError = true;
            pLastError = new NotSupportedException();
        }
        /// <summary>
        /// Builds and stamps a payment receipt (type P) with a payment complement for one payment
        /// applied to a sold document. The first query returns the applied payments for
        /// PkDocumento. When several come back, the user picks one and the others are removed, so
        /// from then on row 0 is always the chosen payment. Its invoice data goes into a CFDIPago
        /// inside pInfoPago, and dlgPago lets the user complete the payment data. Then the
        /// complement, emitter, receiver and a zero-value concept are set before sealing, stamping
        /// and saving against the receivable and the application.
        /// </summary>
        public void CfdiPago(int PkDocumento, InfoPago pInfoPago)
        {
            DataTable dt = null;
            try
            {
                pIsError = false;
                // The wait cursor started here is released in the finally block on every path,
                // including a cancel in one of the dialogs.
                Utils.WaitCursorInitialize();
                //Conectarse a la base de datos
                Utils.Conectar(CnnQName);
                // A null pInfoPago is replaced so the dialog and the complement always have an
                // object to fill.
                if (pInfoPago == null) pInfoPago = new InfoPago();
                //Nuevo documento fiscal
                DoctoCFDI = FactoryCFDI();
                //Nuevo certificado del CFDI
                Certificado = new talnoza.cfdi.v33.infoCer();
                //Parametros temporales
                Params = new Parameters();
                //Valores temporales de memoria
                Utils.ValuesTemp = new Dictionary<string, object>();
                // sys_pk and PkAplCxc are taken from the chosen row and are the keys under which
                // SaveInfoXmlTimbrado stores the payment stamp.
                int sys_pk = 0;
                int PkAplCxc = 0;
                Params.add("pk", PkDocumento);
                dt = Utils.QueryData.datatable("A7DE6AF118DE4676B3537ACA870E4E03", Params) as DataTable;
                if (dt == null) throw Utils.AccessDataError;
                if (dt != null)
                {
                    // An empty result falls out of both ifs to the exception at the end of the
                    // try, which reports that no applied movements exist.
                    if (dt.Rows.Count > 0)
                    {
                        if (dt.Rows.Count > 1)
                        {
                            // The dialog shows the whole table; after it closes, dlg.RowSelId is
                            // compared with each row's PkAplCxc to keep the chosen payment.
                            using (dlgListPagos dlg = new dlgListPagos())
                            {
                                dlg.dgvData.DataSource = dt;
                                // These columns hold keys, certificate file paths, the encrypted
                                // key password and the balances read below. They are hidden in the
                                // grid but stay in the table so row 0 can still be read after the
                                // dialog.
                                string[] SkipColumns = { "sys_pk", "pkaplcxc", "pkcte", "numcer", "filecer", "filekey", "filepfx", "pwdkey", "serie", "folio", "docapli", "impsaldoant", "impsaldoinsoluto", "moneda", "tipocambio" };
                                foreach (DataGridViewColumn Col in dlg.dgvData.Columns)
                                {
                                    if (SkipColumns.Contains(Col.Name.ToLower())) Col.Visible = false;
                                }
                                if (dlg.ShowDialog() == DialogResult.Cancel)
                                    throw new Exception("Proceso cancelado por el usuario...");
                                //Eliminar los registros diferentes a los seleccionados
                                for (int reg = dt.Rows.Count - 1; reg >= 0; reg--)
                                {
                                    // Walking backwards lets RemoveAt run without skipping rows,
                                    // and only the row whose PkAplCxc equals dlg.RowSelId
                                    // survives. If no row matches, the table ends up empty and
                                    // reading row 0 below throws, which the outer catch records.
                                    if (Convert.ToInt32(dt.Rows[reg]["PkAplCxc"]) == dlg.RowSelId)
                                        continue;
                                    dt.Rows.RemoveAt(reg);
                                }
                            }
                        }
                        //Capturar la informacion del complemento del documento fiscal
                        using (dlgPago dlgP = new dlgPago())
                        {
                            dlgP.MyPago = pInfoPago;
                            // The dialog already holds this same InfoPago object, so the amount
                            // and operation number set here are what it shows once Init runs.
                            pInfoPago.Monto = Convert.ToDecimal(dt.Rows[0]["Pago"]);
                            pInfoPago.NumOperacion = dt.Rows[0]["AplicadoA"].ToString();
                            sys_pk = Convert.ToInt32(dt.Rows[0]["sys_pk"]);
                            PkAplCxc = Convert.ToInt32(dt.Rows[0]["PkAplCxc"]);
                            CFDIPago oPg = new CFDIPago();
                            oPg.UUID = dt.Rows[0]["FolSat"].ToString();
                            oPg.Serie = dt.Rows[0]["Serie"].ToString();
                            oPg.Folio = dt.Rows[0]["Folio"].ToString();
                            oPg.Moneda = dt.Rows[0]["Moneda"].ToString();
                            // The currency of the related invoice fixes how many decimals its
                            // balances keep. Moneda.Validar throws for a code it does not know,
                            // and then two decimals are used; a currency with 0 decimals would
                            // turn a balance of 1234.56 into 1235.
                            try
                            {
                                //Se valida que este documentado la moneda como ISO
                                talnoza.cfdi.v33.cat.Moneda Mon = talnoza.cfdi.v33.cat.Moneda.Validar(oPg.Moneda);
                                CanDecRoundMoneda = Mon.Decimales;
                            }
                            catch
                            {
                                CanDecRoundMoneda = 2;
                            }
                            // The exchange rate is read through its text form, so
                            // Convert.ToDecimal parses it with the current culture.
                            oPg.TipoCambio = Convert.ToDecimal(dt.Rows[0]["TipoCambio"].ToString());
                            // The related invoice is recorded as paid in parts (PPD), the case a
                            // payment complement documents.
                            oPg.MetodoPago = "PPD";
                            oPg.NumeroParcialidad = Convert.ToInt32(dt.Rows[0]["NumParcialidad"]);
                            // Balances are rounded to the invoice currency's decimals. With two
                            // decimals, 1500.005 becomes 1500.00, because Math.Round on a decimal
                            // rounds a midpoint to the even digit by default.
                            oPg.SaldoAnterior = Math.Round(Convert.ToDecimal(dt.Rows[0]["ImpSaldoAnt"]), CanDecRoundMoneda);
                            oPg.ImportePagado = Math.Round(Convert.ToDecimal(dt.Rows[0]["Pago"]), CanDecRoundMoneda);
                            oPg.SaldoActual = Math.Round(Convert.ToDecimal(dt.Rows[0]["ImpSaldoInsoluto"]), CanDecRoundMoneda);
                            // The list is cleared and gets exactly one entry, so every later
                            // ListaCFDIS[0] refers to this invoice.
                            pInfoPago.ListaCFDIS.Clear();
                            pInfoPago.ListaCFDIS.Add(oPg);

                            //activar la grafica del dialogo
                            dlgP.Init();
                            //Mostrar el dialogo
                            if (dlgP.ShowDialog() == DialogResult.Cancel)
                                throw new Exception("Proceso cancelado por el usuario...");
                        }
                        //Cargar los certificados de timbrado, archivos y valorespermitidos
                        Certificado.Password = DecryptPWD(dt.Rows[0]["PwdKey"].ToString());
                        // The password must be set before Load, which opens the certificate and
                        // key files named in the row with it.
                        Certificado.Load(dt.Rows[0]["FileCer"].ToString(), dt.Rows[0]["FileKey"].ToString());
                        // The certificate goes into the document as Base64 text of its bytes, next
                        // to its serial number.
                        DoctoCFDI.certificado = System.Convert.ToBase64String(Certificado.Certificado);
                        DoctoCFDI.NoCertificado = Certificado.NumeroCertificado;

                        // uf_CFDIInfo comes from the same row as the certificate and is stored
                        // with the stamp record by SaveInfoXmlTimbrado.
                        uf_CFDIInfo = Convert.ToInt32(dt.Rows[0]["uf_CFDIInfo"]);
                        DoctoCFDI.Serie = dt.Rows[0]["Serie"].ToString();
                        DoctoCFDI.Folio = dt.Rows[0]["Folio"].ToString();
                        // The receipt is dated at generation time; the payment's own date goes
                        // into the complement below.
                        DoctoCFDI.Fecha = DateTime.Now;
                        // Zero subtotal and total, currency XXX and the single zero-value concept
                        // below are the fixed header values of a CFDI 3.3 payment receipt. The
                        // money is described only inside the complement.
                        DoctoCFDI.subTotal = decimal.Zero;
                        DoctoCFDI.Moneda = "XXX";
                        DoctoCFDI.total = 0m;

                        DoctoCFDI.tipoDeComprobante = TipoDeComprobante.P;
                        // The place of issue comes only from pInfoPago.DomExp, as filled by the
                        // payment dialog or the caller; nothing else in this method sets it.
                        DoctoCFDI.LugarExpedicion = pInfoPago.DomExp;

                        DateTime fec;
                        fec = Convert.ToDateTime(dt.Rows[0]["Fecha"]);
                        // Twelve hours are added to the payment row's date, so a date stored at
                        // midnight becomes noon of the same day. The value is kept as text and
                        // parsed back just below with the current culture.
                        pInfoPago.FechaPago = fec.AddHours(12).ToString();
                        //Crear e instanciar el complemento para pagos
                        talnoza.cfdi.v33.complementos.complementoPago Complem;
                        Complem = new talnoza.cfdi.v33.complementos.complementoPago();
                        //Cargar las propiedades de los pagos
                        Complem.ElementPago.FechaPago = Convert.ToDateTime(pInfoPago.FechaPago);
                        // Form of payment, currency and exchange rate come from pInfoPago as left
                        // by the dialog. Monto is the payment amount read from the row, rounded to
                        // the invoice currency's decimals.
                        Complem.ElementPago.FormaDePagoP = pInfoPago.FormaDePagoP;
                        Complem.ElementPago.MonedaP = pInfoPago.MonedaP;
                        //La moneda debe Ser Compatible con el id_moneda del Catalogo del SAT
                        if (pInfoPago.MonedaP.ToUpper() != "MXN") Complem.ElementPago.TipoCambioP = Math.Round(pInfoPago.TipoCambioP, 6);
                        Complem.ElementPago.Monto = Math.Round(pInfoPago.Monto, CanDecRoundMoneda);
                        //Campos opcionales para el cfdi de pagos
                        if (!string.IsNullOrEmpty(pInfoPago.NumOperacion)) Complem.ElementPago.NumOperacion = pInfoPago.NumOperacion;
                        if (!string.IsNullOrEmpty(pInfoPago.RfcEmisorCtaOrd)) Complem.ElementPago.RfcEmisorCtaOrd = pInfoPago.RfcEmisorCtaOrd;
                        if (!string.IsNullOrEmpty(pInfoPago.NomBancoOrdExt)) Complem.ElementPago.NomBancoOrdExt = pInfoPago.NomBancoOrdExt;
                        if (!string.IsNullOrEmpty(pInfoPago.CtaOrdenante)) Complem.ElementPago.CtaOrdenante = pInfoPago.CtaOrdenante;
                        if (!string.IsNullOrEmpty(pInfoPago.RfcEmisorCtaBen)) Complem.ElementPago.RfcEmisorCtaBen = pInfoPago.RfcEmisorCtaBen;
                        if (!string.IsNullOrEmpty(pInfoPago.CtaBeneficiario)) Complem.ElementPago.CtaBeneficiario = pInfoPago.CtaBeneficiario;
                        if (!string.IsNullOrEmpty(pInfoPago.TipoCadPago)) Complem.ElementPago.TipoCadPago = pInfoPago.TipoCadPago;
                        if (!string.IsNullOrEmpty(pInfoPago.CertPago)) Complem.ElementPago.CertPago = pInfoPago.CertPago;
                        if (!string.IsNullOrEmpty(pInfoPago.CadPago)) Complem.ElementPago.CadPago = pInfoPago.CadPago;
                        if (!string.IsNullOrEmpty(pInfoPago.SelloPago)) Complem.ElementPago.SelloPago = pInfoPago.SelloPago;

                        //Crear el nodo de DoctosRelacionados
                        talnoza.cfdi.v33.complementos.complementoPago.DoctoRelacionado oDr;
                        oDr = new talnoza.cfdi.v33.complementos.complementoPago.DoctoRelacionado();
                        // The related-document node repeats the invoice held in ListaCFDIS[0]:
                        // UUID, serie, folio, currency, payment method, installment number, and
                        // the balances before, paid and after, each rounded to the invoice
                        // currency's decimals.
                        oDr.IdDocumento = pInfoPago.ListaCFDIS[0].UUID;
                        oDr.Serie = pInfoPago.ListaCFDIS[0].Serie;
                        oDr.Folio = pInfoPago.ListaCFDIS[0].Folio;
                        oDr.MonedaDR = pInfoPago.ListaCFDIS[0].Moneda;
                        //La moneda de los documentos relacionados debe Ser Compatible con el id_moneda del Catalogo del SAT
                        //Si es diferente a MXN guarda tipo de cambio
                        if (oDr.MonedaDR.ToUpper() != "MXN") oDr.TipoCambioDR = pInfoPago.ListaCFDIS[0].TipoCambio;
                        oDr.MetodoDePagoDR = pInfoPago.ListaCFDIS[0].MetodoPago;
                        oDr.NumParcialidad = pInfoPago.ListaCFDIS[0].NumeroParcialidad;
                        oDr.ImpSaldoAnt = Math.Round(pInfoPago.ListaCFDIS[0].SaldoAnterior, CanDecRoundMoneda);
                        oDr.ImpPagado = Math.Round(pInfoPago.ListaCFDIS[0].ImportePagado, CanDecRoundMoneda);
                        oDr.ImpSaldoInsoluto = Math.Round(pInfoPago.ListaCFDIS[0].SaldoActual, CanDecRoundMoneda);

                        //Agregar el Nodo al complemento
                        Complem.ElementPago.Childs.Clear();
                        Complem.ElementPago.Childs.Add("DoctoRelacionado", oDr);

                        //Cargar el complemento al DOCFiscal
                        DoctoCFDI.VaciarComplemento();
                        DoctoCFDI.AgregarComplemento(Complem);

                        //Cargar informacion del emisor
                        dt = Utils.QueryData.datatable("CFE40086152842068063F4D17577146B", null) as DataTable;
                        if (dt == null) throw Utils.AccessDataError;
                        if (dt.Rows.Count == 0) throw new Exception("No se encontró información relacionado con el emisor.");
                        DoctoCFDI.Emisor.Nombre = dt.Rows[0]["Emisor"].ToString();
                        DoctoCFDI.Emisor.Rfc = dt.Rows[0]["Rfc"].ToString();
                        string c = dt.Rows[0]["Regimen"].ToString();
                        DoctoCFDI.Emisor.RegimenFiscal = c;
                        // ufEmisor keeps the RFC for SaveInfoXmlTimbrado and for the RfcEmisor
                        // property.
                        ufEmisor = DoctoCFDI.Emisor.Rfc;

                        // The shared Params bag is cleared and refilled so the receiver query gets
                        // only the document key.
                        Params.clear();
                        Params.add("pk", PkDocumento);
                        //Cargar la información del receptor
                        dt = Utils.QueryData.datatable("CD4BE2F212354C23A0EF86329A253CCE", Params) as DataTable;
                        if (dt == null) throw Utils.AccessDataError;
                        if (dt.Rows.Count == 0) throw new Exception("No se encontró información relacionado con el receptor");
                        DoctoCFDI.Receptor.nombre = dt.Rows[0]["Nombre"].ToString();
                        c = dt.Rows[0]["Rfc"].ToString();
                        DoctoCFDI.Receptor.rfc = c;
                        // The generic foreign RFC makes the receiver a foreign resident, so its
                        // tax residence and foreign tax id are copied; the tax id is read from the
                        // Curp column.
                        if (c.ToUpper() == "XEXX010101000")
                        {
                            c = dt.Rows[0]["ResidenciaFiscal"].ToString();
                            DoctoCFDI.Receptor.ResidenciaFiscal = c;
                            DoctoCFDI.Receptor.NumRegIdTrib = dt.Rows[0]["Curp"].ToString();
                        }
                        c = dt.Rows[0]["UsoCFDI"].ToString();
                        DoctoCFDI.Receptor.UsoCFDI = c;

                        //Cargar los conceptos del documento
                        Concepto oConcepto = new talnoza.cfdi.v33.Concepto();

                        //Atributos básicos para el concepto
                        oConcepto.ClaveProdServ = "84111506";
                        // The concept is fixed: quantity 1, unit ACT, description Pago, and zero
                        // unit value and amount, so it adds nothing to the zero totals.
                        oConcepto.cantidad = 1m;
                        oConcepto.ClaveUnidad = "ACT";
                        oConcepto.descripcion = "Pago";
                        oConcepto.valorUnitario = 0m;
                        oConcepto.importe = 0m;

                        //Agregar el concepto al CFDI
                        DoctoCFDI.AgregarConcepto(oConcepto);

                        //sellar la cadena original
                        talnoza.cfdi.v33.CFDI.SAT_XSLT_Path = "cadenaoriginal_3_3.xslt";
                        // Sealing happens only now, after the complement, emitter, receiver and
                        // concept are all in place.
                        talnoza.cfdi.v33.CFDI.sellarEmisor(Certificado, DoctoCFDI, talnoza.cfdi.v33.CFDI.OriginalStringsGeneratingMethod.UsingXSLT);

                        //Asignación de Cuenta de Timbrado
                        GetCtaCtiAndPassword();

                        //Timbrar
                        IsTimbrado = false;
                        Timbrar(CtaTimbrado, PwdCtaTimbrado, DoctoCFDI.XML());
                        if (pIsError) return;
                        IsTimbrado = true;
                        //Guardar la informacion del papel fondo digital 
                        SaveInfoXmlTimbrado(PkDcxc: sys_pk, PkAplCxc: PkAplCxc);
                        return;
                    }
                }
                // Reached only when the first query returned no rows.
                throw new Exception("No existen movimientos aplicados para el documento seleccionado ó no corresponde a una factura. Ultima Excepcion");
            }
            catch (Exception ex)
            {
                pIsError = true;
                pLastError = ex;
            }
            finally
            {
                if (dt != null) dt.Dispose();
                Utils.WaitCursorDispose();
            }
        }
        /// <summary>
        /// Same flow as CfdiContado for a sale paid in parts: the payment method is PPD, and after
        /// the stamp is saved one more keyed query runs with the sale key.
        /// </summary>
        public void CfdiParcialidades(int PkDocumento)
        {
            try
            {
                pIsError = false;
                //Cargar la venta base
                CfdiLoadVtaBase(PkDocumento);
                if (pIsError) return;
                DoctoCFDI.metodoDePago = "PPD";
                //sellar la cadena original
                talnoza.cfdi.v33.CFDI.SAT_XSLT_Path = "cadenaoriginal_3_3.xslt";
                talnoza.cfdi.v33.CFDI.sellarEmisor(Certificado, DoctoCFDI, talnoza.cfdi.v33.CFDI.OriginalStringsGeneratingMethod.UsingXSLT);
                //Asignación de Cuenta de Timbrado
                GetCtaCtiAndPassword();
                //Timbrar
                IsTimbrado = false;
                Timbrar(CtaTimbrado, PwdCtaTimbrado, DoctoCFDI.XML());
                if (pIsError) return;
                IsTimbrado = true;
                //Guardar la informacion del papel fondo digital
                SaveInfoXmlTimbrado(PkVta: PkDocumento);
                // The shared Params is cleared and refilled with only the sale key for this query.
                Params.clear();
                Params.add("pk", PkDocumento);
                Utils.QueryData.execute("A20BC6F9E5AB45428EBB14A66B26CC00", Params);
            }
            catch (Exception ex)
            {
                pIsError = true;
                pLastError = ex;
            }
        }
        /// <summary>
        /// Handles a sale paid in parts that carries an advance. The sale's own CFDI is produced as
        /// PPD, then GetDoctoPago builds a payment receipt for the same sale through CfdiPago,
        /// which runs its own payment selection and dialogs. The InfoPago argument is not passed
        /// on, because GetDoctoPago creates a fresh one.
        /// </summary>
        public void CfdiParcialidadesAnticipo(int PkDocumento, InfoPago pInfoPago)
        {
            try
            {
                pIsError = false;
                //Cargar la venta base
                CfdiLoadVtaBase(PkDocumento);
                if (pIsError) return;
                DoctoCFDI.metodoDePago = "PPD";
                //sellar la cadena original
                talnoza.cfdi.v33.CFDI.SAT_XSLT_Path = "cadenaoriginal_3_3.xslt";
                talnoza.cfdi.v33.CFDI.sellarEmisor(Certificado, DoctoCFDI, talnoza.cfdi.v33.CFDI.OriginalStringsGeneratingMethod.UsingXSLT);
                //Asignación de Cuenta de Timbrado
                GetCtaCtiAndPassword();
                //Timbrar
                IsTimbrado = false;
                Timbrar(CtaTimbrado, PwdCtaTimbrado, DoctoCFDI.XML());
                if (pIsError) return;
                IsTimbrado = true;
                //Guardar la informacion del papel fondo digital
                SaveInfoXmlTimbrado(PkVta: PkDocumento);
                //Obtener y generar el docto de pago
                GetDoctoPago(PkDocumento);
            }
            catch (Exception ex)
            {
                pIsError = true;
                pLastError = ex;
            }
        }

        /// <summary>
        /// Cuenta de timbrado
        /// </summary>
        public string CtaTimbrado { get; set; }
        /// <summary>
        /// Contraseña de cuenta de timbrado
        /// </summary>
        public string PwdCtaTimbrado { get; set; }
        /// <summary>
        /// Nombre de la aplición que ejecuta la dll
        /// </summary>
        public string AplicationName { get; set; }
        /// <summary>
        /// Folio del documento fiscal
        /// </summary>
        public string FolioSAT { get; set; }
        /// <summary>
        /// Bandera que se utiliza para saber si ejecuta el dialogo que solicita el regimen fiscal de la empresa
        /// y el uso de CFDI del cliente
        /// </summary>
        public bool ShowDlgFormaPagoUsoCfdi { get; set; }

        /// <summary>
        /// Used only when ShowDlgFormaPagoUsoCfdi is false. A non-empty IdSatFormaPago replaces the
        /// form of payment read from the document, while IdSatUsoCfdi always replaces the
        /// receiver's CFDI use, even when it is null.
        /// </summary>
        public string IdSatFormaPago { get; set; }
        public string IdSatUsoCfdi { get; set; }

        /// <summary>
        /// Datos de la última cancelación de pago
        /// </summary>
        public string Data
        {
            // CancelarPago fills this with the payment amount and the CFDI id joined by '|'. An
            // amount of 1500.00 gives 1500.00| followed by the id.
            get { return _Data; }
        }
        /// <summary>
        /// CancelarVta and CancelarPago set this to "1" as soon as the cancellation request returns
        /// without an exception, and reset it to empty at the start and on failure.
        /// FechaCancelacion then holds the local time as text, and AcuseCancelacion the text True.
        /// </summary>
        public string StatusCancelacion
        {
            get { return _StatusCancelacion; }
        }
        public string FechaCancelacion
        {
            get { return _FechaCancelacion; }
        }
        public string AcuseCancelacion
        {
            get { return _AcuseCancelacion; }
        }

        /// <summary>
        /// CFDI info key read from the certificate row of each generating method and written with
        /// the stamp record.
        /// </summary>
        private int uf_CFDIInfo = 0;
        /// <summary>
        /// Decimal counts. CanDecRoundVolMaxi rounds quantities, CanDecRoundBDC rounds line
        /// amounts, discounts and line taxes, and CanDecRoundMoneda rounds document totals and
        /// header taxes by the currency catalogue. Because they are fields, a method that does not
        /// reload one keeps the value left by the previous call.
        /// </summary>
        private int CanDecRoundVolMaxi = 2;
        private int CanDecRoundBDC = 2;
        private int CanDecRoundMoneda = 2;
        private string ufEmisor = "";
        //Información geneal del documento
        private CFDI DoctoCFDI;
        /// <summary>
        /// The certificate and key used for sealing. Each generating method replaces it, and so
        /// does TestCer, so a test load discards the one loaded for the current document.
        /// </summary>
        private talnoza.cfdi.v33.infoCer Certificado;
        /// <summary>
        /// One shared parameter bag. Methods clear it and add only the keys the next query needs,
        /// so no key from an earlier query reaches the next one.
        /// </summary>
        private Parameters Params;
        private string _Data = "";
        /// <summary>
        /// Stamp results written by Timbrar: the SAT UUID and the stamping service's own id. Both
        /// are emptied at the start of each stamp and on failure, and SaveInfoXmlTimbrado writes
        /// them to the stamp record.
        /// </summary>
        private string _uuidSat = "";
        private string _idIdx = "";
        /// <summary>
        /// Error state shared by all methods. Each public operation resets pIsError and, on
        /// failure, stores the exception in pLastError instead of throwing. pLastError holds a
        /// placeholder exception until the first failure.
        /// </summary>
        private bool pIsError = false;
        private Exception pLastError = new Exception("Inicio");
        /// <summary>
        /// Collects warnings and errors from XSDSettingsValidationEventHandler during one
        /// ValidarWithXSD run; it is emptied right before reading starts.
        /// </summary>
        private string ErrorXSDValidation = "";
        private string _StatusCancelacion;
        private string _FechaCancelacion;
        private string _AcuseCancelacion;
        /// <summary>
        /// Receiver address parts filled by CfdiLoadVtaBase: street with colonia, postal code and
        /// state. They reach the addenda only when all three are non-blank.
        /// </summary>
        private string AddendaDomiRecepValor;
        private string AddendaDomiRecepValor2;
        private string AddendaDomiRecepValor3;
        /// <summary>
        /// A new instance starts with no error, with the attribute dialog enabled and in sale mode
        /// rather than credit-note mode.
        /// </summary>
        public GenCFDI()
        {
            pIsError = false;
            pLastError = new Exception("Ninguno");
            ShowDlgFormaPagoUsoCfdi = true;
            IsNotaCredito = false;
        }
        /// <summary>
        /// Error encontar del API - True si ocurrió un error
        /// </summary>
        public bool IsError { get { return pIsError; } }
        /// <summary>
        /// Ultima excepcion encontrada
        /// </summary>
        public Exception LastError { get { return pLastError; } }
        /// <summary>
        /// Regresa la cadena del documento actual
        /// </summary>
        public override string ToString()
        {
            try
            {
                // Any failure, such as no document built yet, yields an empty string instead of an
                // exception.
                return DoctoCFDI.XML();
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// Set by GetDoctoVenta for credit notes and passed to dlgAttributesAdd by both the sale
        /// and the credit-note builders.
        /// </summary>
        internal bool IsNotaCredito;

        /// <summary>
        /// The SAT UUID from the last successful Timbrar; it is empty after a failed one.
        /// </summary>
        public string UUIdSat
        {
            get { return _uuidSat; }
        }
        public string UUIdIdx
        {
            get { return _idIdx; }
        }
        /// <summary>
        /// Carga la venta base de ingreso con sus conceptos, impuestos y addendas
        /// </summary>
        private void CfdiLoadVtaBase(int PkDocumento)
        {
            DataTable dt = null;
            string c = "";
            string SeparadorNotas = "";
            decimal dImpuestos = 0m;
            decimal dImporte = 0m;
            decimal dDescuento = 0m;
            decimal dImpuestostotal = 0m;
            decimal Tasa = 0m;
            decimal dIepstotal = 0m;
            decimal dIvatotal = 0m;
            decimal d_IepsProd = 0m;
            bool bIvaExento = false;
            bool AgregarNotas = false;
            Dictionary<string, decimal> Traslados = new Dictionary<string, decimal>();
            try
            {
                pIsError = false;
                DoctoCFDI = FactoryCFDI();
                Certificado = new talnoza.cfdi.v33.infoCer();
                Params = new Parameters();
                Utils.ValuesTemp = new Dictionary<string, object>();
                // uf_CFDIInfo is cleared so a failure before the header row cannot leave the
                // previous document's value in place.
                uf_CFDIInfo = 0;
                //Decimales de importes y de volumen
                try
                {
                    // A missing setting falls back to "2", but a database null comes back as ""
                    // and makes Convert.ToInt32 throw. The catch then resets only
                    // CanDecRoundVolMaxi, and CanDecRoundBDC keeps the value it already had.
                    CanDecRoundBDC = Convert.ToInt32(GetVariable("FXCA001", "2"));
                    CanDecRoundVolMaxi = Convert.ToInt32(GetVariable("FXCA002", "2"));
                }
                catch
                {
                    CanDecRoundVolMaxi = 2;
                }
                //Obtener información general del documento
                Params.clear();
                Params.add("pk", PkDocumento);
                // The header row supplies the certificate files and encrypted password, serie,
                // folio, date, forms and conditions of payment, currency, postal codes, tax totals
                // and notes.
                dt = Utils.QueryData.datatable("2B1EBC18334D4A4BACA0E24A3AA5C2F6", Params) as DataTable;
                if (dt == null) throw Utils.AccessDataError;
                if (dt.Rows.Count == 0) throw new Exception("No se encontró información relacionado con el documento indicado");
                // The stored key password is encrypted, so DecryptPWD runs before Load uses it to
                // open the key file.
                Certificado.Password = DecryptPWD(dt.Rows[0]["PwdKey"].ToString());
                Certificado.Load(dt.Rows[0]["FileCer"].ToString(), dt.Rows[0]["FileKey"].ToString());
                DoctoCFDI.certificado = System.Convert.ToBase64String(Certificado.Certificado);
                DoctoCFDI.NoCertificado = Certificado.NumeroCertificado;
                uf_CFDIInfo = Convert.ToInt32(dt.Rows[0]["uf_CFDIInfo"]);
                DoctoCFDI.Serie = dt.Rows[0]["Serie"].ToString();
                DoctoCFDI.Folio = dt.Rows[0]["Folio"].ToString();
                DoctoCFDI.Fecha = Convert.ToDateTime(dt.Rows[0]["Fecha"]);
                //Se toma la primera forma de pago de la lista
                c = dt.Rows[0]["FormaPago"].ToString().Split(',')[0].Trim();
                // Only the first entry of a comma list is used, trimmed, so "03, 04" gives "03";
                // the value NA is turned into 99.
                if (c == "NA") c = "99";
                DoctoCFDI.FormaDePago = c;
                DoctoCFDI.condicionesDePago = dt.Rows[0]["CondicionesPago"].ToString();
                DoctoCFDI.tipoDeComprobante = TipoDeComprobante.I;
                c = dt.Rows[0]["Moneda"].ToString();
                // Moneda.Validar supplies the currency's decimal count for totals. An unknown code
                // throws and two decimals are used, while the code itself is still written to the
                // document.
                try
                {
                    //Se valida que este documentado la moneda como ISO
                    talnoza.cfdi.v33.cat.Moneda Mon = talnoza.cfdi.v33.cat.Moneda.Validar(c);
                    CanDecRoundMoneda = Mon.Decimales;
                }
                catch
                {
                    CanDecRoundMoneda = 2;
                }
                DoctoCFDI.Moneda = c;
                // The exchange rate is written only for currencies other than MXN and XXX, rounded
                // to six decimals.
                if (!(c == "MXN" || c == "XXX"))
                    DoctoCFDI.TipoCambio = Math.Round(Convert.ToDecimal(dt.Rows[0]["TipoCambio"]), 6);
                // The expedition postal code is CPEXP unless FlagCPCC is false, in which case CPCC
                // is used.
                c = dt.Rows[0]["CPEXP"].ToString();
                if (!Convert.ToBoolean(dt.Rows[0]["FlagCPCC"]))
                    c = dt.Rows[0]["CPCC"].ToString();
                DoctoCFDI.LugarExpedicion = c;
                // Header totals are kept in Utils.ValuesTemp. Later in this method only TImpuestos
                // and NotaVta are read: TImpuestos decides whether a header tax summary is built
                // at all, and NotaVta becomes the addenda notes.
                Utils.ValuesTemp.Add("TImpuestos", Math.Round(Convert.ToDecimal(dt.Rows[0]["Impuestos"]), CanDecRoundBDC));
                Utils.ValuesTemp.Add("TIVA", Math.Round(Convert.ToDecimal(dt.Rows[0]["IVA"]), CanDecRoundBDC));
                Utils.ValuesTemp.Add("TIEPS", Math.Round(Convert.ToDecimal(dt.Rows[0]["IEPS"]), CanDecRoundBDC));
                Utils.ValuesTemp.Add("NotaVta", Convert.ToString(dt.Rows[0]["Notas"]));

                //Obtener información general del emisor
                dt = Utils.QueryData.datatable("CFE40086152842068063F4D17577146B", null) as DataTable;
                if (dt == null) throw Utils.AccessDataError;
                if (dt.Rows.Count == 0) throw new Exception("No se encontró información relacionado con el emisor.");
                // XmlEscape only swaps '|' for a character reference. The RFC is escaped as well,
                // and that escaped value is what ufEmisor keeps.
                DoctoCFDI.Emisor.Nombre = XmlEscape(dt.Rows[0]["Emisor"].ToString());
                DoctoCFDI.Emisor.Rfc = XmlEscape(dt.Rows[0]["Rfc"].ToString());
                c = dt.Rows[0]["Regimen"].ToString();
                DoctoCFDI.Emisor.RegimenFiscal = c;
                ufEmisor = DoctoCFDI.Emisor.Rfc;

                //Obtener información general del receptor
                Params.clear();
                Params.add("pk", PkDocumento);
                dt.TableName = "Datos del receptor";
                dt = Utils.QueryData.datatable("5EF465B4E2D64F07B333E8270A7BA382", Params) as DataTable;
                if (dt == null) throw Utils.AccessDataError;
                if (dt.Rows.Count == 0) throw new Exception("No se encontró información relacionado con el receptor");
                // The address parts are taken from the receiver row. Direccion has its '|'
                // characters turned into spaces and is joined to Colonia by a comma, so "Calle
                // 5|Int 2" and "Centro" give "Calle 5 Int 2, Centro".
                if (dt.Rows[0]["Direccion"] != null && dt.Rows[0]["Colonia"] != null && dt.Rows[0]["Codigo Postal"] != null && dt.Rows[0]["Estado"] != null)
                {
                    AddendaDomiRecepValor = dt.Rows[0]["Direccion"].ToString().Replace("|", " ") + ", " + dt.Rows[0]["Colonia"].ToString();
                    AddendaDomiRecepValor2 = dt.Rows[0]["Codigo Postal"].ToString();
                    AddendaDomiRecepValor3 = dt.Rows[0]["Estado"].ToString();
                }
                DoctoCFDI.Receptor.nombre = XmlEscape(dt.Rows[0]["Nombre"].ToString());
                c = dt.Rows[0]["Rfc"].ToString();
                DoctoCFDI.Receptor.rfc = c;
                // Only the generic foreign RFC gets ResidenciaFiscal and NumRegIdTrib, the latter
                // read from the Curp column.
                if (c.ToUpper() == "XEXX010101000")
                {
                    c = dt.Rows[0]["ResidenciaFiscal"].ToString();
                    DoctoCFDI.Receptor.ResidenciaFiscal = c;
                    DoctoCFDI.Receptor.NumRegIdTrib = dt.Rows[0]["Curp"].ToString();
                }
                c = dt.Rows[0]["UsoCFDI"].ToString();
                DoctoCFDI.Receptor.UsoCFDI = c;

                //Pedir los atributos Forma de pago, Condiciones de pago, CFDI relacionados y complementos
                if (ShowDlgFormaPagoUsoCfdi)
                {
                    using (dlgAttributesAdd dlg = new dlgAttributesAdd())
                    {
                        // The wait cursor is dropped while the modal dialog is open and restored
                        // after it closes. A cancel throws before the cursor is restored.
                        Utils.WaitCursorDispose();
                        dlg.CveFormaPago = DoctoCFDI.FormaDePago;
                        dlg.CveUsoCfdi = DoctoCFDI.Receptor.UsoCFDI;
                        dlg.IsNotaCredito = IsNotaCredito;
                        dlg.txtConPago.Text = DoctoCFDI.condicionesDePago;
                        // The token joins a fixed prefix, the emitter RFC and the current stamping
                        // account and password with '|'. The account fields hold only what the
                        // caller set, because GetCtaCtiAndPassword runs after this method returns.
                        dlg.TokenInfo = "$r5$|" + DoctoCFDI.Emisor.Rfc + "|" + CtaTimbrado + "|" + PwdCtaTimbrado;
                        dlg.LoadCatalog();
                        if (dlg.ShowDialog() == DialogResult.Cancel)
                            throw new Exception("Generación CFDI cancelado por el usuario.");
                        DoctoCFDI.FormaDePago = dlg.CveFormaPago;
                        DoctoCFDI.Receptor.UsoCFDI = dlg.CveUsoCfdi;
                        DoctoCFDI.condicionesDePago = dlg.txtConPago.Text;
                        // dlg.flag marks that related CFDIs were chosen. dlg.p is used as the last
                        // index, so p = 1 adds UUIDaRel[0] and UUIDaRel[1] under one TipoRelacion.
                        if (dlg.flag)
                        {
                            DoctoCFDI.Relacionados.TipoRelacion = dlg.UUIDTipRel;
                            for (int Rel = 0; Rel <= dlg.p; Rel++)
                            {
                                CfdiRelacionado CfdiRItem = new CfdiRelacionado();
                                CfdiRItem.UUID = dlg.UUIDaRel[Rel];
                                DoctoCFDI.Relacionados.AgregarCFDIRelacionado(CfdiRItem);
                            }
                        }
                        // A complement built in the dialog is added with the namespace setting it
                        // carries itself.
                        if (dlg.Complemento != null)
                        {
                            DoctoCFDI.AgregarComplemento(dlg.Complemento, dlg.Complemento.SetGlobalNameSpace);
                        }
                        Utils.WaitCursorInitialize();
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(IdSatFormaPago)) DoctoCFDI.FormaDePago = IdSatFormaPago;
                    DoctoCFDI.Receptor.UsoCFDI = IdSatUsoCfdi;
                }

                //Cargar el detalle del documento
                Params.clear();
                Params.add("pk", PkDocumento);
                // An empty detail throws, so a stamped sale always has at least one concept.
                dt = Utils.QueryData.datatable("3865A5F4F00442E6BAE7C7A6BACF2195", Params) as DataTable;
                if (dt == null) throw Utils.AccessDataError;
                if (dt.Rows.Count == 0) throw new Exception("No se encontró información relacionado con el detalle de la venta");
                //Agregar las notas de cada partida a su descripción
                AgregarNotas = StringToBoolean(GetVariable("FXCA400x", "false"));
                SeparadorNotas = GetVariable("FXCA401x", " ");
                foreach (DataRow Prod in dt.Rows)
                {
                    Concepto oConcepto = new talnoza.cfdi.v33.Concepto();
                    // Each concept formats its amounts with the line-amount decimals, while its
                    // quantity is rounded with the volume decimals.
                    oConcepto.Decimales = CanDecRoundBDC;
                    //Atributos básicos para el concepto
                    oConcepto.ClaveProdServ = Prod["ClaveProSer"].ToString();
                    oConcepto.noIdentificacion = Prod["Codigo"].ToString();
                    oConcepto.cantidad = Math.Round(Convert.ToDecimal(Prod["Cantidad"]), CanDecRoundVolMaxi);
                    oConcepto.ClaveUnidad = Prod["ClaveUnidad"].ToString();
                    oConcepto.unidad = Prod["Unidad"].ToString();
                    oConcepto.descripcion = XmlEscape(Prod["Descripcion"].ToString());
                    c = XmlEscape(Convert.ToString(Prod["Notas"]));
                    if (AgregarNotas && !string.IsNullOrWhiteSpace(c)) oConcepto.descripcion = oConcepto.descripcion + SeparadorNotas + c;
                    // Amounts and discounts are rounded per line before they are summed, so the
                    // subtotal and discount are sums of rounded values.
                    oConcepto.importe = Math.Round(Convert.ToDecimal(Prod["Importe"]), CanDecRoundBDC);
                    dImporte += oConcepto.importe;
                    oConcepto.valorUnitario = Math.Round(Convert.ToDecimal(Prod["ValorUnitario"]), CanDecRoundBDC);
                    oConcepto.Descuento = Math.Round(Convert.ToDecimal(Prod["Descuento"]), CanDecRoundBDC);
                    dDescuento += oConcepto.Descuento;
                    //Cargar los traslados
                    dImpuestos = Math.Round(Convert.ToDecimal(Prod["Impuestos"]), CanDecRoundBDC);
                    if (dImpuestos > 0)
                    {
                        ConceptoTraslados TrasladosConcepto = new ConceptoTraslados();
                        dImpuestos = Math.Round(Convert.ToDecimal(Prod["IEPS"]), CanDecRoundBDC);
                        // d_IepsProd carries this line's IEPS into its IVA base. It is reset per
                        // line so an IEPS from an earlier line cannot raise the next one's base.
                        d_IepsProd = 0;
                        ConceptoTraslado TrasladoConcepto;
                        // A rate field whose first part is only "%" leaves out the IEPS line, as
                        // "%" does for IVA below; the product is still added to the CFDI.
                        if (dImpuestos > 0 && Prod["pIeps"].ToString().Split('|')[0] != "%")
                        {
                            TrasladoConcepto = new ConceptoTraslado();
                            string iKey = "IEPS|";
                            // The rate is the first '|' part of pIeps with '%' removed, divided by
                            // 100, so "8%" gives 0.08. The key text uses the invariant culture, so
                            // "IEPS|0.08" is built the same way on every machine.
                            Tasa = Convert.ToDecimal(Prod["pIeps"].ToString().Split('|')[0].Replace("%", "")) / 100;
                            TrasladoConcepto.TasaOCuota = Math.Round(Tasa, 6);
                            iKey += Tasa.ToString(System.Globalization.CultureInfo.InvariantCulture);
                            TrasladoConcepto.Decimales = CanDecRoundBDC;
                            // The IEPS base is the line amount less its discount: 100.00 with a
                            // 10.00 discount gives 90.00, and at 0.08 an IEPS of 7.20.
                            TrasladoConcepto.Base = Math.Round(oConcepto.importe - oConcepto.Descuento, CanDecRoundBDC);
                            TrasladoConcepto.Importe = Math.Round(TrasladoConcepto.Base * Tasa, CanDecRoundBDC);
                            dImpuestostotal += TrasladoConcepto.Importe;
                            dIepstotal += TrasladoConcepto.Importe;
                            d_IepsProd = TrasladoConcepto.Importe;
                            TrasladoConcepto.Impuesto = "003";
                            TrasladoConcepto.TipoFactor = "Tasa";
                            // Each IEPS amount is added to Traslados under its key, and the entry
                            // is created on first use, so the header summary gets one line per
                            // IEPS rate.
                            if (Traslados.ContainsKey(iKey)) Traslados[iKey] += TrasladoConcepto.Importe; else Traslados.Add(iKey, TrasladoConcepto.Importe);
                            TrasladosConcepto.AddTraslado(TrasladoConcepto);
                        }
                        dImpuestos = Math.Round(Convert.ToDecimal(Prod["IVA"]), CanDecRoundBDC);
                        // IVA is considered for any non-negative IVA column, so a zero-rate line
                        // still gets a transfer node. Only an IVA rate field whose first part is
                        // just "%" leaves it out.
                        if (dImpuestos >= 0)
                        {
                            bIvaExento = Prod["pIva"].ToString().Split('|')[0] == "%";
                            if (!bIvaExento)
                            {
                                TrasladoConcepto = new ConceptoTraslado();
                                string iKey = "IVA|";
                                TrasladoConcepto.Decimales = CanDecRoundBDC;
                                Tasa = Convert.ToDecimal(Prod["pIva"].ToString().Split('|')[0].Replace("%", "")) / 100;
                                TrasladoConcepto.TasaOCuota = Math.Round(Tasa, 6);
                                iKey += Tasa.ToString(System.Globalization.CultureInfo.InvariantCulture);
                                // The IVA base includes this line's IEPS. Continuing the example,
                                // 90.00 + 7.20 = 97.20, and at 0.16 the IVA is 15.552, rounded to
                                // 15.55.
                                TrasladoConcepto.Base = Math.Round(oConcepto.importe - oConcepto.Descuento + d_IepsProd, CanDecRoundBDC);
                                TrasladoConcepto.Importe = Math.Round(TrasladoConcepto.Base * Tasa, CanDecRoundBDC);
                                dImpuestostotal += TrasladoConcepto.Importe;
                                dIvatotal += TrasladoConcepto.Importe;
                                TrasladoConcepto.Impuesto = "002";
                                TrasladoConcepto.TipoFactor = "Tasa";
                                // A new IVA key enters the summary only for a non-zero rate, so a
                                // zero-rate IVA appears on its concept only and never in the
                                // header summary.
                                if (Traslados.ContainsKey(iKey))
                                {
                                    Traslados[iKey] += TrasladoConcepto.Importe;
                                }
                                else if (Tasa != 0)
                                {
                                    Traslados.Add(iKey, TrasladoConcepto.Importe);
                                }
                                TrasladosConcepto.AddTraslado(TrasladoConcepto);
                            }
                        }
                        // Both transfers go into one collection attached to the concept; if
                        // neither applied, an empty collection is still attached.
                        oConcepto.Impuestos.AddTraslados(TrasladosConcepto);
                    }
                    else
                    {
                        //Producto sin impuestos: revisar si es exento o de tasa
                        Params.clear();
                        // The product key is first sent to the tax query as a scalar. A null
                        // result means no tax record, and the line then gets no tax node at all.
                        Params.add("p_pk", Convert.ToInt32(Prod["sys_pk"]));
                        ConceptoTraslados TrasladosI = new ConceptoTraslados();
                        ConceptoTraslado Traslado2 = null;
                        object oTasa = Utils.QueryData.scalar("A20BC6F9E5AB45428EBB14A66B26CC0012", Params);
                        if (oTasa != null)
                        {
                            // The same keyed query is run again as a table so every tax row of the
                            // product is visited.
                            using (DataTable dtImp = Utils.QueryData.datatable("A20BC6F9E5AB45428EBB14A66B26CC0012", Params) as DataTable)
                            {
                                foreach (DataRow drImp in dtImp.Rows)
                                {
                                    // A tax row is exempt when pTasa is 1 or its tax name contains
                                    // "exento" in any case. An exempt transfer carries a base but
                                    // no rate or amount.
                                    int itasa = Convert.ToInt32(drImp["pTasa"]);
                                    string sImpNombre = drImp["ImpNombre"].ToString();
                                    if (itasa == 1 || sImpNombre.IndexOf("exento", StringComparison.OrdinalIgnoreCase) >= 0)
                                    {
                                        Traslado2 = new ConceptoTraslado();
                                        Traslado2.Decimales = CanDecRoundBDC;
                                        Traslado2.Base = Math.Round(oConcepto.importe - oConcepto.Descuento, CanDecRoundBDC);
                                        Traslado2.Impuesto = "002";
                                        Traslado2.TipoFactor = "Exento";
                                        TrasladosI.AddTraslado(Traslado2);
                                        oConcepto.Impuestos.AddTraslados(TrasladosI);
                                    }
                                    else
                                    {
                                        // A non-exempt row whose IVA rate field starts with "%" is
                                        // skipped. Otherwise an IVA transfer is computed on the
                                        // line base without IEPS, since this branch has none, and
                                        // it is not added to Traslados or the header summary.
                                        if (Prod["pIva"].ToString().Split('|')[0] == "%") { continue; }
                                        Traslado2 = new ConceptoTraslado();
                                        Traslado2.Decimales = CanDecRoundBDC;
                                        Tasa = Convert.ToDecimal(Prod["pIva"].ToString().Split('|')[0].Replace("%", "")) / 100;
                                        Traslado2.Base = Math.Round(oConcepto.importe - oConcepto.Descuento, CanDecRoundBDC);
                                        Traslado2.Importe = Math.Round(Traslado2.Base * Tasa, CanDecRoundBDC);
                                        Traslado2.TasaOCuota = Math.Round(Tasa, 6);
                                        Traslado2.Impuesto = "002";
                                        Traslado2.TipoFactor = "Tasa";
                                        TrasladosI.AddTraslado(Traslado2);
                                        oConcepto.Impuestos.AddTraslados(TrasladosI);
                                    }
                                }
                            }
                        }
                    }
                    //Información aduanera
                    Params.clear();
                    Params.add("pk", Prod["sys_pk"]);
                    // Customs entries for the line are formatted by GetNumeroPedimento; a null
                    // table adds none.
                    using (DataTable dtAdu = Utils.QueryData.datatable("0416CE462D45474697EBC1EA06094007", Params) as DataTable)
                    {
                        if (dtAdu != null)
                        {
                            foreach (DataRow drAdu in dtAdu.Rows)
                            {
                                InformacionAduanera InfoAdu = new talnoza.cfdi.v33.InformacionAduanera();
                                InfoAdu.NumeroPedimento = XmlEscape(GetNumeroPedimento(drAdu["NumeroPedimento"].ToString()));
                                oConcepto.AgregarInformacionAduanera(InfoAdu);
                            }
                        }
                    }
                    DoctoCFDI.AgregarConcepto(oConcepto);
                    // DoEvents keeps the window responsive while long documents are built line by
                    // line.
                    Application.DoEvents();
                }
                //Establecer los totales de los impuestos
                dImpuestos = Math.Round(Convert.ToDecimal(Utils.ValuesTemp["TImpuestos"]), CanDecRoundBDC);
                if (dImpuestos > 0)
                {
                    Traslado Tr;
                    iTrasla Trasl = new iTrasla();
                    dImpuestos = 0;
                    foreach (var Impu in Traslados)
                    {
                        // analizaClave parses each "TAX|rate" key into the reused iTrasla
                        // instance, whose Tipo and Tasa then describe that entry.
                        Trasl.analizaClave(Impu.Key);
                        Tr = new talnoza.cfdi.v33.Traslado();
                        Tr.Decimales = CanDecRoundMoneda;
                        Tr.Importe = Math.Round(Impu.Value, CanDecRoundMoneda);
                        Tr.TipoFactor = "Tasa";
                        Tr.TasaOCuota = Math.Round(Trasl.Tasa, 6);
                        if (Trasl.Tipo == iTrasla.tipoiTrasla.ieps)
                        {
                            Tr.impuesto = ImpuestosTrasladados.IEPS;
                        }
                        if (Trasl.Tipo == iTrasla.tipoiTrasla.iva)
                        {
                            Tr.impuesto = ImpuestosTrasladados.IVA;
                        }
                        // The header total adds each entry rounded to line decimals and is then
                        // rounded to currency decimals, while each entry's Importe uses currency
                        // decimals directly.
                        dImpuestos += Math.Round(Impu.Value, CanDecRoundBDC);
                        DoctoCFDI.Impuestos.AgregarTraslado(Tr);
                    }
                    DoctoCFDI.Impuestos.totalImpuestosTrasladados = Math.Round(dImpuestos, CanDecRoundMoneda);
                }
                //Guardar los totales del CFDI
                DoctoCFDI.subTotal = Math.Round(dImporte, CanDecRoundMoneda);
                DoctoCFDI.descuento = Math.Round(dDescuento, CanDecRoundMoneda);
                // The total is subtotal less discount plus transferred taxes, all at currency
                // decimals: 1000.00 - 100.00 + 144.00 = 1044.00.
                DoctoCFDI.total = Math.Round(DoctoCFDI.subTotal - DoctoCFDI.descuento + DoctoCFDI.Impuestos.totalImpuestosTrasladados, CanDecRoundMoneda);
                //Generar addenda
                talnoza.cfdi.addenda.addenda Addenda = new talnoza.cfdi.addenda.addenda();
                //Cargar las notas de la venta
                if (!string.IsNullOrEmpty(Utils.ValuesTemp["NotaVta"].ToString()))
                    Addenda.notas = XmlEscape(Utils.ValuesTemp["NotaVta"].ToString());
                //Cargar el importe en letras
                talnoza.cfdi.v33.cat.Moneda MonLetra = talnoza.cfdi.v33.cat.Moneda.Validar(DoctoCFDI.Moneda);
                // Unlike the decimal lookup above, this Validar call is not guarded, so an unknown
                // currency ends the method here through the catch.
                talnoza.cfdi.addenda.addendaEtiqueta addEti = new talnoza.cfdi.addenda.addendaEtiqueta();
                addEti.id = "NumLetraTotalDocumento";
                // The label joins the whole part in words, the currency description, the decimal
                // part and the currency code with spaces, then upper-cases the whole text.
                addEti.valor = string.Format("{0} {1} {2} {3}", NumerosEnLetras.ParteEntera(DoctoCFDI.total), XmlEscape(MonLetra.Descripcion), NumerosEnLetras.ParteDecimal(DoctoCFDI.total), MonLetra.Clave).ToUpper();
                Addenda.etiqueta.Add(addEti);

                //Agregar el nodo de la dirección del receptor
                if (!string.IsNullOrWhiteSpace(AddendaDomiRecepValor) && !string.IsNullOrWhiteSpace(AddendaDomiRecepValor2) && !string.IsNullOrWhiteSpace(AddendaDomiRecepValor3))
                {
                    // The receiver address label is added only when all three parts are non-blank,
                    // and it carries them in valor, valor2 and valor3.
                    talnoza.cfdi.addenda.addendaEtiqueta addDomiRecep = new talnoza.cfdi.addenda.addendaEtiqueta();
                    addDomiRecep.id = "DomicilioReceptor";
                    addDomiRecep.titulo = "Domicilio del Receptor";
                    addDomiRecep.valor = AddendaDomiRecepValor;
                    addDomiRecep.valor2 = AddendaDomiRecepValor2;
                    addDomiRecep.valor3 = AddendaDomiRecepValor3;
                    Addenda.etiqueta.Add(addDomiRecep);
                }

                //Agregar la addenda al DoctoFiscal
                DoctoCFDI.AgregarAddenda(talnoza.cfdi.addenda.addenda.GetElementCFDI(Addenda));

                //Sustituir la addenda por la addenda personalizada
                string XmlDocumento = DoctoCFDI.XML();
                // The document is serialized and its addenda is extracted. That addenda goes, with
                // the emitter and receiver RFCs, serie, connection name and sale key, to the
                // custom addenda generator, and the generated addenda then replaces the original
                // in the XML text.
                string XmlAddenda = talnoza.cfdi.addenda.r5.Addendar5.GenerarAddenda(DoctoCFDI.Emisor.Rfc, DoctoCFDI.Receptor.rfc, DoctoCFDI.Serie, CnnQName, PkDocumento, talnoza.cfdi.v33.CFDI.ObtenerAddenda(XmlDocumento));
                XmlDocumento = talnoza.cfdi.v33.CFDI.QuitarAddenda(XmlDocumento);
                XmlDocumento = talnoza.cfdi.v33.CFDI.EstablecerAddenda(XmlDocumento, XmlAddenda);

                //Cargar la cadena del CFDI creado
                DoctoCFDI = FactoryCFDI();
                // DoctoCFDI is rebuilt from the edited XML, so the object that callers seal and
                // stamp carries the custom addenda.
                DoctoCFDI.LoadFromString(XmlDocumento);
            }
            catch (Exception ex)
            {
                pIsError = true;
                pLastError = ex;
            }
            finally
            {
                if (dt != null) dt.Dispose();
            }
        }
        /// <summary>
        /// Opens the connection named by CnnQName and reports failure only through the error flags,
        /// so callers test pIsError right after.
        /// </summary>
        public void ConectarDataBase()
        {
            pIsError = false;
            try
            {
                Utils.Conectar(CnnQName);
            }
            catch (Exception ex)
            {
                pIsError = true;
                pLastError = ex;
            }
        }
        /// <summary>
        /// Entry point for a sale or a credit note. It makes sure the CFDI folder exists, connects,
        /// and refuses a document that already has a CFDI. It then picks the generator by document
        /// class and statuses: class 4 with administrative status 3 goes to CfdiContado when the
        /// financial status is 2, and with financial status 1 to CfdiParcialidades for a zero
        /// Anticipio or to CfdiParcialidadesAnticipo for a positive one. Class 5 goes to
        /// GenNotaDeCredito, any other class throws at once, and an unmatched class 4 or an empty
        /// result reaches the final exception.
        /// </summary>
        public void GetDoctoVenta(int PkDocumento)
        {
            DataTable dt = null;
            try
            {
                pIsError = false;
                PedirAtributosAdicionales = false;
                IsNotaCredito = false;
                Utils.WaitCursorInitialize();
                if (!Directory.Exists(PathCfdiExplorer))
                    Directory.CreateDirectory(PathCfdiExplorer);
                ConectarDataBase();
                // ConectarDataBase records its own failure, so the flag is tested here instead of
                // catching an exception.
                if (pIsError) return;
                Params = new Parameters();
                //Verificar que no exista el cfdi del documento
                Params.add("pk", PkDocumento);
                dt = Utils.QueryData.datatable("9524171A18CC40609CB17C7794208745", Params) as DataTable;
                if (dt == null) throw Utils.AccessDataError;
                // Any row from this query means a CFDI already exists for the document.
                if (dt.Rows.Count > 0) throw new Exception("Este documento ya cuenta con CFDI.");
                //Obtener la clase del documento
                dt = Utils.QueryData.datatable("96D59148C5524785B0D8529F5781FA1B", Params) as DataTable;
                if (dt != null)
                {
                    if (dt.Rows.Count > 0)
                    {
                        switch (Convert.ToInt32(dt.Rows[0]["Documento"]))
                        {
                            case 4:
                                //Verificar si es de contado
                                //Debe ser cobrado y aplicado al 100%
                                if (Convert.ToInt32(dt.Rows[0]["StatusAdministrativo"]) == 3 &&
                                    Convert.ToInt32(dt.Rows[0]["StatusFinanciero"]) == 2)
                                {
                                    PedirAtributosAdicionales = true;
                                    CfdiContado(PkDocumento);
                                    return;
                                }
                                if (Convert.ToInt32(dt.Rows[0]["StatusAdministrativo"]) == 3 &&
                                    Convert.ToInt32(dt.Rows[0]["StatusFinanciero"]) == 1)
                                {
                                    // Anticipio is the column name as the query returns it. A
                                    // negative value matches neither branch and leads to the final
                                    // exception.
                                    if (Convert.ToDecimal(dt.Rows[0]["Anticipio"]) == 0)
                                    {
                                        CfdiParcialidades(PkDocumento);
                                        return;
                                    }
                                    if (Convert.ToDecimal(dt.Rows[0]["Anticipio"]) > 0)
                                    {
                                        InfoPago pInfoPago = new InfoPago();
                                        CfdiParcialidadesAnticipo(PkDocumento, pInfoPago);
                                        return;
                                    }
                                }
                                break;
                            case 5:
                                //Nota de crédito
                                IsNotaCredito = true;
                                PedirAtributosAdicionales = true;
                                GenNotaDeCredito(PkDocumento);
                                return;
                            default:
                                throw new Exception("El documento solicitado no esta soportado.");
                        }
                    }
                }
                throw new Exception("El documento solicitado: Está cancelado|No es válido|No existe|No es Factura");
            }
            catch (Exception ex)
            {
                pIsError = true;
                pLastError = ex;
            }
            finally
            {
                if (dt != null) dt.Dispose();
                Utils.WaitCursorDispose();
            }
        }
        /// <summary>
        /// Builds a payment receipt for the document with a fresh InfoPago. CfdiPago catches its
        /// own exceptions, so IsError after this call reflects CfdiPago's outcome.
        /// </summary>
        public void GetDoctoPago(int PkDocumento)
        {
            try
            {
                pIsError = false;
                InfoPago pInfoPago = new InfoPago();
                CfdiPago(PkDocumento, pInfoPago);
            }
            catch (Exception ex)
            {
                pIsError = true;
                pLastError = ex;
            }
            finally { }
        }
        /// <summary>
        /// Loads a certificate and key from the given files with a plain, not encrypted, password.
        /// It returns several lines giving holder, issuer, validity dates, serial number and
        /// IsValid; on failure it returns an empty string and sets the error flags. The Certificado
        /// field is replaced either way.
        /// </summary>
        public string TestCer(string FileCer, string FileKey, string Password)
        {
            string sRt = "";
            try
            {
                pIsError = false;
                Certificado = new talnoza.cfdi.v33.infoCer();
                Certificado.Password = Password;
                Certificado.Load(FileCer, FileKey);
                sRt = "EmitidoPara: " + Certificado.EmitidoPara;
                sRt += Environment.NewLine + "EmitidoPor: " + Certificado.EmitidoPor;
                sRt += Environment.NewLine + "InicioVigencia: " + Certificado.InicioVigencia.ToString();
                sRt += Environment.NewLine + "FinVigencia: " + Certificado.FinVigencia.ToString();
                sRt += Environment.NewLine + "NumeroCertificado: " + Certificado.NumeroCertificado;
                sRt += Environment.NewLine + "EsValido: " + Certificado.IsValid().ToString();
            }
            catch (Exception ex)
            {
                pIsError = true;
                pLastError = ex;
                sRt = "";
            }
            return sRt;
        }
        /// <summary>
        /// Validates XML text against one XSD file and shows the outcome in a message box rather
        /// than in the error flags. Blank text or a missing schema file only warn and return,
        /// collected warnings and errors are shown together, and a clean run shows a success
        /// message. The text is read as UTF-8 bytes through a validating reader, and the whole
        /// document must be read for every event to fire, which is why the loop body is empty.
        /// </summary>
        public void ValidarWithXSD(string pXml, string PathXSD)
        {
            Stream s = null;
            try
            {
                if (string.IsNullOrEmpty(pXml))
                {
                    Utils.Advertencia("Documento en blanco.");
                    return;
                }
                if (!File.Exists(PathXSD))
                {
                    Utils.Advertencia("El archivo XSD de validación no existe");
                    return;
                }
                Utils.WaitCursorInitialize();
                XSDSettings = new XmlReaderSettings();
                XSDSettings.ValidationType = ValidationType.Schema;
                // Warnings are reported too, so the collected text can hold WARNING entries even
                // for a document that passes.
                XSDSettings.ValidationFlags |= XmlSchemaValidationFlags.ReportValidationWarnings;
                XSDSettings.ValidationEventHandler += new System.Xml.Schema.ValidationEventHandler(XSDSettingsValidationEventHandler);
                // A null namespace takes the target namespace from the schema file itself.
                XSDSettings.Schemas.Add(null, PathXSD);
                s = new MemoryStream(Encoding.UTF8.GetBytes(pXml));
                XmlReader reader = XmlReader.Create(s, XSDSettings);
                ErrorXSDValidation = "";
                while (reader.Read())
                { }
                if(!string.IsNullOrEmpty(ErrorXSDValidation))
                {
                    Utils.Advertencia(ErrorXSDValidation);
                    return;
                }
                Utils.Advertencia("Documeto correctamente formado");
            }
            catch (Exception ex)
            {
                // Any exception, such as malformed XML or an unreadable schema, is shown as a
                // message; the finally block releases the cursor again.
                Utils.WaitCursorDispose();
                Utils.Advertencia(ex.Message);
            }
            finally
            {
                if (s != null)
                    s.Dispose();
                Utils.WaitCursorDispose();
            }
        }
        /// <summary>
        /// Recreated on each ValidarWithXSD call, with the handler attached to the new instance
        /// only.
        /// </summary>
        XmlReaderSettings XSDSettings;
        /// <summary>
        /// Appends one line per event as "Linea: n &gt;&gt; Posición: m &gt;&gt; ERROR: message",
        /// or WARNING for warnings; other severities add nothing.
        /// </summary>
        void XSDSettingsValidationEventHandler(object sender, ValidationEventArgs e)
        {
            if (e.Severity == XmlSeverityType.Warning)
            {
                ErrorXSDValidation += string.Format("Linea: {2} >> Posición: {3} >> WARNING: {1}{0}", Environment.NewLine, e.Message, e.Exception.LineNumber, e.Exception.LinePosition);
            }
            else if (e.Severity == XmlSeverityType.Error)
            {
                ErrorXSDValidation +=string.Format("Linea: {2} >> Posición: {3} >> ERROR: {1}{0}", Environment.NewLine, e.Message, e.Exception.LineNumber, e.Exception.LinePosition);
            }
        }

        /// <summary>
        /// Reads a named setting through a keyed scalar query and returns it as text. A null result
        /// or any query error gives ValDef, and a null ValDef becomes an empty string. A database
        /// null is not treated as missing: its ToString is empty, so callers that parse the result
        /// also meet "".
        /// </summary>
        private string GetVariable(string Name, string ValDef)
        {
            Object o = "";
            if (string.IsNullOrEmpty(ValDef)) ValDef = "";
            try
            {
                Parameters p = new Parameters();
                p.add("Name", Name);
                o = Utils.QueryData.scalar("9E7E116106304DCB8FF1D24ECEEDB4BE", p);
                if (o == null) throw new Exception("");
            }
            catch
            {
                o = ValDef;
            }
            return o.ToString();
        }
        /// <summary>
        /// Trims and upper-cases, then lets Convert.ToBoolean decide, so " false " parses normally.
        /// Text it cannot parse is false only when it is "0"; anything else, such as "1" or "SI",
        /// is true, and null or empty is false.
        /// </summary>
        private bool StringToBoolean(string Value)
        {
            if (string.IsNullOrEmpty(Value)) return false;
            Value = Value.Trim().ToUpper();
            try
            {
                return Convert.ToBoolean(Value);
            }
            catch
            {
                if (Value == "0") return false;
                return true;
            }
        }
        /// <summary>
        /// Splits a customs number into groups of 2, 2 and 4 characters and the rest, each of the
        /// first three followed by two spaces: "123456789012345" becomes "12  34  5678  9012345". A
        /// shorter value stops at the first group that does not fit and returns what was built, so
        /// "12345" gives "12  34  ". Null or empty gives an empty string.
        /// </summary>
        private string GetNumeroPedimento(string pNp)
        {
            string Rt = "";
            try
            {
                if (string.IsNullOrEmpty(pNp)) return "";
                Rt += pNp.Substring(0, 2) + "  ";
                Rt += pNp.Substring(2, 2) + "  ";
                Rt += pNp.Substring(4, 4) + "  ";
                Rt += pNp.Substring(8);
            }
            catch { }
            return Rt;
        }
        /// <summary>
        /// Builds, seals, stamps and saves an egress (E) CFDI for a credit note with payment method
        /// PUE. It follows CfdiLoadVtaBase for emitter, receiver, line taxes and header summary.
        /// The differences are that it reads its header through another keyed query, takes the
        /// place of issue from settings, defaults the form of payment to 01, offers the credit-note
        /// variant of the attribute dialog, and adds only the notes and amount-in-words addenda. It
        /// connects and checks for an existing CFDI itself, so it can also be called without
        /// GetDoctoVenta.
        /// </summary>
        public void GenNotaDeCredito(int PkDocumento)
        {
            CFDI Trans = new CFDI("", "");
            try
            {
                pIsError = false;
                DoctoCFDI = FactoryCFDI();
                Certificado = new talnoza.cfdi.v33.infoCer();
                Params = new Parameters();
                talnoza.cfdi.v33.CfdiRelacionados CfdiR = new CfdiRelacionados();
                talnoza.cfdi.v33.CfdiRelacionado CfdiRItem;
                decimal dImportetotal = 0m;
                decimal dImpuestostotal = 0m;
                decimal dDescuentototal = 0m;
                decimal dIeps = 0m;
                decimal dImporte = 0m;
                decimal dDescuento = 0m;
                decimal dIva = 0m;
                decimal d_IepsProd = 0m;
                Dictionary<string, decimal> Traslados = new Dictionary<string, decimal>();
                Utils.ValuesTemp = new Dictionary<string, object>();
                if (!Directory.Exists(PathCfdiExplorer))
                    Directory.CreateDirectory(PathCfdiExplorer);
                ConectarDataBase();
                if (pIsError) return;
                //Verificar que no exista el cfdi del documento
                Params.add("pk", PkDocumento);
                // A null scalar counts as zero, so only a positive count blocks the document.
                if (Convert.ToInt32(Utils.QueryData.scalar("9524171A18CC40609CB17C7794208745", Params) ?? 0) > 0)
                    throw new Exception("Este documento ya cuenta con CFDI.");
                decimal Impuestostemp = 0;
                decimal Ivatemp = 0;
                decimal Iepstemp = 0;
                decimal myValue = 0;
                decimal dTotaldescuento = 0;
                decimal dMontoivatotal = 0;
                decimal auxTotalCantidad = 0;
                decimal auxTotalImporte = 0;
                Decimal IVA = 0;
                bool bIvaExento = false;
                string TxtNotas = "";
                string TituloNota = "Devolución de Mercancias";
                //Decimales de volumen
                try
                {
                    // Only the volume decimals are reloaded here; line amounts use whatever
                    // CanDecRoundBDC holds from an earlier call, or 2 on a fresh instance.
                    CanDecRoundVolMaxi = Convert.ToInt32(GetVariable("FXCA002", "2"));
                }
                catch
                {
                    CanDecRoundVolMaxi = 2;
                }

                //Obtener información general del documento
                Params.clear();
                Params.add("Vta", PkDocumento);

                // Certificate, serie, folio, date, notes, currency and exchange rate come from
                // this header row, keyed by Vta. A missing row is reported as a missing
                // certificate configuration.
                using (DataTable dt = Utils.QueryData.datatable("DDF78F82C2BD4E5E911A08D907F7D5A7", Params) as DataTable)
                {
                    if (dt == null || dt.Rows.Count == 0) throw new Exception("No se encontró certificado configurado en el sistema.");
                    uf_CFDIInfo = Convert.ToInt32(dt.Rows[0]["uf_CFDIInfo"]);
                    Certificado.Password = DecryptPWD(dt.Rows[0]["PwdKey"].ToString());
                    Certificado.Load(dt.Rows[0]["FileCer"].ToString(), dt.Rows[0]["FileKey"].ToString());
                    DoctoCFDI.certificado = System.Convert.ToBase64String(Certificado.Certificado);
                    DoctoCFDI.NoCertificado = Certificado.NumeroCertificado;
                    DoctoCFDI.Serie = dt.Rows[0]["Serie"].ToString();
                    DoctoCFDI.Folio = dt.Rows[0]["Folio"].ToString();
                    DoctoCFDI.Fecha = Convert.ToDateTime(dt.Rows[0]["Fecha"]);
                    // The place of issue starts as setting FXCA102b. When FXCB01121 is "0", its
                    // default, the CPCC column is used instead; otherwise the first setting is
                    // taken as a key and turned into a postal code by another query, and a
                    // non-numeric value throws.
                    DoctoCFDI.LugarExpedicion = GetVariable("FXCA102b", "");
                    if (GetVariable("FXCB01121", "0") == "0") DoctoCFDI.LugarExpedicion = dt.Rows[0]["CPCC"].ToString();
                    else
                    {
                        Params.clear();
                        Params.add("PkPos", Convert.ToInt32(DoctoCFDI.LugarExpedicion));
                        DoctoCFDI.LugarExpedicion = Convert.ToString(Utils.QueryData.scalar("A4707810E97948D08CDBAE1A5DF1C9E6", Params));
                    }
                    TxtNotas = Convert.ToString(dt.Rows[0]["Notas"]);
                    DoctoCFDI.FormaDePago = "01";
                    DoctoCFDI.Moneda = dt.Rows[0]["Moneda"].ToString();
                    //Formato de decimales de los atributos monetarios
                    try
                    {
                        //Se valida que este documentado la moneda como ISO
                        talnoza.cfdi.v33.cat.Moneda Mon = talnoza.cfdi.v33.cat.Moneda.Validar(DoctoCFDI.Moneda);
                        CanDecRoundMoneda = Mon.Decimales;
                    }
                    catch
                    {
                        CanDecRoundMoneda = 2;
                    }
                    if (!(DoctoCFDI.Moneda == "MXN" || DoctoCFDI.Moneda == "XXX"))
                        DoctoCFDI.TipoCambio = Math.Round(Convert.ToDecimal(dt.Rows[0]["TipoCambio"]), 6);

                    // The header totals go to Utils.ValuesTemp as in the sale path; only
                    // TImpuestos is read again here.
                    Utils.ValuesTemp.Add("TImpuestos", Math.Round(Convert.ToDecimal(dt.Rows[0]["Impuestos"]), CanDecRoundBDC));
                    Utils.ValuesTemp.Add("TIVA", Math.Round(Convert.ToDecimal(dt.Rows[0]["IVA"]), CanDecRoundBDC));
                    Utils.ValuesTemp.Add("TIEPS", Math.Round(Convert.ToDecimal(dt.Rows[0]["IEPS"]), CanDecRoundBDC));
                }
                //La nota de credito es un comprobante de egreso
                DoctoCFDI.tipoDeComprobante = TipoDeComprobante.E;
                DoctoCFDI.metodoDePago = "PUE";
                //Obtener información general del emisor
                using (DataTable dt1 = Utils.QueryData.datatable("CFE40086152842068063F4D17577146B", null) as DataTable)
                {
                    if (dt1 == null || dt1.Rows.Count == 0) throw new Exception("No se encontró informacion del Emisor.");
                    DoctoCFDI.Emisor.Nombre = XmlEscape(dt1.Rows[0]["Emisor"].ToString());
                    DoctoCFDI.Emisor.Rfc = XmlEscape(dt1.Rows[0]["Rfc"].ToString());
                    DoctoCFDI.Emisor.RegimenFiscal = Convert.ToString(dt1.Rows[0]["Regimen"]);
                    ufEmisor = DoctoCFDI.Emisor.Rfc;
                }

                //Obtener información general del receptor
                Params.clear();
                Params.add("pk", PkDocumento);

                using (DataTable dt2 = Utils.QueryData.datatable("5EF465B4E2D64F07B333E8270A7BA382", Params) as DataTable)
                {
                    if (dt2 == null || dt2.Rows.Count == 0) throw new Exception("No se encontró información relacionado con el receptor.");
                    DoctoCFDI.Receptor.nombre = XmlEscape(dt2.Rows[0]["Nombre"].ToString());
                    // The receiver's key is kept in Utils.ICliente.
                    Utils.ICliente = Convert.ToInt32(dt2.Rows[0]["sys_pk"]);
                    string c2 = dt2.Rows[0]["Rfc"].ToString();
                    DoctoCFDI.Receptor.rfc = c2;
                    if (c2.ToUpper() == "XEXX010101000")
                    {
                        c2 = dt2.Rows[0]["ResidenciaFiscal"].ToString();
                        DoctoCFDI.Receptor.ResidenciaFiscal = c2;
                        DoctoCFDI.Receptor.NumRegIdTrib = dt2.Rows[0]["Curp"].ToString();
                    }
                    c2 = dt2.Rows[0]["UsoCFDI"].ToString();
                    DoctoCFDI.Receptor.UsoCFDI = c2;
                }

                //Pedir los atributos Forma de pago, Condiciones de pago, Motivo de la nota de credito
                //"CFDI Relacionados" y Uso de CFDI
                if (ShowDlgFormaPagoUsoCfdi)
                {
                    using (dlgAttributesAdd dlg = new dlgAttributesAdd())
                    {
                        Utils.WaitCursorDispose();
                        //Cargar los datos a la pantalla
                        dlg.CveFormaPago = DoctoCFDI.FormaDePago;
                        dlg.CveUsoCfdi = DoctoCFDI.Receptor.UsoCFDI;
                        dlg.IsNotaCredito = IsNotaCredito;
                        // The dialog opens with a default motive text and condition of payment.
                        // The motive typed there is read back into TituloNota after the dialog
                        // closes.
                        dlg.txtDesNC.Text = TituloNota;
                        dlg.txtConPago.Text = "PAGO EN UNA SOLA EXHIBICIÓN";
                        //Cargar los catalogos
                        dlg.LoadCatalog();
                        if (dlg.ShowDialog() == DialogResult.Cancel)
                            throw new Exception("Generación CFDI cancelado por el usuario.");
                        DoctoCFDI.FormaDePago = dlg.CveFormaPago;
                        DoctoCFDI.Receptor.UsoCFDI = dlg.CveUsoCfdi;
                        DoctoCFDI.condicionesDePago = dlg.txtConPago.Text;
                        // Unlike the sale path, TipoRelacion is always copied and every UUID in
                        // dlg.relacionados is added, without a flag check.
                        DoctoCFDI.Relacionados.TipoRelacion = dlg.TipoRelacion;
                        foreach (string Rel in dlg.relacionados)
                        {
                            CfdiRItem = new CfdiRelacionado();
                            CfdiRItem.UUID = Rel;
                            DoctoCFDI.Relacionados.AgregarCFDIRelacionado(CfdiRItem);
                        }
                        TituloNota = dlg.txtDesNC.Text;
                        Utils.WaitCursorInitialize();
                    }
                }
                else
                {
                    //Verificar si existe valores no nulos en las propiedades
                    if (!string.IsNullOrEmpty(IdSatFormaPago)) DoctoCFDI.FormaDePago = IdSatFormaPago;
                    DoctoCFDI.Receptor.UsoCFDI = IdSatUsoCfdi;
                }


                //Cargar el detalle del documento
                Params.clear();
                Params.add("Vta", PkDocumento);

                #region generar cadena original del CFDI
                string Cadenageneral = this.DoctoCFDI.XML();
                #endregion
                //Diccionario para almacenar las tasas de los impuestos y cargar en los top del CFDI
                Dictionary<decimal, decimal> dtTasa = new Dictionary<decimal, decimal>();
                Dictionary<decimal, decimal> dtTasaImporte = new Dictionary<decimal, decimal>();
                Parameters params1 = new Parameters();
                params1.add("pk", PkDocumento);

                // Detail lines come from the same detail query the sale uses, keyed by the credit
                // note. Each becomes a concept under the same tax rules as CfdiLoadVtaBase, except
                // that notes are not appended to descriptions.
                using (DataTable dt4 = Utils.QueryData.datatable("3865A5F4F00442E6BAE7C7A6BACF2195", params1) as DataTable)
                {
                    foreach (DataRow Prod in dt4.Rows)
                    {
                        Concepto oConcepto = new talnoza.cfdi.v33.Concepto();
                        oConcepto.Decimales = CanDecRoundBDC;
                        //Atributos básicos para el concepto
                        oConcepto.ClaveProdServ = Prod["ClaveProSer"].ToString();
                        oConcepto.noIdentificacion = Prod["Codigo"].ToString();
                        oConcepto.cantidad = Math.Round(Convert.ToDecimal(Prod["Cantidad"]), CanDecRoundVolMaxi);
                        oConcepto.ClaveUnidad = Prod["ClaveUnidad"].ToString();
                        oConcepto.unidad = Prod["Unidad"].ToString();
                        oConcepto.descripcion = XmlEscape(Prod["Descripcion"].ToString());
                        oConcepto.importe = Math.Round(Convert.ToDecimal(Prod["Importe"]), CanDecRoundBDC);
                        dImporte += oConcepto.importe;
                        oConcepto.valorUnitario = Math.Round(Convert.ToDecimal(Prod["ValorUnitario"]), CanDecRoundBDC);
                        oConcepto.Descuento = Math.Round(Convert.ToDecimal(Prod["Descuento"]), CanDecRoundBDC);
                        dDescuento += oConcepto.Descuento;
                        //Cargar las retenciones o traslados
                        dIeps = Math.Round(Convert.ToDecimal(Prod["Impuestos"]), CanDecRoundBDC);
                        if (dIeps > 0)
                        {
                            //Sólo si aplica
                            ConceptoTraslados Traslados0 = new ConceptoTraslados();
                            dIeps = Math.Round(Convert.ToDecimal(Prod["IEPS"]), CanDecRoundBDC);
                            d_IepsProd = 0;

                            // Same IEPS rule as for sales: the rate is the first '|' part of pIeps
                            // without '%', divided by 100, and the base is amount less discount.
                            // The IEPS amount then raises the IVA base of the same line.
                            if (dIeps > 0 && Prod["pIeps"].ToString().Split('|')[0] != "%")
                            {
                                talnoza.cfdi.v33.ConceptoTraslado Traslado1 = new talnoza.cfdi.v33.ConceptoTraslado();
                                string iKey = "IEPS|";
                                IVA = Convert.ToDecimal(Prod["pIeps"].ToString().Split('|')[0].Replace("%", "")) / 100;
                                Traslado1.TasaOCuota = Math.Round(IVA, 6);
                                iKey += IVA.ToString(System.Globalization.CultureInfo.InvariantCulture);
                                Traslado1.Decimales = CanDecRoundBDC;
                                Traslado1.Base = Math.Round(oConcepto.importe - oConcepto.Descuento, CanDecRoundBDC);
                                Traslado1.Importe = Math.Round(Traslado1.Base * IVA, CanDecRoundBDC);
                                dImpuestostotal += Traslado1.Importe;
                                dTotaldescuento += Traslado1.Importe;
                                d_IepsProd = Traslado1.Importe;
                                Traslado1.Impuesto = "003";
                                Traslado1.TipoFactor = "Tasa";

                                if (Traslados.ContainsKey(iKey)) Traslados[iKey] += Traslado1.Importe; else Traslados.Add(iKey, Traslado1.Importe);
                                Traslados0.AddTraslado(Traslado1);
                            }

                            dIeps = Math.Round(Convert.ToDecimal(Prod["IVA"]), CanDecRoundBDC);
                            //El IVA NO es requerido
                            if (dIeps >= 0)
                            {
                                bIvaExento = Prod["pIva"].ToString().Split('|')[0] == "%";
                                if (!bIvaExento)
                                {
                                    talnoza.cfdi.v33.ConceptoTraslado Traslado1 = new talnoza.cfdi.v33.ConceptoTraslado();
                                    string iKey = "IVA|";
                                    Traslado1.Decimales = CanDecRoundBDC;
                                    IVA = Convert.ToDecimal(Prod["pIva"].ToString().Split('|')[0].Replace("%", "")) / 100;
                                    Traslado1.TasaOCuota = Math.Round(IVA, 6);
                                    iKey += IVA.ToString(System.Globalization.CultureInfo.InvariantCulture);
                                    Traslado1.Base = Math.Round(oConcepto.importe - oConcepto.Descuento + d_IepsProd, CanDecRoundBDC);
                                    Traslado1.Importe = Math.Round(Traslado1.Base * IVA, CanDecRoundBDC);
                                    dImpuestostotal += Traslado1.Importe;
                                    dMontoivatotal += Traslado1.Importe;
                                    Traslado1.Impuesto = "002";
                                    Traslado1.TipoFactor = "Tasa";
                                    if (Traslados.ContainsKey(iKey))
                                    {
                                        Traslados[iKey] += Traslado1.Importe;
                                    }
                                    else
                                    {
                                        // A new IVA key is added only for a non-zero rate, so a
                                        // zero-rate IVA stays on its concept and is left out of
                                        // the header summary.
                                        if (IVA != 0)
                                        {
                                            Traslados.Add(iKey, Traslado1.Importe);
                                        }
                                    }
                                    Traslados0.AddTraslado(Traslado1);
                                }
                            }
                            oConcepto.Impuestos.AddTraslados(Traslados0);
                        }
                        else
                        {
                            Params.clear();
                            Params.add("p_pk", Convert.ToInt32(Prod["sys_pk"]));
                            ConceptoTraslados TrasladosI = new ConceptoTraslados();
                            talnoza.cfdi.v33.ConceptoTraslado Traslado2 = null;
                            object oTasa = Utils.QueryData.scalar("A20BC6F9E5AB45428EBB14A66B26CC0012", Params);
                            if (oTasa != null)
                            {
                                using (DataTable dt5 = Utils.QueryData.datatable("A20BC6F9E5AB45428EBB14A66B26CC0012", Params) as DataTable)
                                {
                                    foreach (DataRow drImp in dt5.Rows)
                                    {
                                        int itasa = Convert.ToInt32(drImp["pTasa"]);
                                        string sImpNombre = drImp["ImpNombre"].ToString();
                                        // pTasa 1 marks the tax row as exempt. Otherwise the tax
                                        // name is checked for "exento" in any case, and only a
                                        // non-exempt row with a usable IVA rate gets a rate
                                        // transfer.
                                        if (itasa == 1)
                                        {
                                            Traslado2 = new talnoza.cfdi.v33.ConceptoTraslado();
                                            Traslado2.Decimales = CanDecRoundBDC;
                                            Traslado2.Base = Math.Round(oConcepto.importe - oConcepto.Descuento, CanDecRoundBDC);
                                            Traslado2.Impuesto = "002";
                                            Traslado2.TipoFactor = "Exento";
                                            TrasladosI.AddTraslado(Traslado2);
                                            oConcepto.Impuestos.AddTraslados(TrasladosI);
                                        }
                                        else
                                        {
                                            int indexCar = sImpNombre.IndexOf("exento", StringComparison.OrdinalIgnoreCase);
                                            if (indexCar >= 0)
                                            {
                                                Traslado2 = new talnoza.cfdi.v33.ConceptoTraslado();
                                                Traslado2.Decimales = CanDecRoundBDC;
                                                Traslado2.Base = Math.Round(oConcepto.importe - oConcepto.Descuento, CanDecRoundBDC);
                                                Traslado2.Impuesto = "002";
                                                Traslado2.TipoFactor = "Exento";
                                                TrasladosI.AddTraslado(Traslado2);
                                                oConcepto.Impuestos.AddTraslados(TrasladosI);
                                            }
                                            else
                                            {
                                                if (Prod["pIva"].ToString().Split('|')[0] == "%") { continue; }
                                                Traslado2 = new talnoza.cfdi.v33.ConceptoTraslado();
                                                Traslado2.Decimales = CanDecRoundBDC;
                                                IVA = Convert.ToDecimal(Prod["pIva"].ToString().Split('|')[0].Replace("%", "")) / 100;

                                                Traslado2.Base = Math.Round(oConcepto.importe - oConcepto.Descuento, CanDecRoundBDC);
                                                Traslado2.Importe = Math.Round(Traslado2.Base * IVA, CanDecRoundBDC);
                                                Traslado2.TasaOCuota = Math.Round(IVA, 6);
                                                Traslado2.Impuesto = "002";
                                                Traslado2.TipoFactor = "Tasa";
                                                TrasladosI.AddTraslado(Traslado2);
                                                oConcepto.Impuestos.AddTraslados(TrasladosI);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        //Información aduanera
                        Params.clear();
                        Params.add("pk", Prod["sys_pk"]);

                        using (DataTable dt6 = Utils.QueryData.datatable("0416CE462D45474697EBC1EA06094007", Params) as DataTable)
                        {
                            if (dt6 != null)
                            {
                                foreach (DataRow dr4 in dt6.Rows)
                                {
                                    InformacionAduanera InfoAdu = new talnoza.cfdi.v33.InformacionAduanera();
                                    InfoAdu.NumeroPedimento = XmlEscape(GetNumeroPedimento(dr4["NumeroPedimento"].ToString()));
                                    oConcepto.AgregarInformacionAduanera(InfoAdu);
                                }
                            }
                        }
                        DoctoCFDI.AgregarConcepto(oConcepto);
                        Application.DoEvents();
                    }
                }
                //Establecer los totales de los impuestos
                Impuestostemp = Math.Round(Convert.ToDecimal(Utils.ValuesTemp["TImpuestos"]), CanDecRoundBDC);
                if (Impuestostemp > 0)
                {
                    Traslado Tr;
                    iTrasla Trasl = new iTrasla();
                    Impuestostemp = 0;
                    foreach (var Impu in Traslados)
                    {
                        Trasl.analizaClave(Impu.Key);
                        Tr = new talnoza.cfdi.v33.Traslado();
                        Tr.Decimales = CanDecRoundMoneda;
                        Tr.Importe = Math.Round(Impu.Value, CanDecRoundMoneda);
                        Tr.TipoFactor = "Tasa";
                        Tr.TasaOCuota = Math.Round(Trasl.Tasa, 6);

                        if (Trasl.Tipo == iTrasla.tipoiTrasla.ieps)
                        {
                            Tr.impuesto = ImpuestosTrasladados.IEPS;
                        }
                        if (Trasl.Tipo == iTrasla.tipoiTrasla.iva)
                        {
                            Tr.impuesto = ImpuestosTrasladados.IVA;
                        }
                        Impuestostemp += Math.Round(Impu.Value, CanDecRoundBDC);
                        DoctoCFDI.Impuestos.AgregarTraslado(Tr);
                    }
                    DoctoCFDI.Impuestos.totalImpuestosTrasladados = Math.Round(Impuestostemp, CanDecRoundMoneda);
                }
                //Guardar los totales del CFDI
                DoctoCFDI.subTotal = Math.Round(dImporte, CanDecRoundMoneda);
                DoctoCFDI.descuento = Math.Round(dDescuento, CanDecRoundMoneda);
                DoctoCFDI.total = Math.Round(DoctoCFDI.subTotal - DoctoCFDI.descuento + DoctoCFDI.Impuestos.totalImpuestosTrasladados, CanDecRoundMoneda);
                //Generar addenda
                string cadenaAddenda = DoctoCFDI.XML();
                talnoza.cfdi.addenda.addenda Addenda = new talnoza.cfdi.addenda.addenda();
                //Cargar las notas del documento
                if (!string.IsNullOrEmpty(TxtNotas))
                    Addenda.notas = XmlEscape(TxtNotas);
                //Cargar el importe en letras
                talnoza.cfdi.v33.cat.Moneda Mon4a = talnoza.cfdi.v33.cat.Moneda.Validar(DoctoCFDI.Moneda);
                talnoza.cfdi.addenda.addendaEtiqueta addEti = new talnoza.cfdi.addenda.addendaEtiqueta();
                addEti.id = "NumLetraTotalDocumento";
                addEti.valor = string.Format("{0} {1} {2} {3}", NumerosEnLetras.ParteEntera(DoctoCFDI.total), XmlEscape(Mon4a.Descripcion), NumerosEnLetras.ParteDecimal(DoctoCFDI.total), Mon4a.Clave).ToUpper();
                Addenda.etiqueta.Add(addEti);

                //Agregar la addenda al DoctoFiscal
                DoctoCFDI.AgregarAddenda(talnoza.cfdi.addenda.addenda.GetElementCFDI(Addenda));

                //Sellar la cadena original
                talnoza.cfdi.v33.CFDI.SAT_XSLT_Path = "cadenaoriginal_3_3.xslt";
                // The note is sealed right after its addenda is added, with no custom addenda swap
                // and no reload, so the object sealed is the one built above.
                talnoza.cfdi.v33.CFDI.sellarEmisor(Certificado, DoctoCFDI, talnoza.cfdi.v33.CFDI.OriginalStringsGeneratingMethod.UsingXSLT);


                //Asignar la cuenta de timbrado
                GetCtaCtiAndPassword();
                //Timbrar el CFDI
                IsTimbrado = false;
                Timbrar(CtaTimbrado, PwdCtaTimbrado, DoctoCFDI.XML());
                if (pIsError) return;
                IsTimbrado = true;
                // The stamp is saved against the credit note's own key, which also runs the
                // decimal adjustment program.
                SaveInfoXmlTimbrado(PkVta: PkDocumento);
            }
            catch (Exception ex)
            {
                pIsError = true;
                pLastError = ex;
            }
        }
        /// <summary>
        /// Classifies a product's tax from the first row of the tax query. It returns 0 when pTasa
        /// is 1, 1 when pTasa is anything else and Toc is zero, 0 when Toc is non-zero, and -1 on
        /// any error, such as a null table or no rows.
        /// </summary>
        public decimal GetpTasaimp(int pk, decimal Toc)
        {
            Parameters Pr = new Parameters();
            Pr.add("p_pk", pk);
            try
            {
                using (DataTable dtImp = Utils.QueryData.datatable("A20BC6F9E5AB45428EBB14A66B26CC0012", Pr) as DataTable)
                {
                    int itasa = Convert.ToInt32(dtImp.Rows[0]["pTasa"]);

                    if (itasa == 1)
                    {
                        return 0;
                    }
                    if (Toc == 0)
                    {
                        return 1;
                    }
                }
            }
            catch { return -1; }
            return 0;
        }
        /// <summary>
        /// Builds, seals, stamps and saves one global income invoice (PUE, form of payment 01) to
        /// the general-public RFC. Each detail row becomes one concept with fixed product key,
        /// quantity 1, unit ACT and description Venta, and its taxes are rebuilt from the lines
        /// behind that row, read by its NoIdentificacion and grouped by rate. The concept groups
        /// feed Traslados, which is keyed by rate alone, and TasasIva records which rates came from
        /// IVA; that decides both the concept nodes and the header summary. A scalar query chooses
        /// between peso and dollar detail, and dollar amounts are not rounded per line.
        /// </summary>
        public void GenFacturaGlobal(int PkDocumento)
        {
            decimal d_t_IVA;
            decimal d_t_IEPS;
            decimal dImporte;
            decimal dDescuento;
            decimal d_t_impuestos;
            decimal d_Dcto;
            decimal d_impuesto;
            string pXML;
            string Documento;
            decimal TipoCambio;
            Dictionary<decimal, decimal> Traslados = new Dictionary<decimal, decimal>();
            //Tasas de los grupos de IVA: los grupos sólo se separan por tasa
            HashSet<decimal> TasasIva = new HashSet<decimal>();
            try
            {
                pIsError = false;
                DoctoCFDI = FactoryCFDI();
                Certificado = new talnoza.cfdi.v33.infoCer();
                Params = new Parameters();
                //Verificar que exista la carpeta donde se crean los archivos del CFDI
                if (!Directory.Exists(PathCfdiExplorer))
                    Directory.CreateDirectory(PathCfdiExplorer);
                //Pasar al siguiente paso, validar que exista la conexión
                ConectarDataBase();
                if (pIsError) return;
                //Validar que la venta no se haya timbrado
                Params.add("pk", PkDocumento);
                if (Convert.ToInt32(Utils.QueryData.scalar("9524171A18CC40609CB17C7794208745", Params) ?? 0) > 0)
                    throw new Exception("Este documento ya cuenta con CFDI.");

                //Totales del documento para establecer los totales del CFDI
                decimal TImporte;
                decimal TDescuento;
                decimal TImpuestos;
                TImporte = 0;
                TDescuento = 0;
                TImpuestos = 0;

                //Decimales de descuento
                try
                {
                    // Only the line-amount decimals are read from settings here; every concept has
                    // quantity 1, so the volume decimals play no part.
                    CanDecRoundBDC = Convert.ToInt32(GetVariable("FXCA001", "2"));
                }
                catch
                {
                    CanDecRoundBDC = 2;
                }


                //Obtener información general del documento
                Params.clear();
                Params.add("Vta", PkDocumento);

                bool extranjero = false;
                DataTable dt1;

                using (DataTable dt = Utils.QueryData.datatable("DDF78F82C2BD4E5E911A08D907F7D5A7", Params) as DataTable)
                {
                    if (dt == null || dt.Rows.Count == 0) throw new Exception("No se encontró certificado configurado en el sistema.");

                    uf_CFDIInfo = Convert.ToInt32(dt.Rows[0]["uf_CFDIInfo"]);

                    Certificado.Password = DecryptPWD(dt.Rows[0]["PwdKey"].ToString());
                    Certificado.Load(dt.Rows[0]["FileCer"].ToString(), dt.Rows[0]["FileKey"].ToString());
                    DoctoCFDI.certificado = System.Convert.ToBase64String(Certificado.Certificado);
                    DoctoCFDI.NoCertificado = Certificado.NumeroCertificado;
                    DoctoCFDI.Serie = dt.Rows[0]["Serie"].ToString();
                    DoctoCFDI.Folio = dt.Rows[0]["Folio"].ToString();
                    DoctoCFDI.Fecha = Convert.ToDateTime(dt.Rows[0]["Fecha"]);
                    DoctoCFDI.LugarExpedicion = GetVariable("FXCA102b", "");
                    if (GetVariable("FXCB01121", "0") == "0") DoctoCFDI.LugarExpedicion = dt.Rows[0]["CPCC"].ToString();
                    else
                    {
                        Params.clear();
                        Params.add("PkPos", Convert.ToInt32(DoctoCFDI.LugarExpedicion));
                        DoctoCFDI.LugarExpedicion = Convert.ToString(Utils.QueryData.scalar("A4707810E97948D08CDBAE1A5DF1C9E6", Params));
                    }

                    Documento = Convert.ToString(dt.Rows[0]["Notas"]);
                    // The exchange rate is read for every document but written only when the
                    // dollar detail is used.
                    TipoCambio = Convert.ToDecimal(dt.Rows[0]["TipoCambio"]);
                }
                //Forma de pago fija
                DoctoCFDI.FormaDePago = "01";
                //Moneda 
                DoctoCFDI.Moneda = "MXN";
                // Currency decimals come from MXN even when the document switches to USD below.
                CanDecRoundMoneda = talnoza.cfdi.v33.cat.Moneda.Validar("MXN").Decimales;
                //Tipo de comprobante es de de ingreso
                //por el momento, la factura global esta destinada a facturas de ingreso
                DoctoCFDI.tipoDeComprobante = TipoDeComprobante.I;

                //Método de pago en una sola exhibición
                DoctoCFDI.metodoDePago = "PUE";

                //Cargar la información del emisor
                using (DataTable dtEmisor = Utils.QueryData.datatable("CFE40086152842068063F4D17577146B", null) as DataTable)
                {
                    if (dtEmisor == null || dtEmisor.Rows.Count == 0) throw new Exception("No se encontró informacion del Emisor.");
                    DoctoCFDI.Emisor.Nombre = XmlEscape(dtEmisor.Rows[0]["Emisor"].ToString());
                    DoctoCFDI.Emisor.Rfc = XmlEscape(dtEmisor.Rows[0]["Rfc"].ToString());
                    DoctoCFDI.Emisor.RegimenFiscal = Convert.ToString(dtEmisor.Rows[0]["Regimen"]);
                    ufEmisor = DoctoCFDI.Emisor.Rfc;
                }
                //Receptor público en general
                DoctoCFDI.Receptor.rfc = "XAXX010101000";
                // The receiver is fixed to the general-public RFC with CFDI use P01. No receiver
                // name is set and the attribute dialog is not shown.
                DoctoCFDI.Receptor.UsoCFDI = "P01";

                //Obtener el detalle del documento
                Params.clear();
                Params.add("Vta", PkDocumento);


                // A null scalar counts as 1, so the peso detail query is the default. Any other
                // value selects the dollar query, currency USD and the header's exchange rate at
                // six decimals.
                if (Convert.ToInt32(Utils.QueryData.scalar("997C04F7817111E99FA6000C29061517", Params) ?? 1) == 1)
                {
                    dt1 = Utils.QueryData.datatable("7859A4F60D01452B9B5C8AF8B44FD08D", Params) as DataTable;
                }
                else
                {
                    //Documento en dólares
                    dt1 = Utils.QueryData.datatable("E976EA5A817011E99FA6000C29061517", Params) as DataTable;
                    DoctoCFDI.Moneda = "USD";
                    DoctoCFDI.TipoCambio = Math.Round(TipoCambio, 6);
                    extranjero = true;
                }

                if (dt1 == null || dt1.Rows.Count == 0) throw new Exception("No se encontró detalle del documento.");
                foreach (DataRow dr in dt1.Rows)
                {
                    talnoza.cfdi.v33.Concepto oConcepto = new talnoza.cfdi.v33.Concepto();
                    oConcepto.Decimales = this.CanDecRoundBDC;
                    //Atributos básicos para el concepto, fijos
                    oConcepto.ClaveProdServ = "01010101";
                    oConcepto.noIdentificacion = dr["NoIdentificacion"].ToString();
                    oConcepto.cantidad = decimal.One;
                    oConcepto.ClaveUnidad = "ACT";
                    oConcepto.descripcion = "Venta";
                    // Peso amounts are rounded to line decimals, while dollar amounts keep their
                    // stored precision.
                    if (!extranjero) dImporte = Math.Round(Convert.ToDecimal(dr["Importe"]), CanDecRoundBDC);
                    else dImporte = Convert.ToDecimal(dr["Importe"]);
                    oConcepto.valorUnitario = dImporte;
                    // Unit value and amount are the same, since the quantity is 1.
                    oConcepto.importe = dImporte;
                    TImporte += dImporte;
                    if (!extranjero) d_Dcto = Math.Round(Convert.ToDecimal(dr["Descuento"]), CanDecRoundBDC);
                    else d_Dcto = Convert.ToDecimal(dr["Descuento"]);
                    oConcepto.Descuento = d_Dcto;
                    TDescuento += d_Dcto;

                    if (!extranjero)
                    {
                        d_t_IEPS = Math.Round(Convert.ToDecimal(dr["Ieps"]), CanDecRoundBDC);
                        d_t_IVA = Math.Round(Convert.ToDecimal(dr["Iva"]), CanDecRoundBDC);
                    }

                    else
                    {
                        d_t_IEPS = Convert.ToDecimal(dr["Ieps"]);
                        d_t_IVA = Convert.ToDecimal(dr["Iva"]);
                    }
                    // d_t_impuestos is the row's IEPS plus IVA. When it is positive the lines are
                    // processed as taxed; otherwise they are only classified as exempt or IVA.
                    d_t_impuestos = d_t_IEPS + d_t_IVA;
                    //Información de impuestos sólo en caso de que existan
                    //De lo contrario se debe forzar a un excento de impuestos

                    Params.clear();
                    // The lines behind this concept are read under the key ref, using the
                    // concept's NoIdentificacion.
                    Params.add("ref", oConcepto.noIdentificacion);
                    decimal cantidad = 0m;
                    decimal valor = 0m;
                    decimal descuento = 0m;
                    decimal TasaIeps = 0m;
                    decimal TasaIva = 0m;
                    decimal importeIvaConceto = 0m;
                    decimal BaseIva = 0m;
                    decimal MontoIeps = 0m;
                    using (DataTable dt2 = Utils.QueryData.datatable("7859A4F60D01452B9B5C8AF8B44FD01E", Params) as DataTable)
                    {
                        // For each concept, GrupoIvaImporte sums bases and GrupoIva sums tax
                        // amounts under the same rate key. Exempt lines use key -1, where GrupoIva
                        // only counts -1 per line, and IEPS lines use their IEPS rate as key.
                        Dictionary<decimal, decimal> GrupoIva = new Dictionary<decimal, decimal>();
                        Dictionary<decimal, decimal> GrupoIvaImporte = new Dictionary<decimal, decimal>();
                        talnoza.cfdi.v33.ConceptoTraslados CptoTraslados = new talnoza.cfdi.v33.ConceptoTraslados();
                        talnoza.cfdi.v33.ConceptoTraslado CptoTraslado;
                        decimal BaseDiv;
                        decimal importeIva = 0m;
                        decimal dImporteTraslado = 0m;
                        decimal dImporteIeps;
                        foreach (DataRow drImp in dt2.Rows)
                        {
                            // Lines noted $DP$ with a quantity below 1 are left out entirely.
                            if (drImp["Notas"].ToString() == "$DP$" && Convert.ToDecimal(drImp["Cantidad"].ToString()) < 1)
                                continue;
                            // dImporteIeps is reset per line, so one line's IEPS never raises
                            // another line's IVA base.
                            dImporteIeps = 0;
                            descuento = Math.Round(Convert.ToDecimal(drImp["DescuentoT"]), CanDecRoundBDC);
                            // The quantity is rounded to line-amount decimals here, not to volume
                            // decimals.
                            cantidad = Math.Round(Convert.ToDecimal(drImp["Cantidad"]), CanDecRoundBDC);
                            valor = Math.Round(Convert.ToDecimal(drImp["ValorUnitario"]), CanDecRoundBDC);
                            if (d_t_impuestos > 0)
                            {
                                //Sólo si aplica
                                d_impuesto = Math.Round(Convert.ToDecimal(drImp["Imp1"]), CanDecRoundBDC);
                                // Inside the loop d_t_IVA is overwritten with the line's own Imp3,
                                // so the IVA branch below follows the line rather than the concept
                                // row.
                                d_t_IVA = Math.Round(Convert.ToDecimal(drImp["Imp3"]), CanDecRoundBDC);

                                if (d_impuesto > 0 && drImp["Tasa1"].ToString().Split('|')[0] != "%")
                                {
                                    //Tasa de IEPS de la fila
                                    TasaIeps = Math.Round(Convert.ToDecimal(drImp["Tasa1"].ToString().Split('|')[0].Replace("%", "")) / 100, 6);
                                    // The IEPS base is unit value times quantity less the line
                                    // discount: 3 × 40.00 - 10.00 = 110.00, and at 0.08 the IEPS
                                    // is 8.80, which also raises this line's IVA base.
                                    BaseDiv = Math.Round((valor * cantidad) - descuento, CanDecRoundBDC);
                                    if (GrupoIvaImporte.ContainsKey(TasaIeps))
                                    {
                                        GrupoIvaImporte[TasaIeps] += BaseDiv;
                                    }
                                    else GrupoIvaImporte.Add(TasaIeps, BaseDiv);
                                    MontoIeps = Math.Round(BaseDiv * TasaIeps, CanDecRoundBDC);
                                    if (GrupoIva.ContainsKey(TasaIeps))
                                    {
                                        GrupoIva[TasaIeps] += MontoIeps;
                                    }
                                    else GrupoIva.Add(TasaIeps, MontoIeps);
                                    dImporteIeps = MontoIeps;
                                    dImporteTraslado = MontoIeps;
                                }
                                //El IVA NO es requerido
                                if (d_t_IVA >= 0)
                                {
                                    // A line whose IVA rate field starts with "%" skips the rest
                                    // of its processing but keeps any IEPS already grouped.
                                    if (drImp["Tasa3"].ToString().Split('|')[0] == "%") { continue; }
                                    TasaIva = Math.Round(Convert.ToDecimal(drImp["Tasa3"].ToString().Split('|')[0].Replace("%", "")) / 100, 6);
                                    // A zero-IVA line is grouped as exempt when Exento is 1 or its
                                    // tax name contains "exento". Otherwise it is grouped under
                                    // its IVA rate like a taxed line, which for a zero rate gives
                                    // a zero amount.
                                    if (d_t_IVA == 0)
                                    {
                                        if (drImp["Exento"] != null)
                                        {
                                            string nImp = drImp["NomImpuesto"].ToString();
                                            if (Convert.ToInt32(drImp["Exento"]) == 1)
                                            {
                                                BaseIva = Math.Round((cantidad * valor) - descuento, CanDecRoundBDC);
                                                if (GrupoIvaImporte.ContainsKey(-1m))
                                                {
                                                    GrupoIvaImporte[-1] += BaseIva;
                                                }
                                                else GrupoIvaImporte.Add(-1, BaseIva);

                                                if (GrupoIva.ContainsKey(-1))
                                                {
                                                    GrupoIva[-1] += -1;
                                                }
                                                else GrupoIva.Add(-1, -1);
                                            }
                                            else
                                            {
                                                int indexCar = nImp.IndexOf("exento", StringComparison.OrdinalIgnoreCase);
                                                if (indexCar >= 0)
                                                {
                                                    BaseIva = Math.Round((cantidad * valor) - descuento, CanDecRoundBDC);
                                                    if (GrupoIvaImporte.ContainsKey(-1m))
                                                    {
                                                        GrupoIvaImporte[-1] += BaseIva;
                                                    }
                                                    else GrupoIvaImporte.Add(-1, BaseIva);

                                                    if (GrupoIva.ContainsKey(-1))
                                                    {
                                                        GrupoIva[-1] += -1;
                                                    }
                                                    else GrupoIva.Add(-1, -1);
                                                }
                                                else
                                                {
                                                    BaseIva = Math.Round((cantidad * valor) - descuento + dImporteIeps, CanDecRoundBDC);
                                                    importeIvaConceto = Math.Round(BaseIva * TasaIva, CanDecRoundBDC);
                                                    TasasIva.Add(TasaIva);
                                                    if (GrupoIvaImporte.ContainsKey(TasaIva))
                                                    {
                                                        GrupoIvaImporte[TasaIva] += BaseIva;
                                                    }
                                                    else GrupoIvaImporte.Add(TasaIva, BaseIva);

                                                    if (GrupoIva.ContainsKey(TasaIva))
                                                    {
                                                        GrupoIva[TasaIva] += importeIvaConceto;
                                                    }
                                                    else GrupoIva.Add(TasaIva, importeIvaConceto);
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // A taxed line adds its base, IEPS included, and its
                                        // rounded IVA under its rate, and marks that rate as IVA.
                                        // Continuing the example, 118.80 at 0.16 is 19.008,
                                        // rounded to 19.01.
                                        BaseIva = Math.Round((cantidad * valor) - descuento + dImporteIeps, CanDecRoundBDC);
                                        importeIvaConceto = Math.Round(BaseIva * TasaIva, CanDecRoundBDC);
                                        TasasIva.Add(TasaIva);
                                        if (GrupoIvaImporte.ContainsKey(TasaIva))
                                        {
                                            GrupoIvaImporte[TasaIva] += BaseIva;
                                        }
                                        else GrupoIvaImporte.Add(TasaIva, BaseIva);

                                        if (GrupoIva.ContainsKey(TasaIva))
                                        {
                                            GrupoIva[TasaIva] += importeIvaConceto;
                                        }
                                        else GrupoIva.Add(TasaIva, importeIvaConceto);
                                        importeIva = importeIvaConceto;
                                    }
                                }
                            }
                            else
                            {
                                // With no taxes on the concept row, lines are only classified:
                                // exempt lines join key -1, and the rest are grouped by TasaIva
                                // with their IVA.
                                if (drImp["Exento"] != null)
                                {
                                    string nImp = drImp["NomImpuesto"].ToString();
                                    if (Convert.ToInt32(drImp["Exento"]) == 1)
                                    {
                                        BaseIva = Math.Round((cantidad * valor) - descuento, CanDecRoundBDC);
                                        if (GrupoIvaImporte.ContainsKey(-1m))
                                        {
                                            GrupoIvaImporte[-1] += BaseIva;
                                        }
                                        else GrupoIvaImporte.Add(-1, BaseIva);

                                        if (GrupoIva.ContainsKey(-1))
                                        {
                                            GrupoIva[-1] += -1;
                                        }
                                        else GrupoIva.Add(-1, -1);
                                    }
                                    else
                                    {
                                        int indexCar = nImp.IndexOf("exento", StringComparison.OrdinalIgnoreCase);
                                        if (indexCar >= 0)
                                        {
                                            BaseIva = Math.Round((cantidad * valor) - descuento, CanDecRoundBDC);
                                            if (GrupoIvaImporte.ContainsKey(-1m))
                                            {
                                                GrupoIvaImporte[-1] += BaseIva;
                                            }
                                            else GrupoIvaImporte.Add(-1, BaseIva);

                                            if (GrupoIva.ContainsKey(-1))
                                            {
                                                GrupoIva[-1] += -1;
                                            }
                                            else GrupoIva.Add(-1, -1);
                                        }
                                        else
                                        {
                                            BaseIva = Math.Round((cantidad * valor) - descuento + dImporteIeps, CanDecRoundBDC);
                                            importeIvaConceto = Math.Round(BaseIva * TasaIva, CanDecRoundBDC);
                                            TasasIva.Add(TasaIva);
                                            if (GrupoIvaImporte.ContainsKey(TasaIva))
                                            {
                                                GrupoIvaImporte[TasaIva] += BaseIva;
                                            }
                                            else GrupoIvaImporte.Add(TasaIva, BaseIva);

                                            if (GrupoIva.ContainsKey(TasaIva))
                                            {
                                                GrupoIva[TasaIva] += importeIvaConceto;
                                            }
                                            else GrupoIva.Add(TasaIva, importeIvaConceto);
                                        }
                                    }
                                }
                            }
                        }

                        //Agrupar los traslados del concepto por tasa
                        decimal ClaveExento = 0.0000m;
                        // ClaveExento is zero, and decimal equality ignores scale, so a rate key
                        // of 0, 0.00 or 0.0000 all match it.
                        decimal IVAConcepto = 0;

                        // Each base group is paired with the tax group of the same key. Every
                        // branch above adds to both dictionaries with the same key, so each key
                        // yields exactly one node on the concept.
                        foreach (KeyValuePair<decimal, decimal> iEx in GrupoIvaImporte)
                        {
                            foreach (KeyValuePair<decimal, decimal> iIva in GrupoIva)
                            {

                                if (iEx.Key == iIva.Key)
                                {
                                    // Key 0 (exempt-rate group) or an IVA rate (TasasIva) is
                                    // emitted as IVA "002" at that rate, with Importe = Base ×
                                    // rate. Any other matching key takes the else branch, which
                                    // treats it as an IEPS "003" group.
                                    if (iEx.Key.Equals(ClaveExento) || TasasIva.Contains(iIva.Key))
                                    {
                                        CptoTraslado = new talnoza.cfdi.v33.ConceptoTraslado();
                                        CptoTraslado.Decimales = this.CanDecRoundBDC;
                                        CptoTraslado.Base = iEx.Value;
                                        // The IVA node's amount is recomputed as base × rate
                                        // without rounding, e.g. 218.80 × 0.16 = 35.0080. The
                                        // rounded per-line amounts in GrupoIva are not used for
                                        // IVA.
                                        CptoTraslado.Importe = CptoTraslado.Base * iEx.Key;
                                        CptoTraslado.TasaOCuota = iEx.Key;
                                        CptoTraslado.TipoFactor = "Tasa";
                                        CptoTraslado.Impuesto = "002";
                                        TImpuestos += CptoTraslado.Importe;
                                        // Traslados is shared by every concept and keyed by rate
                                        // only, so equal rates from different concepts add into
                                        // one header entry.
                                        if (Traslados.ContainsKey(CptoTraslado.TasaOCuota))
                                        {
                                            Traslados[CptoTraslado.TasaOCuota] += CptoTraslado.Importe;
                                        }
                                        else Traslados.Add(CptoTraslado.TasaOCuota, CptoTraslado.Importe);
                                        CptoTraslados.AddTraslado(CptoTraslado);
                                        oConcepto.Impuestos.AddTraslados(CptoTraslados);
                                    }
                                    else if (iEx.Key.Equals(-1))
                                    {
                                        // Key -1 becomes one exempt IVA node with the summed base
                                        // and no rate or amount. It adds nothing to TImpuestos or
                                        // Traslados.
                                        CptoTraslado = new talnoza.cfdi.v33.ConceptoTraslado();
                                        CptoTraslado.Decimales = this.CanDecRoundBDC;
                                        CptoTraslado.Base = iEx.Value;
                                        CptoTraslado.Impuesto = "002";
                                        CptoTraslado.TipoFactor = "Exento";
                                        CptoTraslados.AddTraslado(CptoTraslado);
                                        oConcepto.Impuestos.AddTraslados(CptoTraslados);
                                    }

                                    else
                                    {
                                        CptoTraslado = new talnoza.cfdi.v33.ConceptoTraslado();
                                        CptoTraslado.Decimales = this.CanDecRoundBDC;
                                        // An IEPS group's base is derived again from its tax and
                                        // rate and rounded; when that differs from the summed
                                        // bases it replaces them. For example 8.80 at 0.08 gives
                                        // 110.00, equal to the summed base, so the base stays.
                                        IVAConcepto = Math.Round(iIva.Value / iEx.Key, this.CanDecRoundBDC);
                                        CptoTraslado.Base = iEx.Value;
                                        if (IVAConcepto != iEx.Value)
                                        {
                                            CptoTraslado.Base = IVAConcepto;
                                        }

                                        // The node keeps the summed per-line IEPS amounts as its
                                        // amount.
                                        CptoTraslado.Importe = iIva.Value;
                                        CptoTraslado.TasaOCuota = iEx.Key;
                                        CptoTraslado.TipoFactor = "Tasa";
                                        CptoTraslado.Impuesto = "003";
                                        TImpuestos += CptoTraslado.Importe;
                                        if (Traslados.ContainsKey(CptoTraslado.TasaOCuota))
                                        {
                                            Traslados[CptoTraslado.TasaOCuota] += CptoTraslado.Importe;
                                        }
                                        else Traslados.Add(CptoTraslado.TasaOCuota, CptoTraslado.Importe);
                                        CptoTraslados.AddTraslado(CptoTraslado);
                                        oConcepto.Impuestos.AddTraslados(CptoTraslados);
                                    }
                                }
                            }
                        }

                        Application.DoEvents();
                    }
                    //Agregar el concepto al CFDI
                    DoctoCFDI.AgregarConcepto(oConcepto);
                }

                //Totales de impuestos
                if (TImpuestos > 0)
                {
                    // The header summary is built when the rate groups added a positive amount.
                    // Each Traslados entry becomes one header transfer, rounded to currency
                    // decimals.
                    Traslado Traslado;
                    d_t_impuestos = 0;
                    foreach (KeyValuePair<decimal, decimal> d in Traslados)
                    {
                        Traslado = new talnoza.cfdi.v33.Traslado();
                        Traslado.Decimales = CanDecRoundMoneda;
                        Traslado.Importe = Math.Round(d.Value, CanDecRoundMoneda);
                        Traslado.impuesto = talnoza.cfdi.v33.ImpuestosTrasladados.IEPS;
                        Traslado.TipoFactor = "Tasa";
                        Traslado.TasaOCuota = Math.Round(d.Key, 6);
                        // In the header summary, the IVA rates (TasasIva) and 0 are written as
                        // IVA. Every other rate key is written as IEPS, because Traslados here is
                        // keyed by rate alone and does not carry the tax type.
                        if (TasasIva.Contains(d.Key) || d.Key == 0.0m)
                            Traslado.impuesto = talnoza.cfdi.v33.ImpuestosTrasladados.IVA;
                        d_t_impuestos += Math.Round(d.Value, CanDecRoundMoneda);
                        DoctoCFDI.Impuestos.AgregarTraslado(Traslado);
                    }
                    DoctoCFDI.Impuestos.totalImpuestosTrasladados = Math.Round(d_t_impuestos, CanDecRoundMoneda);
                }

                DoctoCFDI.XML();

                //Establecer los totales en el documento
                DoctoCFDI.Decimales = 2;
                // Document decimals are fixed at 2 and the total is rounded to 2, while subtotal
                // and discount use the MXN decimal count.
                DoctoCFDI.subTotal = Math.Round(TImporte, CanDecRoundMoneda);
                DoctoCFDI.descuento = Math.Round(TDescuento, CanDecRoundMoneda);
                DoctoCFDI.total = Math.Round(DoctoCFDI.subTotal - DoctoCFDI.descuento + DoctoCFDI.Impuestos.totalImpuestosTrasladados, 2);
                //Generar la addenda correspondiente
                pXML = DoctoCFDI.XML();
                //Cargar las notas
                talnoza.cfdi.addenda.addenda Addenda = new talnoza.cfdi.addenda.addenda();
                // The header notes become the addenda notes. The amount-in-words label uses the
                // same format as for sales, with the document's final currency.
                if (!string.IsNullOrEmpty(Documento)) Addenda.notas = XmlEscape(Documento);
                talnoza.cfdi.v33.cat.Moneda Mon4a = talnoza.cfdi.v33.cat.Moneda.Validar(DoctoCFDI.Moneda);
                talnoza.cfdi.addenda.addendaEtiqueta addEti = new talnoza.cfdi.addenda.addendaEtiqueta();
                addEti.id = "NumLetraTotalDocumento";
                addEti.valor = string.Format("{0} {1} {2} {3}", NumerosEnLetras.ParteEntera(DoctoCFDI.total), XmlEscape(Mon4a.Descripcion), NumerosEnLetras.ParteDecimal(DoctoCFDI.total), Mon4a.Clave).ToUpper();
                Addenda.etiqueta.Add(addEti);
                DoctoCFDI.AgregarAddenda(talnoza.cfdi.addenda.addenda.GetElementCFDI(Addenda));
                //Sellar la cadena original
                talnoza.cfdi.v33.CFDI.SAT_XSLT_Path = "cadenaoriginal_3_3.xslt";
                // The global invoice is sealed as built, with no custom addenda swap.
                talnoza.cfdi.v33.CFDI.sellarEmisor(Certificado, DoctoCFDI, talnoza.cfdi.v33.CFDI.OriginalStringsGeneratingMethod.UsingXSLT);

                //Asignar la cuenta de timbrado
                GetCtaCtiAndPassword();
                //Timbrar el CFDI
                IsTimbrado = false;
                Timbrar(CtaTimbrado, PwdCtaTimbrado, DoctoCFDI.XML());
                if (pIsError) return;
                IsTimbrado = true;
                //Guardar cfdi en la base de datos
                SaveInfoXmlTimbrado(PkVta: PkDocumento);
            }
            catch (Exception ex)
            {
                pIsError = true;
                pLastError = ex;
            }
        }
        /// <summary>
        /// Replaces every '|' with the text "&amp;#124;" and changes nothing else; a null argument
        /// throws. The sale, credit-note and global builders pass names, descriptions, notes and
        /// customs numbers through it.
        /// </summary>
        internal static string XmlEscape(string strData)
        {
            strData = strData.Replace("|", "&#124;");
            return strData;
        }
        /// <summary>
        /// Writes the XML about to be stamped to a fixed file name in the temp folder, as UTF-8
        /// without a byte order mark, replacing the previous file. Any write error is ignored so
        /// stamping goes on.
        /// </summary>
        private void SaveXmlRevisionError(string xml)
        {
            try
            {
                string FileXMLTimbrado = Path.Combine(Path.GetTempPath(), "CCF0B4A955884E43B4CB94FF45EAC13F.st.xml");
                Encoding ec = new UTF8Encoding(false);
                System.IO.File.WriteAllText(FileXMLTimbrado, xml, ec);
            }
            catch
            {
            }
        }
        /// <summary>
        /// Sends the XML as UTF-8 bytes, with the account and password, to the stamping service and
        /// keeps the SAT UUID and service id it returns. No error escapes: a service failure is
        /// wrapped in a message prefixed [1102], and any failure empties both ids and sets the
        /// error flags, so callers test pIsError before saving.
        /// </summary>
        public void Timbrar(string IdCTI, string PwdCTI, string xml)
        {
            try
            {
                string sLic = "YOUR_LICENSE_KEY";
                SaveXmlRevisionError(xml);
                pIsError = false;
                byte[] b = System.Text.Encoding.UTF8.GetBytes(xml);
                _uuidSat = "";
                _idIdx = "";
                talnoza.Timbrado33.IdComprobante id = null;
                try
                { 
                    // The last argument is a code derived from sLic with every '|' removed.
                    id = talnoza.Timbrado33.Comprobante.TimbrarEx(IdCTI, PwdCTI, b, talnoza.winShellAPI.DesktopServices.genSCode(sLic).Replace("|", ""));
                }
                catch(Exception ex)
                {
                    throw (new Exception("[1102] Excepción al Timbrar el CFDI. " + ex.Message));
                }
                // If the service returns no object, reading UUId throws, and the outer catch
                // empties both ids.
                _uuidSat = id.UUId;
                _idIdx = id.Id;
                // FolioSAT is set only here, on success; a failed stamp leaves its previous value.
                FolioSAT = _uuidSat;
            }
            catch (Exception ex)
            {
                _uuidSat = "";
                _idIdx = "";
                pIsError = true;
                pLastError = ex;
            }
        }
        /// <summary>
        /// Records a stamp in the database after Timbrar. With PkVta, the sale's CFDI query runs
        /// and the record type is 3. Otherwise, with PkAplCxc, the invoices behind the application
        /// are first marked with the new UUID, then a second query runs with the application key
        /// and the type is 2. With neither key nothing is written. The record insert takes UUIdSat,
        /// UUIdIdx, DoctoCFDI.Fecha and the stored emitter and CFDI info, and must affect exactly
        /// one row.
        /// </summary>
        public void SaveInfoXmlTimbrado(int? PkVta = null, int? PkDcxc = null, int? PkAplCxc = null)
        {
            try
            {
                pIsError = false;
                Parameters p = new Parameters();
                string strQueryTmb;
                int i = 0;
                if (PkVta != null)
                {
                    p.add("pk", PkVta);
                    strQueryTmb = "3D686481E4ED4EAFB19DCFB2A6B9F412";
                    i = 3;
                }
                else if (PkAplCxc != null)
                {
                    p.clear();
                    // UUIdSat must already hold the payment's UUID, so this path only makes sense
                    // after a successful Timbrar.
                    p.add("uuid", UUIdSat);
                    //Indicar a las facturas timbradas que ya existe el complemento de pagos
                    p.add("pk", PkAplCxc);
                    Utils.QueryData.execute("1525A8141BF7408D9230143B650B912A", p);
                    //eliminar los registros duplicados del cfdi
                    p.clear();
                    p.add("pk", PkAplCxc);
                    strQueryTmb = "03DB5DA9DDAB4C1BA42F65035B365236";
                    i = 2;
                }
                else
                    return;
                //Actualizar el Documento fiscal digital generado
                Utils.QueryData.execute(strQueryTmb, p);
                //Actualizar los demás datos
                p.clear();
                p.add("Sys_TimeStamp", DateTime.Now);
                p.add("Sys_GUID", Utils.GetGuid);
                // uf_XML receives the stamping service id, not XML text; the original string and
                // seal columns are written empty and uf_CFDFolio as null.
                p.add("uf_XML", UUIdIdx);
                p.add("uf_CadenaOriginal", "");
                p.add("uf_SelloDigital", "");
                p.add("uf_IVenta", PkVta);
                p.add("uf_CFDFolio", null);
                p.add("uf_IDCxC", PkDcxc);
                p.add("uf_aplcxc", PkAplCxc);
                p.add("uf_Tipo", i);
                p.add("uf_FechaHora", DoctoCFDI.Fecha);
                p.add("uf_FolioSAT", UUIdSat);
                p.add("uf_CFDI_Info", uf_CFDIInfo);
                p.add("uf_rfc_emisor", ufEmisor);
                // Any affected-row count other than 1 is reported as a data access error.
                if (Utils.QueryData.execute("A20BC6F9E5AB45428EBB14A66B26CC49", p) != 1) throw Utils.AccessDataError;
                if (PkVta != null)
                {
                    //Ajustar los decimales de la venta timbrada
                    Process pcs = new Process();
                    // For sales only, a console helper in the working folder is run with the sale
                    // key and connection name as arguments, and the call waits for it to exit.
                    pcs.StartInfo.WindowStyle = ProcessWindowStyle.Minimized;
                    pcs.StartInfo.Arguments = PkVta + " " + CnnQName;
                    pcs.StartInfo.UseShellExecute = false;
                    pcs.StartInfo.ErrorDialog = false;
                    pcs.StartInfo.RedirectStandardOutput = true;
                    pcs.StartInfo.FileName = "r5.decimales.cmd.exe";
                    pcs.StartInfo.CreateNoWindow = true;
                    pcs.Start();
                    pcs.WaitForExit();
                }
            }
            catch (Exception ex)
            {
                pIsError = true;
                pLastError = ex;
            }
        }
        /// <summary>
        /// Fetches the stamped XML of a UUID from the stamping service; on failure it returns an
        /// empty string with the error flags set.
        /// </summary>
        public string ObtenerCfdi(string IdCTI, string PwdCTI, string Rfc_Emisor, string UUIDSAT)
        {
            try
            {
                pIsError = false;
                return talnoza.Timbrado33.Comprobante.ObtenerCFDI(IdCTI, PwdCTI, Rfc_Emisor, UUIDSAT);
            }
            catch(Exception ex)
            {
                pIsError = true;
                pLastError = ex;
                return "";
            }
        }
        /// <summary>
        /// Fills in the stamping account first. GetCtaCtiAndPassword throws when none is
        /// configured, and this overload has no catch, so that exception reaches the caller.
        /// </summary>
        public string ObtenerCfdi(string Rfc_Emisor, string UUIDSAT)
        {
            GetCtaCtiAndPassword();
            return ObtenerCfdi(CtaTimbrado, PwdCtaTimbrado, Rfc_Emisor, UUIDSAT);
        }

        /// <summary>
        /// Sends one cancellation request as JSON by POST and returns the parsed reply. The body
        /// carries the stamping account and password as currently held, the CFDI id as uuid, the
        /// reason code, frel only when non-empty, and ctaTimb set to "#"; rfc and ncer are accepted
        /// but not sent. The URL comes from setting FXCA316x or its default, and errors from the
        /// request or the parsing propagate to the caller.
        /// </summary>
        public IDictionary<string, object> serviceCancelvta(string mot, string frel, string rfc, string uuid, string ncer)
        {
            // The header dictionary ignores case, and only Content-Type is sent.
            Dictionary<string, object> dict1 = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            Dictionary<string, object> dict2 = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

            dict1["Content-Type"] = "application/json;charset=utf-8";
            string url = GetVariable("FXCA316x", "https://api.cfdi-service.example/comprobantes/cancelaciones/solicitar/");
            
            dict2["cti"] = CtaTimbrado;
            dict2["pwd"] = PwdCtaTimbrado;
            dict2["uuid"] = uuid;
            dict2["motivo"] = mot;
            if (!string.IsNullOrEmpty(frel)) dict2["frel"] = frel;
            dict2["ctaTimb"] = "#";

            string content = Devkron.Serialize.JSON.To(dict2);
            string resp = Devkron.WebClient.HTTP.Request(url, "POST", dict1, content);
            IDictionary<string, object> json = (IDictionary<string, object>)Devkron.Serialize.JSON.From(resp);
            return json;
        }
        /// <summary>
        /// Asks for a sale's CFDI to be cancelled after checks and a reason dialog, then marks the
        /// record as cancel-requested. An already cancelled record throws unless docCancel is
        /// "cancelVenta"; in that case the user is only asked whether to go on cancelling the sale,
        /// and the answer is the result. A payment reported as vigente blocks the cancellation.
        /// </summary>
        public bool CancelarVta(int PkDocumento, string docCancel = "")
        {
            MotivoCancelacion[] ListaMot = null;
            // The four cancellation reasons offered in the dialog, by code and text.
            ListaMot = new[] {
                new MotivoCancelacion("01", "Comprobante emitido con errores con relación."),
                new MotivoCancelacion("02", "Comprobante emitido con errores."),
                new MotivoCancelacion("03", "No se llevó acabo la operación."),
                new MotivoCancelacion("04", "Operación nominativa relacionada con una factura global.")
            };
            dlgMotivoCancelacionGen d = new dlgMotivoCancelacionGen(ListaMot);
            try
            {

                pIsError = false;
                _StatusCancelacion = "";
                _FechaCancelacion = "";
                _AcuseCancelacion = "";
                //Conectarse a la base de datos
                Utils.Conectar(CnnQName);
                // The stamping account is needed for the request body, so it is fetched before any
                // check; a missing account stops the cancellation at once.
                GetCtaCtiAndPassword();
                //Objeto de parámetros
                Params = new Parameters();
                Params.add("pk", PkDocumento);
                DataTable dt = Utils.QueryData.datatable("B8EF896D697F49A6B6A0191EB3A8B420", Params) as DataTable;
                if (dt == null) throw new Exception("El documento solicitado para cancelación no existe.");
                if (dt.Rows.Count == 0) throw new Exception("El documento solicitado para cancelación no existe.");
                // Edo "1" marks a record that is already cancelled.
                if (dt.Rows[0]["Edo"].ToString() == "1")
                {
                    if (docCancel != "cancelVenta") throw new Exception("El documento ya se encuentra cancelado.");
                    if (MessageBox.Show("El CFDI ya se encuentra cancelado. ¿Está seguro que desea cancelar la venta?", "Documento cancelado", MessageBoxButtons.YesNo) == DialogResult.Yes) return true;
                    return false;
                }

                // Para revisar si existen complementos de pagos anexados a la venta
                DataTable dt2 = Utils.QueryData.datatable("5E5B3A1DD7D04A8F9443A7E39E89E4B5", Params) as DataTable;
                // Any error while reading the payment check, such as no rows, is ignored and the
                // cancellation goes on; only the text vigente in the pago column stops it.
                try
                {
                    if (dt2.Rows[0]["pago"].ToString() == "vigente")
                    {
                        MessageBox.Show("El documento cuenta con al menos un pago vigente", "No se puede cancelar") ;
                        return false;
                    }
                }
                catch { }

                //Mostrar el dialogo de motivos de cancelación
                if (d.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    return false;
                }
                // The reason code and the related UUID come from the dialog. The related UUID is
                // sent as frel and the record's Id as the uuid to cancel.
                string MotivoR5 = d.ClaveMotivoSeleccionado;
                string uuid = d.UUIDRelacionado;

                string rfc = "";
                string id = "";
                string cer = "";
                rfc = dt.Rows[0]["RFCEmisor"].ToString();
                id = dt.Rows[0]["Id"].ToString();
                cer = dt.Rows[0]["Cer"].ToString();

                //Solicitar la cancelación
                serviceCancelvta(MotivoR5, uuid, rfc, id, cer);
                // These fields are set as soon as serviceCancelvta returns without an exception.
                _StatusCancelacion = "1";
                _FechaCancelacion = DateTime.Now.ToString();
                _AcuseCancelacion = "True";
                Utils.Advertencia("Se ha enviado la petición de cancelación correctamente.");

                Params.clear();
                Params.add("FolioSAT", id);
                Params.add("StatusCancelacion", "1");
                // The record is updated by FolioSAT, which here carries the record's Id.
                Utils.QueryData.execute("F933F9C78E094653AAC9953346AEAF24", Params);
                return true;
            }
            catch (Exception ex)
            {
                _StatusCancelacion = "";
                _FechaCancelacion = "";
                _AcuseCancelacion = "";
                pIsError = true;
                pLastError = ex;
                return false;
            }
            finally
            {
                d.Dispose();
            }
        }

        /// <summary>
        /// Same cancellation flow for a payment receipt. The reason dialog comes first, outside the
        /// try, so declining it returns false without touching the error flags. When the query
        /// returns several stamped payments for the document, the user picks one by Id and the rest
        /// are dropped.
        /// </summary>
        public bool CancelarPago(int PkDocumento)
        {
            MotivoCancelacion[] ListaMot = null;
            ListaMot = new[] {
                new MotivoCancelacion("01", "Comprobante emitido con errores con relación."),
                new MotivoCancelacion("02", "Comprobante emitido con errores."),
                new MotivoCancelacion("03", "No se llevó acabo la operación."),
                new MotivoCancelacion("04", "Operación nominativa relacionada con una factura global.")
            };
            dlgMotivoCancelacionGen d = new dlgMotivoCancelacionGen(ListaMot);
            if (d.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return false;
            }
            DataTable dt = null;
            try
            {
                //Obtener los valores
                string MotivoR5 = d.ClaveMotivoSeleccionado;
                string uuid = d.UUIDRelacionado;
                pIsError = false;
                Utils.WaitCursorInitialize();
                //Conectarse a la base de datos
                Utils.Conectar(CnnQName);
                GetCtaCtiAndPassword();
                _StatusCancelacion = "";
                _FechaCancelacion = "";
                _AcuseCancelacion = "";
                //Objeto de parámetros
                Params = new Parameters();
                Params.add("pk", PkDocumento);
                dt = Utils.QueryData.datatable("46AB42FD757048BC9C08FD11769B3FC0", Params) as DataTable;
                if (dt == null)
                    throw new Exception("El documento está cancelado | No Corresponde a un documento de Venta.");
                if (dt.Rows.Count == 0)
                    throw new Exception("El documento está cancelado | No Corresponde a un documento de Venta.");
                if (dt.Rows.Count > 1)
                {
                    using (dlgListPagosCancelacion dlg = new dlgListPagosCancelacion())
                    {
                        dlg.dgvData.DataSource = dt;
                        // Status, id, certificate and RFC columns stay in the table for the code
                        // below but are hidden in the grid.
                        string[] SkipColumns = { "edo", "id", "cer", "rfcemisor" };
                        foreach (DataGridViewColumn Col in dlg.dgvData.Columns)
                        {
                            if (SkipColumns.Contains(Col.Name.ToLower())) Col.Visible = false;
                        }
                        Utils.WaitCursorDispose();
                        if (dlg.ShowDialog() == DialogResult.Cancel)
                            throw new Exception("Proceso cancelado por el usuario...");
                        //Eliminar los registros diferentes a los seleccionados
                        for (int reg = dt.Rows.Count - 1; reg >= 0; reg--)
                        {
                            // Rows are compared by Id as text. If none matches dlg.RowSelId, the
                            // table is left empty and reading row 0 throws into the catch.
                            if (Convert.ToString(dt.Rows[reg]["Id"]) == dlg.RowSelId)
                                continue;
                            dt.Rows.RemoveAt(reg);
                        }
                    }
                }
                Utils.WaitCursorInitialize();
                string rfc = "";
                string id = "";
                string cer = "";
                rfc = Convert.ToString(dt.Rows[0]["RFCEmisor"]);
                id = Convert.ToString(dt.Rows[0]["Id"]);
                cer = Convert.ToString(dt.Rows[0]["Cer"]);
                //Dato para la cola de envío del correo electrónico
                _Data = Convert.ToString(dt.Rows[0]["Importe"]) + "|" + id;

                //Solicitar la cancelación
                serviceCancelvta(MotivoR5, uuid, rfc, id, cer);
                _StatusCancelacion = "1";
                _FechaCancelacion = DateTime.Now.ToString();
                _AcuseCancelacion = "True";
                Utils.Advertencia("Se ha enviado la petición de cancelación correctamente.");

                Params.clear();
                Params.add("StatusCancelacion", _StatusCancelacion);
                Params.add("FolioSAT", id);
                // Here the status and FolioSAT go to an update query for payments.
                Utils.QueryData.execute("AA14D76FE60F43E9BB2E3D7B2025B463", Params);
                return true;
            }
            catch (Exception ex)
            {
                _StatusCancelacion = "";
                _FechaCancelacion = "";
                _AcuseCancelacion = "";
                pIsError = true;
                pLastError = ex;
                // As in the sale cancellation, a failure returns false; IsError and LastError
                // carry the failure.
                return false;
            }
            finally
            {
                if (dt != null) dt.Dispose();
                Utils.WaitCursorDispose();
            }
        }
        /// <summary>
        /// Starts the email helper program by file name with the given arguments; a start failure
        /// propagates to the caller.
        /// </summary>
        public void CallTalnozaCfdiEmail(string Params)
        {
            System.Diagnostics.Process.Start("talnoza.cfdiemail.exe",Params);
        }
        /// <summary>
        /// Starts the print configuration program the same way, without a catch.
        /// </summary>
        public void CallTalnozaCFDIPrintConfig(string Params)
        {
            System.Diagnostics.Process.Start("CFDIPrintConfig.exe", Params);
        }
        /// <summary>
        /// Checks the file first and only warns when it is missing; a failure to start still
        /// propagates.
        /// </summary>
        public void CallExeProgram(string PathFileExe, string Params)
        {
            if (!File.Exists(PathFileExe))
            {
                Utils.Advertencia("El ejecutable: \"" + Path.GetFileName(PathFileExe) + "\" no existe");
                return;
            }
            System.Diagnostics.Process.Start(PathFileExe, Params);
        }
        /// <summary>
        /// Ubicación física del repositorio de Cfdis
        /// </summary>
        public string PathCfdiExplorer
        {
            // The CFDI folder is a fixed subfolder of the user's documents folder, and the methods
            // create it on demand.
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Mis CFDIs [SAT México]");
            }
        }
        /// <summary>
        /// Makes sure the CFDI XML for a UUID is in the local folder, fetching it from the stamping
        /// service when the file is missing or Force is true. It then loads the XML and copies the
        /// seals, SAT certificate number and stamping time from its TimbreFiscalDigital complement
        /// into the database record for that UUID.
        /// </summary>
        public void DownloadCfdi(string IdSat, string Rfc, bool Force = false)
        {
            try
            {
                pIsError = false;
                Utils.WaitCursorInitialize();
                if (!Directory.Exists(PathCfdiExplorer))
                    Directory.CreateDirectory(PathCfdiExplorer);
                string f = Path.Combine(PathCfdiExplorer,IdSat + ".xml");
                string Data = "";
                // Either a missing file or Force triggers a fresh download that overwrites the
                // local copy; otherwise the local file is read.
                if (!File.Exists(f) | Force)
                {
                    GetCtaCtiAndPassword();
                    try
                    {
                        Data = RemoveBom(ObtenerCfdi(CtaTimbrado, PwdCtaTimbrado, Rfc, IdSat));            
                        // ObtenerCfdi informa su error por pIsError; la copia local no se toca.
                        if (pIsError) throw pLastError;
                    }
                    catch(Exception ex)
                    {
                        throw (new Exception("[1101] Excepción al obtener el comprobante CFDI. " + ex.Message));
                    }
                    // File.WriteAllText with Encoding.UTF8 writes a byte order mark. Every read
                    // strips anything before the first '<' through RemoveBom, so the mark never
                    // reaches the parser.
                    File.WriteAllText(f, Data, Encoding.UTF8);
                }
                else
                    Data = RemoveBom(File.ReadAllText(f, Encoding.UTF8));
                //Guardar la información en memoria
                DoctoCFDI = FactoryCFDI();
                DoctoCFDI.LoadFromString(Data);
                //Obtener el elemento de timbrado
                talnoza.cfdi.v33.TimbreFiscalDigital TimbreFiscalDigital =
                    (talnoza.cfdi.v33.TimbreFiscalDigital)DoctoCFDI.Complementos["TimbreFiscalDigital"];
                //Actualizar los datos de la venta
                Utils.Conectar(CnnQName);
                Params = new Parameters();
                Params.add("uf_SelloDigital", DoctoCFDI.sello);
                Params.add("uf_SelloDigitalSAT", TimbreFiscalDigital.SelloSAT);
                Params.add("uf_NoCertificadoSAT", TimbreFiscalDigital.NoCertificadoSAT);
                Params.add("uf_FechaHoraCerSAT", TimbreFiscalDigital.FechaTimbrado);
                Params.add("uf_FolioSAT", IdSat);
                Utils.QueryData.execute("1345DA6A2A7A48F9A34B22A22679899F", Params);
            }
            catch (Exception ex)
            {
                pIsError = true;
                pLastError = ex;
            }
            finally
            {
                Utils.WaitCursorDispose();
            }
        }
        /// <summary>
        /// Looks up the emitter RFC in setting FXCA101 and delegates. The inner call records its
        /// own errors, so this catch only sees a failure from Utils.Conectar.
        /// </summary>
        public void DownloadCfdi(string IdSat, bool Force = false)
        {
            try
            {
                pIsError = false;
                //Conectarse a la base de datos
                Utils.Conectar(CnnQName);
                string Rfc = GetVariable("FXCA101", "");
                DownloadCfdi(IdSat, Rfc, Force);
            }
            catch (Exception ex)
            {
                pIsError = true;
                pLastError = ex;
            }
        }
        /// <summary>
        /// Opens the local XML of a CFDI in the viewer program, which must sit in the working
        /// folder. Any extension on IdSat is replaced by .xml before the lookup in the CFDI folder,
        /// so "ABC.pdf" and "ABC" both open ABC.xml. The path is quoted so names with spaces pass
        /// as one argument.
        /// </summary>
        public void PrintCFDIs(string IdSat)
        {
            try
            {
                pIsError = false;
                if (!File.Exists("cfdi.view.details.exe"))
                    throw new Exception("El recurso cfdi.view.details.exe, no existe");
                if (!Directory.Exists(PathCfdiExplorer))
                    Directory.CreateDirectory(PathCfdiExplorer);
                IdSat = Path.GetFileNameWithoutExtension(IdSat) + ".xml";
                IdSat = Path.Combine(PathCfdiExplorer, IdSat);
                if (!File.Exists(IdSat))
                    throw new Exception("El recurso solicitado no existe.");
                ExecuteProcess("cfdi.view.details.exe", string.Format("\"{0}\"", IdSat));
            }
            catch (Exception ex)
            {
                pIsError = true;
                pLastError = ex;
            }
            finally
            {
                Utils.WaitCursorDispose();
            }
        }
        /// <summary>
        /// Copies every file in the CFDI folder whose base name is the CFDI id, whatever its
        /// extension, to a folder the user picks, overwriting copies there, and then opens that
        /// folder. Only the top level of the CFDI folder is searched.
        /// </summary>
        public void ExpotarFiles(string IdSat)
        {
            try
            {
                pIsError = false;
                IdSat = Path.GetFileNameWithoutExtension(IdSat);
                string[] fs = Directory.GetFiles(PathCfdiExplorer, IdSat + ".*",SearchOption.TopDirectoryOnly);
                if (fs.Length == 0) throw new Exception("El recurso solicitado no existe.");
                FolderBrowserDialog f = new FolderBrowserDialog();
                f.Description = "Exportar CFDI";
                f.ShowNewFolderButton = true;
                if (f.ShowDialog() == DialogResult.Cancel) 
                    throw new Exception("Cancelado por el usuario"); 
                string d = "";
                foreach (string fz in fs)
                {
                    d = Path.Combine(f.SelectedPath,Path.GetFileName(fz));
                    File.Copy(fz, d, true);
                }
                ExecuteProcess(f.SelectedPath);
            }
            catch (Exception ex)
            {
                pIsError = true;
                pLastError = ex;
            }
            finally
            {
                Utils.WaitCursorDispose();
            }
        }
        /// <summary>
        /// Starts a program, or opens a document or folder by path, and passes Arguments only when
        /// they are not blank. Failures set the error flags; ExpotarFiles relies on this to open a
        /// folder.
        /// </summary>
        public void ExecuteProcess(string fileName, string Arguments = null)
        {
            pIsError = false;
            try
            {
                if (string.IsNullOrWhiteSpace(Arguments))
                    System.Diagnostics.Process.Start(fileName);
                else
                    Process.Start(fileName, Arguments);
            }
            catch (Exception ex)
            {
                pIsError = true;
                pLastError = ex;
            }
        }
        /// <summary>
        /// Mails every file of a CFDI, using the addresses stored for it (or those confirmed in the
        /// address dialog) and the SMTP settings.
        /// </summary>
        public void SenMailCfdi(string IdSat)
        {
            try
            {
                pIsError = false;
                Utils.Conectar(CnnQName);
                //Parametros de la consulta
                Params = new Parameters();
                // The id is reduced to its file name without extension. The local XML must exist,
                // and it is loaded so its serie and folio can go into the subject.
                IdSat = Path.GetFileNameWithoutExtension(IdSat);
                string f = Path.Combine(PathCfdiExplorer, IdSat + ".xml");
                if (!File.Exists(f))
                    throw new Exception("El recurso solicitado no existe.");
                DoctoCFDI = FactoryCFDI();
                DoctoCFDI.LoadFromString(RemoveBom(File.ReadAllText(f, Encoding.UTF8)));
                // ToBoolean reads the setting, so only false-like text keeps the address dialog
                // off when addresses are stored.
                bool ShowDlg = ToBoolean(GetVariable("FXCA315x", "false"));
                Params.add("IdSat", IdSat);
                // Stored addresses for the CFDI, separated by ';'. A null or database-null result
                // gives an empty string, which forces the dialog.
                string s1 = Convert.ToString(Utils.QueryData.scalar("5C54F7A11F89494FBECEA754A9B5AF46", Params));
                using (dlgMails dlg = new dlgMails())
                {
                    // The address dialog appears when the setting asks for it or when no address
                    // is stored; what the user confirms there replaces s1 for sending.
                    if (ShowDlg || string.IsNullOrWhiteSpace(s1))
                    {
                        dlg.txtMails.Text = s1;
                        if (dlg.ShowDialog() == DialogResult.Cancel)
                            throw new Exception("Cancelado por el usuario.");
                        s1 = dlg.txtMails.Text;
                    }
                }
                Utils.WaitCursorInitialize();
                using (SmtpClient SmtpServer = new SmtpClient())
                {
                    using (MailMessage mail = new MailMessage())
                    {
                        // The sender address and display name come from settings; an empty address
                        // makes MailAddress throw, which ends in the catch.
                        mail.From = new MailAddress(GetVariable("FXCA304x", ""), GetVariable("FXCA305x", "Facturación Electrónica"));
                        // Each ';'-separated entry goes through MailAddress; empty entries, such as
                        // the one after a trailing ';', are skipped.
                        string[] sE = s1.Split(';');
                        foreach (string sF in sE)
                        {
                            if (string.IsNullOrWhiteSpace(sF)) continue;
                            mail.To.Add(new MailAddress(sF));
                        }
                        // The same rule applies to CC, so an empty setting adds no copy.
                        sE = GetVariable("FXCA307x", "").Split(';');
                        foreach (string sF in sE)
                        {
                            if (string.IsNullOrWhiteSpace(sF)) continue;
                            mail.CC.Add(new MailAddress(sF));
                        }
                        // $Referencia$ in the subject setting becomes serie-folio, so "Factura
                        // $Referencia$" with serie A and folio 125 gives "Factura A-125". The body
                        // setting is sent as HTML.
                        mail.Subject = GetVariable("FXCA306x", "").Replace("$Referencia$", string.Format("{0}-{1}", DoctoCFDI.Serie, DoctoCFDI.Folio));
                        mail.Body = GetVariable("FXCA308x", "");
                        mail.IsBodyHtml = true;
                        // Every file in the CFDI folder that shares the CFDI id as its base name
                        // is attached.
                        sE = Directory.GetFiles(PathCfdiExplorer, IdSat + ".*", SearchOption.TopDirectoryOnly);
                        foreach (string sF in sE)
                        {
                            mail.Attachments.Add(new Attachment(sF));
                        }

                        // SSL is on only when setting FXCA310x reads as true. Default credentials
                        // are off, so the configured user and decrypted password are used.
                        SmtpServer.EnableSsl = ToBoolean(GetVariable("FXCA310x", "false"));
                        SmtpServer.Host = GetVariable("FXCA309x", "");
                        SmtpServer.UseDefaultCredentials = false;
                        // An empty or non-numeric port setting makes Convert.ToInt32 throw before
                        // anything is sent.
                        SmtpServer.Port = Convert.ToInt32(GetVariable("FXCA314x", ""));
                        SmtpServer.Credentials = new NetworkCredential(GetVariable("FXCA311x", ""), DecryptPWD(GetVariable("FXCA312x", "")));
                        SmtpServer.Send(mail);
                    }
                }
            }
            catch (Exception ex)
            {

                pIsError = true;
                // The recorded error joins the outer message with the innermost one, so an SMTP
                // failure shows its root cause.
                var ex1 = new Exception(ex.Message + " >> " + LastErrorException(ex));
                pLastError = ex1;
            }
            finally
            {
                Utils.WaitCursorDispose();
            }
        }
        /// <summary>
        /// Returns the integer that a keyed scalar query gives for AplicadoA. A null, a database
        /// null or any error gives 0, with the error flags set in the error case.
        /// </summary>
        public int ExistMovApply(int AplicadoA)
        {
            try
            {
                pIsError = false;
                //Conectarse a la base de datos
                Utils.Conectar(CnnQName);
                //Parametros de la consulta
                Params = new Parameters();
                Params.add("pk", AplicadoA);
                object ob = Utils.QueryData.scalar("22AD3FE4D6FC4E7B80E30F550B55FDE4", Params);
                int Rt = ob == DBNull.Value || ob == null ? 0 : Convert.ToInt32(ob);
                return Rt;
            }
            catch (Exception ex)
            {
                pIsError = true;
                pLastError = ex;
                return 0;
            }
        }
        /// <summary>
        /// Establecer el acceso a base de datos para procesar las consultas y procedimientos almacenados
        /// </summary>
        /// <param name="Access">Acceso a la base de datos</param>
        public void SetAccess(Access Access)
        {
            try
            {
                pIsError = false;
                Utils.AccessData = Access;
                Utils.QueryData = Utils.AccessData.getDataQuery() as Query;
                Utils.gvLoadSQL();
            }
            catch (Exception ex)
            {
                pIsError = true;
                pLastError = ex;
            }
        }
        /// <summary>
        /// Follows InnerException down to the innermost exception and returns its message.
        /// </summary>
        private string LastErrorException(Exception e)
        {
            if (e.InnerException == null) return e.Message;
            return LastErrorException(e.InnerException);
        }
        /// <summary>
        /// Every document this class builds or loads is created here, with the library credentials
        /// and the shared complement factory assigned to CrearComplemento.
        /// </summary>
        private talnoza.cfdi.v33.CFDI FactoryCFDI()
        {
            var sys = new talnoza.cfdi.v33.CFDI("YOUR_CFDI_LIB_USER", "YOUR_CFDI_LIB_KEY");
            sys.CrearComplemento = new talnoza.cfdi.v33.CFDI.firmaCrearComplemento(talnoza.cfdi.v33.complementos.FabricaComplementos.CrearComplemento);
            return sys;
        }

        /// <summary>
        /// Drops everything before the first '&lt;', such as a byte order mark or leading text.
        /// Text that starts with '&lt;' or has no '&lt;' comes back unchanged, and null comes back
        /// as null through the catch.
        /// </summary>
        private static string RemoveBom(string Data)
        {
            try
            {
                string Rt = Data;
                int pos = Rt.IndexOf('<');
                if (pos > 0) Rt = Rt.Substring(pos);
                return Rt;
            }
            catch
            {
                return Data;
            }
        }
        /// <summary>
        /// Keeps an account and password already set on the instance. Otherwise it picks one of
        /// three per-user registry keys by a word contained in AplicationName, ignoring case, and
        /// reads both values from that key. An unknown application name, a null AplicationName, a
        /// missing key or an empty value all end in the same exception, which callers let reach
        /// their own catch.
        /// </summary>
        public void GetCtaCtiAndPassword()
        {
            try
            {
                if (!string.IsNullOrEmpty(CtaTimbrado) && !string.IsNullOrEmpty(PwdCtaTimbrado)) return;
                string sAr = AplicationName.ToLower();
                if (sAr.Contains("maxicomercio"))
                    sAr = "HKEY_CURRENT_USER\\Software\\Valretra\\Maxicomercio\\Config";
                else if (sAr.Contains("deminus"))
                    sAr = "HKEY_CURRENT_USER\\Software\\Valretra\\Deminus\\Config";
                else if(sAr.Contains("contablink"))
                    sAr = "HKEY_CURRENT_USER\\Software\\Valretra\\ContaBlink\\Config";
                else throw new Exception("");
                CtaTimbrado =  Convert.ToString(GetRegister(sAr, "FE_Timbre002", ""));
                PwdCtaTimbrado = Convert.ToString(GetRegister(sAr, "FE_Timbre004", ""));
                if (string.IsNullOrEmpty(CtaTimbrado) || string.IsNullOrEmpty(PwdCtaTimbrado)) throw new Exception("");
            }
            catch
            {
                throw new Exception("No se logró obtener la cuenta de timbrado desde la configuración local de su equipo.");
            }
        }

        /// <summary>
        /// Registry.GetValue returns null when the key does not exist and Default when the value is
        /// missing. Any exception also returns Default, and Convert.ToString turns a null into an
        /// empty string for the caller.
        /// </summary>
        private object GetRegister(string keyName, string valueName, object Default = null)
        {
            try
            {
                return Microsoft.Win32.Registry.GetValue(keyName, valueName, Default);
            }
            catch
            {
                return Default;
            }
        }
        /// <summary>
        /// Removes spaces and lower-cases, so " Fal so " counts as falso. Empty, false, falso and 0
        /// are false; true, verdadero, verdad and any other text, such as "si" or "1", are true.
        /// </summary>
        private bool ToBoolean(string Value)
        {
            if (string.IsNullOrWhiteSpace(Value)) return false;
            Value = Value.Replace(" ", "").ToLower();
            if (Value == "") return false;
            if (Value == "false") return false;
            if (Value == "falso") return false;
            if (Value == "true") return true;
            if (Value == "verdadero") return true;
            if (Value == "verdad") return true;
            if (Value == "0") return false;
            return true;
        }
        /// <summary>
        /// Turns the stored text into UTF-16 bytes, encodes them as Base64 and passes that, with a
        /// fixed key, to the decryption routine. Certificate key passwords and the SMTP password
        /// are all read through it.
        /// </summary>
        private string DecryptPWD(string KeyEnc)
        {
            string Rt = r5.cnn.CAPICOM.DEncrypt("YOUR_DECRYPTION_KEY", Convert.ToBase64String(System.Text.Encoding.Unicode.GetBytes(KeyEnc)));
            return Rt;
        }
        /// <summary>
        /// Returns the last error message, or Error Desconocido when there is no error object or
        /// its message is empty.
        /// </summary>
        public string GetMsgLastError()
        {
            try
            {
                if (pLastError == null) return "Error Desconocido";
                if (string.IsNullOrEmpty(pLastError.Message)) return "Error Desconocido";
                return pLastError.Message;
            }
            catch
            {
                return "Error Desconocido";
            }
        }
        public bool GetIsError()
        {
            return pIsError;
        }
        /// <summary>
        /// The generating methods set this to false just before each stamp and to true only after
        /// Timbrar succeeds.
        /// </summary>
        public bool IsTimbrado { get; set; }
        /// <summary>
        /// The emitter RFC of the last document built; the sale, credit-note and global paths store
        /// it after XmlEscape.
        /// </summary>
        public string RfcEmisor
        {
            get { return ufEmisor; }
        }
    }
}
