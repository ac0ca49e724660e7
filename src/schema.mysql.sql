-- Esquema MariaDB de la base de datos del ERP que usa la biblioteca de CFDI 3.3.
-- Sólo las tablas y columnas que leen o escriben las sentencias de MySql.xml y la clase Correcciones.
-- Se carga sobre una base ya creada (el script de arranque crea de nuevo la base antes de cargarlo).
-- Convenciones: Sys_PK es la llave de cada tabla; las columnas I<Tabla> guardan la llave de otra tabla;
-- importes en DECIMAL; banderas en TINYINT(1); las tasas de impuesto son texto "<porcentaje>|<descripción>".

SET NAMES utf8mb4;

-- Datos fiscales del emisor (un solo renglón)
CREATE TABLE empresa (
    Sys_PK        INT NOT NULL,
    Nombre        VARCHAR(254) NOT NULL,
    RFC           VARCHAR(13) NOT NULL,
    RegimenFiscal VARCHAR(3) NOT NULL,           -- clave del catálogo de regímenes del SAT, p. ej. 601
    CodigoPostal  VARCHAR(5) NOT NULL,           -- código postal del domicilio fiscal (casa central)
    PRIMARY KEY (Sys_PK)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Certificados de sello digital y serie con la que se emiten los CFDI
CREATE TABLE certificado (
    Sys_PK        INT NOT NULL,
    Serie         VARCHAR(25) NOT NULL,
    NoCertificado VARCHAR(20) NOT NULL,
    FileCer       VARCHAR(255) NOT NULL,         -- ruta del .cer (relativa a la carpeta de trabajo)
    FileKey       VARCHAR(255) NOT NULL,         -- ruta del .key
    FilePfx       VARCHAR(255) NOT NULL DEFAULT '',
    PwdKey        VARCHAR(255) NOT NULL,         -- contraseña de la llave privada, cifrada
    PRIMARY KEY (Sys_PK)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Sucursales o puntos de venta: lugar de expedición y certificado con el que emiten
CREATE TABLE sucursal (
    Sys_PK        INT NOT NULL,
    Nombre        VARCHAR(100) NOT NULL,
    CodigoPostal  VARCHAR(5) NOT NULL,
    ExpideCFDI    TINYINT(1) NOT NULL DEFAULT 1, -- 1: expide con su código postal; 0: con el de la casa central
    ICertificado  INT NOT NULL,
    PRIMARY KEY (Sys_PK)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Clientes (receptores)
CREATE TABLE cliente (
    Sys_PK           INT NOT NULL,
    Nombre           VARCHAR(254) NOT NULL,
    RFC              VARCHAR(13) NOT NULL,
    Curp             VARCHAR(40) NULL,           -- CURP; en extranjeros, su número de registro fiscal (NumRegIdTrib)
    ResidenciaFiscal VARCHAR(3) NULL,            -- país de residencia de un extranjero (XEXX010101000)
    UsoCFDI          VARCHAR(3) NOT NULL DEFAULT 'G03',
    Direccion        VARCHAR(254) NULL,          -- calle|número
    Colonia          VARCHAR(100) NULL,
    CodigoPostal     VARCHAR(10) NULL,
    Estado           VARCHAR(100) NULL,
    PRIMARY KEY (Sys_PK)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Correos electrónicos de los clientes para el envío de sus CFDI
CREATE TABLE cliente_email (
    Sys_PK   INT NOT NULL AUTO_INCREMENT,
    ICliente INT NOT NULL,
    Email    VARCHAR(254) NOT NULL,
    PRIMARY KEY (Sys_PK),
    KEY ix_cliente_email_cliente (ICliente)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Impuestos trasladados: Tasa = "<porcentaje>|<descripción>"; "%" solo en lugar del porcentaje = no aplica
CREATE TABLE impuesto (
    Sys_PK INT NOT NULL,
    Nombre VARCHAR(60) NOT NULL,
    Tasa   VARCHAR(60) NOT NULL,
    Exento TINYINT(1) NOT NULL DEFAULT 0,         -- 1: exento de IVA
    PRIMARY KEY (Sys_PK)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Productos y servicios con sus claves del SAT y sus impuestos (1 = IEPS, 3 = IVA)
CREATE TABLE producto (
    Sys_PK        INT NOT NULL,
    Codigo        VARCHAR(50) NOT NULL,
    Descripcion   VARCHAR(1000) NOT NULL,
    ClaveProdServ VARCHAR(8) NOT NULL,
    ClaveUnidad   VARCHAR(3) NOT NULL,
    Unidad        VARCHAR(20) NOT NULL,
    IImpuesto1    INT NOT NULL,                  -- IEPS
    IImpuesto3    INT NOT NULL,                  -- IVA
    PRIMARY KEY (Sys_PK)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Pedimentos de importación de los productos (15 dígitos sin espacios)
CREATE TABLE pedimento (
    Sys_PK          INT NOT NULL,
    IProducto       INT NOT NULL,
    NumeroPedimento VARCHAR(21) NOT NULL,
    PRIMARY KEY (Sys_PK),
    KEY ix_pedimento_producto (IProducto)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Documentos de venta
-- Documento: 1 cotización, 4 venta, 5 nota de crédito, 6 nota de mostrador (ticket), 7 venta global
-- StatusAdministrativo: 3 cerrada (vigente), 4 cancelada; StatusFinanciero: 1 a crédito, 2 pagada
CREATE TABLE venta (
    Sys_PK               INT NOT NULL,
    Documento            INT NOT NULL,
    Referencia           VARCHAR(30) NOT NULL,   -- referencia interna del documento (única)
    Folio                INT NOT NULL,           -- folio del CFDI dentro de la serie del certificado
    Fecha                DATETIME NOT NULL,
    ICliente             INT NULL,
    ISucursal            INT NOT NULL,
    IGlobal              INT NULL,               -- ticket: venta global (clase 7) en la que se factura
    StatusAdministrativo INT NOT NULL,
    StatusFinanciero     INT NOT NULL,
    FormaPago            VARCHAR(60) NOT NULL DEFAULT '99',  -- claves del SAT separadas por coma; NA = por definir
    CondicionesPago      VARCHAR(254) NOT NULL DEFAULT '',
    Moneda               VARCHAR(3) NOT NULL DEFAULT 'MXN',
    TipoCambio           DECIMAL(14,6) NOT NULL DEFAULT 1,
    Subtotal             DECIMAL(14,2) NOT NULL DEFAULT 0,   -- suma de importes (cantidad x precio)
    Descuento            DECIMAL(14,2) NOT NULL DEFAULT 0,
    IEPS                 DECIMAL(14,2) NOT NULL DEFAULT 0,
    IVA                  DECIMAL(14,2) NOT NULL DEFAULT 0,
    Impuestos            DECIMAL(14,2) NOT NULL DEFAULT 0,   -- IEPS + IVA
    Total                DECIMAL(14,2) NOT NULL DEFAULT 0,   -- Subtotal - Descuento + Impuestos
    Anticipo             DECIMAL(14,2) NOT NULL DEFAULT 0,
    Notas                VARCHAR(1000) NULL,
    Timbrado             TINYINT(1) NOT NULL DEFAULT 0,      -- 1: tiene un CFDI vigente
    PRIMARY KEY (Sys_PK),
    UNIQUE KEY ux_venta_referencia (Referencia),
    KEY ix_venta_cliente (ICliente),
    KEY ix_venta_global (IGlobal)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Partidas de los documentos de venta; IEPS e IVA son los importes trasladados de la partida
CREATE TABLE dventa (
    Sys_PK    INT NOT NULL,
    IVenta    INT NOT NULL,
    IProducto INT NOT NULL,
    Cantidad  DECIMAL(14,4) NOT NULL,
    Precio    DECIMAL(14,4) NOT NULL,            -- valor unitario
    Importe   DECIMAL(14,2) NOT NULL,            -- Cantidad x Precio
    Descuento DECIMAL(14,2) NOT NULL DEFAULT 0,
    IEPS      DECIMAL(14,2) NOT NULL DEFAULT 0,  -- (Importe - Descuento) x tasa IEPS
    IVA       DECIMAL(14,2) NOT NULL DEFAULT 0,  -- (Importe - Descuento + IEPS) x tasa IVA
    Notas     VARCHAR(1000) NULL,
    PRIMARY KEY (Sys_PK),
    KEY ix_dventa_venta (IVenta)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Documentos por cobrar (una cuenta por cada venta a crédito)
CREATE TABLE dcxc (
    Sys_PK      INT NOT NULL,
    IVenta      INT NOT NULL,
    ICliente    INT NOT NULL,
    Fecha       DATETIME NOT NULL,
    Importe     DECIMAL(14,2) NOT NULL,          -- importe del documento
    XAplicar    DECIMAL(14,2) NOT NULL,          -- saldo pendiente de cobro
    uf_FolioSAT VARCHAR(36) NULL,                -- UUID del CFDI que documenta la cuenta
    PRIMARY KEY (Sys_PK),
    KEY ix_dcxc_venta (IVenta)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Abonos aplicados a los documentos por cobrar
CREATE TABLE AplCxC (
    Sys_PK      INT NOT NULL,
    AplicadoA   INT NOT NULL,                    -- dcxc al que se aplica
    Fecha       DATE NOT NULL,
    Importe     DECIMAL(14,2) NOT NULL,
    Referencia  VARCHAR(30) NOT NULL,
    uf_FolioSAT VARCHAR(36) NULL,                -- UUID del último CFDI de pago timbrado del abono
    PRIMARY KEY (Sys_PK),
    KEY ix_aplcxc_aplicadoa (AplicadoA)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- CFDI timbrados. uf_Tipo: 3 de una venta (ingreso, egreso o global), 2 de un pago.
-- StatusCancelacion: 0 vigente, 1 cancelado.
CREATE TABLE cfdi (
    Sys_PK              INT NOT NULL AUTO_INCREMENT,
    Sys_TimeStamp       DATETIME NOT NULL,
    Sys_GUID            VARCHAR(32) NOT NULL,
    uf_XML              VARCHAR(100) NULL,       -- identificador del comprobante en el servicio de timbrado
    uf_CadenaOriginal   TEXT NULL,
    uf_SelloDigital     TEXT NULL,
    uf_SelloDigitalSAT  TEXT NULL,
    uf_NoCertificadoSAT VARCHAR(20) NULL,
    uf_FechaHoraCerSAT  DATETIME NULL,
    uf_IVenta           INT NULL,                -- venta (uf_Tipo 3)
    uf_CFDFolio         VARCHAR(40) NULL,
    uf_IDCxC            INT NULL,                -- dcxc del pago (uf_Tipo 2)
    uf_aplcxc           INT NULL,                -- abono (AplCxC) del pago (uf_Tipo 2)
    uf_Tipo             INT NOT NULL,
    uf_FechaHora        DATETIME NOT NULL,       -- fecha del comprobante
    uf_FolioSAT         VARCHAR(36) NOT NULL,    -- UUID
    uf_CFDI_Info        INT NOT NULL,            -- certificado con el que se selló
    uf_rfc_emisor       VARCHAR(13) NOT NULL,
    StatusCancelacion   INT NOT NULL DEFAULT 0,
    FechaCancelacion    DATETIME NULL,
    PRIMARY KEY (Sys_PK),
    KEY ix_cfdi_venta (uf_IVenta),
    KEY ix_cfdi_aplcxc (uf_aplcxc),
    KEY ix_cfdi_foliosat (uf_FolioSAT)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Variables de configuración (nombre, valor)
CREATE TABLE variables (
    Nombre VARCHAR(40) NOT NULL,
    Valor  TEXT NULL,
    PRIMARY KEY (Nombre)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
