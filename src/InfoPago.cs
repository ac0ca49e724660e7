using System.Collections.Generic;

namespace talnoza.genCFDI33
{
    /// <summary>
    /// Datos Generales del Pago
    /// </summary>
    public class InfoPago
    {
        /// <summary>
        /// Fecha del Pago
        /// </summary>
        public string FechaPago;

        /// <summary>
        /// Forma de Pago SAT
        /// </summary>
        public string FormaDePagoP;

        /// <summary>
        /// Tipo de moneda
        /// </summary>
        public string MonedaP;

        /// <summary>
        /// Tipo de Cambio
        /// </summary>
        public decimal TipoCambioP;

        /// <summary>
        /// Monto del Pago
        /// </summary>
        public decimal Monto;

        /// <summary>
        /// Num. Operación
        /// </summary>
        public string NumOperacion;

        /// <summary>
        /// Rfc Bco.
        /// </summary>
        public string RfcEmisorCtaOrd;

        /// <summary>
        /// Nombre del Banco
        /// </summary>
        public string NomBancoOrdExt;

        /// <summary>
        /// Cta. Ordenante
        /// </summary>
        public string CtaOrdenante;

        /// <summary>
        /// Rfc
        /// </summary>
        public string RfcEmisorCtaBen;

        /// <summary>
        /// Cta. Beneficiario
        /// </summary>
        public string CtaBeneficiario;

        /// <summary>
        /// Cadena Comprobante de Pago
        /// </summary>
        public string TipoCadPago;

        /// <summary>
        /// Certificado de Pago
        /// </summary>
        public string CertPago;

        /// <summary>
        /// Cadena de Pago
        /// </summary>
        public string CadPago;

        /// <summary>
        /// Sello de Pago
        /// </summary>
        public string SelloPago;

        /// <summary>
        /// Lugar de Expedición
        /// </summary>
        public string DomExp;

        /// <summary>
        /// Lista de CFDIs
        /// </summary>
        public List<CFDIPago> ListaCFDIS;

        /// <summary>
        /// Constructor
        /// </summary>
        public InfoPago()
        {
            // Every string starts empty rather than null, so callers can concatenate or compare
            // fields without null checks.
            FechaPago = "";
            FormaDePagoP = "";
            MonedaP = "";
            // The exchange rate defaults to 1 so that an amount multiplied by it is unchanged
            // until a real rate is set.
            TipoCambioP = 1.0M;
            Monto = 0;
            NumOperacion = "";
            RfcEmisorCtaOrd = "";
            NomBancoOrdExt = "";
            CtaOrdenante = "";
            RfcEmisorCtaBen = "";
            CtaBeneficiario = "";
            TipoCadPago = "";
            CertPago = "";
            CadPago = "";
            SelloPago = "";
            DomExp = "";
            // The list is created here, so a new payment has zero related CFDIs, never a null
            // list.
            ListaCFDIS = new List<CFDIPago>();
        }
    }

    /// <summary>
    /// Datos del CFDI 3.3 a Pagar
    /// </summary>
    public class CFDIPago
    {
        /// <summary>
        /// UUID
        /// </summary>
        public string UUID;

        /// <summary>
        /// Serie
        /// </summary>
        public string Serie;

        /// <summary>
        /// Folio
        /// </summary>
        public string Folio;

        /// <summary>
        /// Tipo de moneda
        /// </summary>
        public string Moneda;

        /// <summary>
        /// Tipo de Cambio
        /// </summary>
        public decimal TipoCambio;

        /// <summary>
        /// Metodo de Pago
        /// </summary>
        public string MetodoPago;

        /// <summary>
        /// Número de mensualidad o talón del pago
        /// </summary>
        public int NumeroParcialidad;

        /// <summary>
        /// Saldo del Pago Anterior
        /// </summary>
        public decimal SaldoAnterior;

        /// <summary>
        /// Importe Pagado en este pago
        /// </summary>
        public decimal ImportePagado;

        /// <summary>
        /// Importe de Saldo insoluto de la mensualidad
        /// </summary>
        public decimal SaldoActual;


        /// <summary>
        /// Same defaults as InfoPago: empty strings, exchange rate 1, amounts and installment
        /// number 0.
        /// </summary>
        public CFDIPago()
        {
            UUID = "";
            Serie = "";
            Folio = "";
            Moneda = "";
            TipoCambio = 1.0M;
            MetodoPago = "";
            // Zero means no installment number has been set yet; real installments are numbered
            // from 1.
            NumeroParcialidad = 0;
            SaldoAnterior = 0;
            ImportePagado = 0;
            SaldoActual = 0;
        }

    }
}
