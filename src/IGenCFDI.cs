using talnoza.Data.DataAccess;

namespace talnoza.genCFDI33
{

    /// <summary>
    /// Contract for one invoice engine: connect the database, build and stamp CFDIs, save the
    /// results, and cancel, download, print or mail them. The status and error properties report on
    /// the most recent operation.
    /// </summary>
    interface IGenCFDI
    {

        /// <summary>
        /// Cuenta del timbrado
        /// </summary>
        string CtaTimbrado { get; set; }


        /// <summary>
        /// Password de la cuenta del timbrado
        /// </summary>
        string PwdCtaTimbrado { get; set; }


        /// <summary>
        /// Estado de la Cancelación
        /// </summary>
        string StatusCancelacion { get; }


        /// <summary>
        /// Fecha de la Cancelación
        /// </summary>
        string FechaCancelacion { get; }

        /// <summary>
        /// Acuse de la Cancelación
        /// </summary>
        string AcuseCancelacion { get; }

        /// <summary>
        /// Path del CFDI-EXPLORER
        /// </summary>
        string PathCfdiExplorer { get; }

        /// <summary>
        /// Aplicación Origen
        /// </summary>
        string AplicationName { get; set; }

        /// <summary>
        /// Datos guardados desde la Factura
        /// </summary>
        string Data { get; }


        /// <summary>
        /// Folio SAT
        /// </summary>
        string FolioSAT { get; set; }


        /// <summary>
        /// Error a partir de la factura
        /// </summary>
        bool IsError { get; }

        /// <summary>
        /// Errores Últimos a partir de la factura
        /// </summary>
        System.Exception LastError { get; }


        /// <summary>
        /// El Id Database
        /// </summary>
        string UUIdIdx { get; }


        /// <summary>
        /// El Id Timbrado
        /// </summary>
        string UUIdSat { get; }


        /// <summary>
        /// Indica si muestra o no la Forma de Pago/Uso - CFDI
        /// </summary>
        bool ShowDlgFormaPagoUsoCfdi { get; set; }


        /// <summary>
        /// Clave de la Forma de Pago según el SAT
        /// </summary>
        string IdSatFormaPago { get; set; }

        /// <summary>
        /// Clave de Uso de CFDI según el SAT
        /// </summary>
        string IdSatUsoCfdi { get; set; }


        /// <summary>
        /// Es Timbrado?
        /// </summary>
        bool IsTimbrado { get; set; }


        /// <summary>
        /// Rfc del Emisor
        /// </summary>
        string RfcEmisor { get; }




        /// <summary>
        /// Captura los datos generales de la factura
        /// </summary>
        InfoPago Capturar();


        /// <summary>
        /// Genera un CFDI de Factura a Contado
        /// </summary>
        void CfdiContado(int PkDocumento);


        /// <summary>
        /// Genera un CFDI de Factura a Crédito
        /// </summary>
        void CfdiCredito(int PkDocumento);


        /// <summary>
        /// Genera un CFDI de Pago
        /// </summary>
        void CfdiPago(int PkDocumento, InfoPago pInfoPago);



        /// <summary>
        /// Genera Facturas a Parcialidades
        /// </summary>
        void CfdiParcialidades(int PkDocumento);


        /// <summary>
        /// Genera Cfdi's para Anticipos y la Factura
        /// </summary>
        void CfdiParcialidadesAnticipo(int PkDocumento, InfoPago pInfoPago);


        /// <summary>
        /// Conectar a la base de datos
        /// </summary>
        void ConectarDataBase();


        /// <summary>
        /// Edita y/o muestra la forma de captura para efectuar correcciones a los campos del CFDI
        /// </summary>
        InfoPago Editar(InfoPago pInfoPago);


        /// <summary>
        /// Genera un Pago
        /// </summary>
        void GetDoctoPago(int PkDocumento);


        /// <summary>
        /// Genera una Venta
        /// </summary>
        void GetDoctoVenta(int PkDocumento);


        /// <summary>
        /// Obtiene un mensaje con la lista de errores detallada
        /// </summary>
        string GetMsgLastError();


        /// <summary>
        /// Guarda la información en la base de datos
        /// </summary>
        void SaveInfoXmlTimbrado(System.Nullable<int> PkVta = null, System.Nullable<int> PkDcxc = null, System.Nullable<int> PkAplCxc = null);


        /// <summary>
        /// Hace un test de certificados
        /// </summary>
        string TestCer(string FileCer, string FileKey, string Password);


        /// <summary>
        /// Inicia el proceso de timbrado de un CFDI
        /// </summary>
        void Timbrar(string IdCTI, string PwdCTI, string xml);


        /// <summary>
        /// Abstrae un resumen del CFDI
        /// </summary>
        string ToString();


        /// <summary>
        /// Valida un documento xml con un archivo xsd del Sat
        /// </summary>
        void ValidarWithXSD(string pXml, string PathXSD);


        /// <summary>
        /// Obtiene un CFDI del Sat (timbrado)
        /// </summary>
        string ObtenerCfdi(string IdCTI, string PwdCTI, string Rfc_Emisor, string UUIDSAT);


        /// <summary>
        /// Obtiene un CFDI del Sat (timbrado)
        /// </summary>
        string ObtenerCfdi(string Rfc_Emisor, string UUIDSAT);


        /// <summary>
        /// Cancela una Factura en el SAT
        /// </summary>
        bool CancelarVta(int PkDocumento, string docCancel = "");


        /// <summary>
        /// Cancela un Pago en el SAT
        /// </summary>
        bool CancelarPago(int PkDocumento);


        /// <summary>
        /// Descarga un documento del Sat con CFDI-EXPLORER
        /// </summary>
        void DownloadCfdi(string IdSat, string Rfc, bool Force = false);


        /// <summary>
        /// Descarga un documento del Sat con CFDI-EXPLORER
        /// </summary>
        void DownloadCfdi(string IdSat, bool Force = false);


        /// <summary>
        /// Imprime el CFDI
        /// </summary>
        void PrintCFDIs(string FileXmlIdSat);


        /// <summary>
        /// Exporta los archivos del CFDI
        /// </summary>
        void ExpotarFiles(string IdSat);


        /// <summary>
        /// Inicia las acciones del CFDI-EXPLORER
        /// </summary>
        void ExecuteProcess(string fileName, string Arguments = null);


        /// <summary>
        /// Envían un correo con el index, xml y pdf
        /// </summary>
        void SenMailCfdi(string IdSat);


        /// <summary>
        /// Obtiene la cuenta y password de Timbrado
        /// </summary>
        void GetCtaCtiAndPassword();

        /// <summary>
        /// Invoca al programa TalnozaCFDIEmail
        /// </summary>
        void CallTalnozaCfdiEmail(string Params);

        /// <summary>
        /// Invoca al programa TalnozaCFDIPrintConfig
        /// </summary>
        void CallTalnozaCFDIPrintConfig(string Params);


        /// <summary>
        /// Método genérico para invocar a cualquier programa que tenga como entrada la línea de comandos
        /// </summary>
        void CallExeProgram(string PathFileExe, string Params);


        /// <summary>
        /// Establece el Access desde la interface
        /// </summary>
        void SetAccess(Access Access);

        /// <summary>
        /// Genera un Factura Global
        /// </summary>
        void GenFacturaGlobal(int PkDocumento);

        /// <summary>
        /// Genera una Nota de Credito a partir de un documento
        /// </summary>
        void GenNotaDeCredito(int PkDocumento);
    }
}
