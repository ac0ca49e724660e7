-- Datos de demostración para la biblioteca de CFDI 3.3 (se cargan después de src/schema.mysql.sql).
--
-- Documentos de venta (venta.Sys_PK) y para qué sirve cada uno:
--   1  Venta de contado pagada (clase 4, StatusFinanciero 2), cliente 1, con IVA 16%, IEPS 8% + IVA 16%,
--      exento, un descuento y un pedimento: GetDoctoVenta -> CfdiContado (PUE).
--   2  Venta a crédito sin anticipo, cliente 3 (extranjero), forma de pago NA (-> 99), sucursal 2
--      (expide con el código postal de la casa central): GetDoctoVenta -> CfdiParcialidades (PPD).
--   3  Venta a crédito con anticipo de 300.00 aplicado como abono 31, cliente 2 (sin correo):
--      GetDoctoVenta -> CfdiParcialidadesAnticipo (factura PPD y luego su CFDI de pago).
--   4  Venta a crédito ya timbrada con dos abonos sin CFDI de pago (41 y 42), cliente 1:
--      GetDoctoPago / CfdiPago con la lista de pagos; ExistMovApply(4) = 2; Correcciones.ResetAbonos(4).
--   5  Nota de crédito (clase 5), cliente 1, que se relaciona con sus facturas (ventas 4, 6 y 8):
--      GetDoctoVenta -> GenNotaDeCredito.
--   6  Venta de contado ya timbrada (CFDI vigente): GetDoctoVenta -> "ya cuenta con CFDI";
--      CancelarVta (con el diálogo de motivo); factura a relacionar en la nota de crédito.
--   7  Venta de contado cuyo CFDI ya está cancelado: CancelarVta -> "ya se encuentra cancelado".
--   8  Venta a crédito timbrada y liquidada con dos CFDI de pago vigentes (abonos 81 y 82):
--      CancelarVta -> "al menos un pago vigente"; CancelarPago con la lista de pagos.
--   9  Cotización (clase 1): GetDoctoVenta -> "no esta soportado".
--  10  Venta global en pesos (clase 7) de los tickets 11 (IVA 16%), 12 (IEPS 8% + IVA 16%) y 13 (exento):
--      GenFacturaGlobal en pesos.
--  14  Venta global en dólares (clase 7) de los tickets 15 (IVA 16%) y 16 (exento): GenFacturaGlobal en dólares.
--  11, 12, 13, 15, 16  Tickets (clase 6) de las ventas globales.
-- Las partidas (dventa.Sys_PK) son <venta>1, <venta>2...: p. ej. 11, 12, 13 de la venta 1; 111 del ticket 11.
-- Cuentas por cobrar (dcxc.Sys_PK) = venta: 2, 3, 4 y 8. Abonos (AplCxC.Sys_PK): 31; 41, 42; 81, 82.
-- Partidas para GetpTasaimp y A20BC6F9E5AB45428EBB14A66B26CC0012: 11 (IVA 16%), 12 (IEPS + IVA), 13 (exento).
-- CFDI ya timbrados: ventas 4, 6, 7 (cancelado) y 8, pagos 81 y 82 (UUID en la tabla cfdi).
-- Las ventas por timbrar tienen la fecha de la carga (NOW()) para que queden dentro de la vigencia del certificado.

SET NAMES utf8mb4;

-- Emisor
INSERT INTO empresa (Sys_PK, Nombre, RFC, RegimenFiscal, CodigoPostal) VALUES
(1, 'EMPRESA DEMO SA DE CV', 'AAA010101AAA', '601', '06000');

-- Certificado de demostración (contraseña 12345678a cifrada)
INSERT INTO certificado (Sys_PK, Serie, NoCertificado, FileCer, FileKey, FilePfx, PwdKey) VALUES
(1, 'A', '30001000000300023708', 'demo/demo.cer', 'demo/demo.key', '', 'e/6T5itdh3VREkYk/Fq2jcRliSP1M3p0Xae6Gv3u7Ds=');

INSERT INTO sucursal (Sys_PK, Nombre, CodigoPostal, ExpideCFDI, ICertificado) VALUES
(1, 'MATRIZ', '06000', 1, 1),
(2, 'SUCURSAL MONTERREY', '64000', 0, 1);

-- Clientes: 1 con domicilio y correo, 2 sin correo, 3 extranjero, 4 público en general (tickets)
INSERT INTO cliente (Sys_PK, Nombre, RFC, Curp, ResidenciaFiscal, UsoCFDI, Direccion, Colonia, CodigoPostal, Estado) VALUES
(1, 'COMERCIALIZADORA DEL CENTRO SA DE CV', 'CDC900101AB1', NULL, NULL, 'G01', 'AV. PASEO DE LA REFORMA|222', 'JUÁREZ', '06600', 'CIUDAD DE MÉXICO'),
(2, 'JUAN PÉREZ GARCÍA', 'PEGJ800101AB2', 'PEGJ800101HDFRRN09', NULL, 'G03', NULL, NULL, NULL, NULL),
(3, 'GLOBAL TRADING INC', 'XEXX010101000', '123456789', 'USA', 'P01', '1200 MAIN STREET|SUITE 5', 'DOWNTOWN', '75201', 'TEXAS'),
(4, 'PÚBLICO EN GENERAL', 'XAXX010101000', NULL, NULL, 'P01', NULL, NULL, NULL, NULL);

INSERT INTO cliente_email (Sys_PK, ICliente, Email) VALUES
(1, 1, 'compras@comercializadora.example');

-- Impuestos
INSERT INTO impuesto (Sys_PK, Nombre, Tasa, Exento) VALUES
(1, 'IVA 16%', '16|IVA 16%', 0),
(2, 'IEPS 8%', '8|IEPS 8%', 0),
(3, 'IVA Exento', '%|IVA Exento', 1),
(4, 'Sin IEPS', '%|Sin IEPS', 0);

-- Productos: 1 IVA 16% (importado, con pedimento), 2 IEPS 8% + IVA 16%, 3 exento de IVA
INSERT INTO producto (Sys_PK, Codigo, Descripcion, ClaveProdServ, ClaveUnidad, Unidad, IImpuesto1, IImpuesto3) VALUES
(1, 'HER-001', 'MARTILLO DE UÑA 16 OZ', '27111602', 'H87', 'PIEZA', 4, 1),
(2, 'GOM-001', 'GOMA DE MASCAR SABOR MENTA CAJA 40 PZ', '50161813', 'H87', 'PIEZA', 2, 1),
(3, 'LIB-001', 'LIBRO DE TEXTO MATEMÁTICAS 1', '55101509', 'H87', 'PIEZA', 4, 3);

INSERT INTO pedimento (Sys_PK, IProducto, NumeroPedimento) VALUES
(1, 1, '214738071003832');

-- Documentos de venta (importes: Subtotal - Descuento + IEPS + IVA = Total)
INSERT INTO venta (Sys_PK, Documento, Referencia, Folio, Fecha, ICliente, ISucursal, IGlobal, StatusAdministrativo, StatusFinanciero,
                   FormaPago, CondicionesPago, Moneda, TipoCambio, Subtotal, Descuento, IEPS, IVA, Impuestos, Total, Anticipo, Notas, Timbrado) VALUES
(1, 4, 'VTA-0001', 1001, NOW(), 1, 1, NULL, 3, 2, '01,04', 'CONTADO', 'MXN', 1, 1035.00, 50.00, 28.40, 133.34, 161.74, 1146.74, 0, 'ENTREGA EN MOSTRADOR', 0),
(2, 4, 'VTA-0002', 1002, NOW(), 3, 2, NULL, 3, 1, 'NA', 'CRÉDITO 30 DÍAS', 'MXN', 1, 1360.00, 0, 0, 160.00, 160.00, 1520.00, 0, NULL, 0),
(3, 4, 'VTA-0003', 1003, NOW(), 2, 1, NULL, 3, 1, '99', 'CRÉDITO 15 DÍAS', 'MXN', 1, 710.00, 10.00, 56.00, 120.96, 176.96, 876.96, 300.00, 'ANTICIPO DE 300.00', 0),
(4, 4, 'VTA-0004', 1004, NOW() - INTERVAL 15 DAY, 1, 1, NULL, 3, 1, '99', 'CRÉDITO 30 DÍAS', 'MXN', 1, 2500.00, 0, 0, 400.00, 400.00, 2900.00, 0, NULL, 1),
(5, 5, 'NCR-0005', 1005, NOW(), 1, 1, NULL, 3, 2, '01', 'PAGO EN UNA SOLA EXHIBICIÓN', 'MXN', 1, 250.00, 0, 0, 40.00, 40.00, 290.00, 0, 'DEVOLUCIÓN DE UN MARTILLO', 0),
(6, 4, 'VTA-0006', 1006, NOW() - INTERVAL 10 DAY, 1, 1, NULL, 3, 2, '01', 'CONTADO', 'MXN', 1, 250.00, 0, 0, 40.00, 40.00, 290.00, 0, NULL, 1),
(7, 4, 'VTA-0007', 1007, NOW() - INTERVAL 8 DAY, 2, 1, NULL, 3, 2, '01', 'CONTADO', 'MXN', 1, 360.00, 0, 0, 0, 0, 360.00, 0, NULL, 0),
(8, 4, 'VTA-0008', 1008, NOW() - INTERVAL 25 DAY, 1, 1, NULL, 3, 2, '99', 'CRÉDITO 30 DÍAS', 'MXN', 1, 1000.00, 0, 0, 160.00, 160.00, 1160.00, 0, NULL, 1),
(9, 1, 'COT-0009', 1009, NOW(), 2, 1, NULL, 3, 1, '99', '', 'MXN', 1, 180.00, 0, 0, 0, 0, 180.00, 0, NULL, 0),
(10, 7, 'GLB-0010', 1010, NOW(), 4, 1, NULL, 3, 2, '01', 'CONTADO', 'MXN', 1, 822.00, 27.00, 10.00, 100.00, 110.00, 905.00, 0, 'FACTURA GLOBAL DE VENTAS AL PÚBLICO EN PESOS', 0),
(11, 6, 'TKT-0011', 1011, NOW() - INTERVAL 2 DAY, 4, 1, 10, 3, 2, '01', 'CONTADO', 'MXN', 1, 500.00, 10.00, 0, 78.40, 78.40, 568.40, 0, NULL, 0),
(12, 6, 'TKT-0012', 1012, NOW() - INTERVAL 2 DAY, 4, 1, 10, 3, 2, '01', 'CONTADO', 'MXN', 1, 142.00, 17.00, 10.00, 21.60, 31.60, 156.60, 0, NULL, 0),
(13, 6, 'TKT-0013', 1013, NOW() - INTERVAL 1 DAY, 4, 1, 10, 3, 2, '01', 'CONTADO', 'MXN', 1, 180.00, 0, 0, 0, 0, 180.00, 0, NULL, 0),
(14, 7, 'GLB-0014', 1014, NOW(), 4, 1, NULL, 3, 2, '01', 'CONTADO', 'USD', 17.250000, 63.15, 0, 0, 6.84, 6.84, 69.99, 0, 'FACTURA GLOBAL DE VENTAS AL PÚBLICO EN DÓLARES', 0),
(15, 6, 'TKT-0015', 1015, NOW() - INTERVAL 2 DAY, 4, 1, 14, 3, 2, '01', 'CONTADO', 'USD', 17.250000, 42.75, 0, 0, 6.84, 6.84, 49.59, 0, NULL, 0),
(16, 6, 'TKT-0016', 1016, NOW() - INTERVAL 1 DAY, 4, 1, 14, 3, 2, '01', 'CONTADO', 'USD', 17.250000, 20.40, 0, 0, 0, 0, 20.40, 0, NULL, 0);

-- Partidas: Importe = Cantidad x Precio; IEPS = (Importe - Descuento) x 8%; IVA = (Importe - Descuento + IEPS) x 16%
INSERT INTO dventa (Sys_PK, IVenta, IProducto, Cantidad, Precio, Importe, Descuento, IEPS, IVA, Notas) VALUES
(11, 1, 1, 2, 250.00, 500.00, 50.00, 0, 72.00, 'MANGO DE FIBRA DE VIDRIO'),
(12, 1, 2, 10, 35.50, 355.00, 0, 28.40, 61.34, NULL),
(13, 1, 3, 1, 180.00, 180.00, 0, 0, 0, NULL),
(21, 2, 1, 4, 250.00, 1000.00, 0, 0, 160.00, NULL),
(22, 2, 3, 2, 180.00, 360.00, 0, 0, 0, NULL),
(31, 3, 2, 20, 35.50, 710.00, 10.00, 56.00, 120.96, NULL),
(41, 4, 1, 10, 250.00, 2500.00, 0, 0, 400.00, NULL),
(51, 5, 1, 1, 250.00, 250.00, 0, 0, 40.00, 'DEVOLUCIÓN'),
(61, 6, 1, 1, 250.00, 250.00, 0, 0, 40.00, NULL),
(71, 7, 3, 2, 180.00, 360.00, 0, 0, 0, NULL),
(81, 8, 1, 4, 250.00, 1000.00, 0, 0, 160.00, NULL),
(91, 9, 3, 1, 180.00, 180.00, 0, 0, 0, NULL),
(111, 11, 1, 2, 250.00, 500.00, 10.00, 0, 78.40, NULL),
(121, 12, 2, 4, 35.50, 142.00, 17.00, 10.00, 21.60, NULL),
(131, 13, 3, 1, 180.00, 180.00, 0, 0, 0, NULL),
(151, 15, 1, 3, 14.25, 42.75, 0, 0, 6.84, NULL),
(161, 16, 3, 2, 10.20, 20.40, 0, 0, 0, NULL);

-- Cuentas por cobrar de las ventas a crédito (XAplicar = Importe - abonos)
INSERT INTO dcxc (Sys_PK, IVenta, ICliente, Fecha, Importe, XAplicar, uf_FolioSAT) VALUES
(2, 2, 3, NOW(), 1520.00, 1520.00, NULL),
(3, 3, 2, NOW(), 876.96, 576.96, NULL),
(4, 4, 1, NOW() - INTERVAL 15 DAY, 2900.00, 1000.00, 'A1B2C3D4-0004-4E5F-8A9B-000000000004'),
(8, 8, 1, NOW() - INTERVAL 25 DAY, 1160.00, 0, 'A1B2C3D4-0008-4E5F-8A9B-000000000008');

-- Abonos aplicados
INSERT INTO AplCxC (Sys_PK, AplicadoA, Fecha, Importe, Referencia, uf_FolioSAT) VALUES
(31, 3, CURDATE(), 300.00, 'ANT-0031', NULL),
(41, 4, CURDATE() - INTERVAL 10 DAY, 1000.00, 'ABO-0041', NULL),
(42, 4, CURDATE() - INTERVAL 3 DAY, 900.00, 'ABO-0042', NULL),
(81, 8, CURDATE() - INTERVAL 20 DAY, 500.00, 'ABO-0081', 'B1C2D3E4-0081-4F5A-9B8C-000000000081'),
(82, 8, CURDATE() - INTERVAL 5 DAY, 660.00, 'ABO-0082', 'B1C2D3E4-0082-4F5A-9B8C-000000000082');

-- CFDI ya timbrados (uf_Tipo 3 venta, 2 pago; StatusCancelacion 1 = cancelado)
INSERT INTO cfdi (Sys_PK, Sys_TimeStamp, Sys_GUID, uf_XML, uf_CadenaOriginal, uf_SelloDigital, uf_IVenta, uf_CFDFolio, uf_IDCxC, uf_aplcxc,
                  uf_Tipo, uf_FechaHora, uf_FolioSAT, uf_CFDI_Info, uf_rfc_emisor, StatusCancelacion, FechaCancelacion) VALUES
(1, NOW() - INTERVAL 15 DAY, 'C0000000000000000000000000000004', 'IDX-0004', '', '', 4, NULL, NULL, NULL,
    3, NOW() - INTERVAL 15 DAY, 'A1B2C3D4-0004-4E5F-8A9B-000000000004', 1, 'AAA010101AAA', 0, NULL),
(2, NOW() - INTERVAL 10 DAY, 'C0000000000000000000000000000006', 'IDX-0006', '', '', 6, NULL, NULL, NULL,
    3, NOW() - INTERVAL 10 DAY, 'A1B2C3D4-0006-4E5F-8A9B-000000000006', 1, 'AAA010101AAA', 0, NULL),
(3, NOW() - INTERVAL 8 DAY, 'C0000000000000000000000000000007', 'IDX-0007', '', '', 7, NULL, NULL, NULL,
    3, NOW() - INTERVAL 8 DAY, 'A1B2C3D4-0007-4E5F-8A9B-000000000007', 1, 'AAA010101AAA', 1, NOW() - INTERVAL 7 DAY),
(4, NOW() - INTERVAL 25 DAY, 'C0000000000000000000000000000008', 'IDX-0008', '', '', 8, NULL, NULL, NULL,
    3, NOW() - INTERVAL 25 DAY, 'A1B2C3D4-0008-4E5F-8A9B-000000000008', 1, 'AAA010101AAA', 0, NULL),
(5, NOW() - INTERVAL 20 DAY, 'C0000000000000000000000000000081', 'IDX-0081', '', '', NULL, NULL, 8, 81,
    2, NOW() - INTERVAL 20 DAY, 'B1C2D3E4-0081-4F5A-9B8C-000000000081', 1, 'AAA010101AAA', 0, NULL),
(6, NOW() - INTERVAL 5 DAY, 'C0000000000000000000000000000082', 'IDX-0082', '', '', NULL, NULL, 8, 82,
    2, NOW() - INTERVAL 5 DAY, 'B1C2D3E4-0082-4F5A-9B8C-000000000082', 1, 'AAA010101AAA', 0, NULL);

-- Variables de configuración que lee GetVariable
INSERT INTO variables (Nombre, Valor) VALUES
('FXCA001', '2'),                 -- decimales de importes
('FXCA002', '2'),                 -- decimales de cantidades
('FXCA400x', 'true'),             -- agregar las notas de la partida a su descripción
('FXCA401x', ' - '),              -- separador entre la descripción y las notas
('FXCA101', 'AAA010101AAA'),      -- RFC del emisor
('FXCB01121', '1'),               -- 1: el lugar de expedición es el código postal del punto de venta FXCA102b
('FXCA102b', '1'),                -- punto de venta (sucursal) de expedición
('FXCA304x', 'facturacion@empresa-demo.example'),
('FXCA305x', 'Facturación Electrónica EMPRESA DEMO'),
('FXCA306x', 'CFDI $Referencia$ de EMPRESA DEMO SA DE CV'),
('FXCA307x', ''),                 -- copia (CC): ninguna
('FXCA308x', '<p>Adjuntamos su comprobante fiscal digital.</p>'),
('FXCA309x', '127.0.0.1'),        -- servidor SMTP
('FXCA310x', 'false'),            -- sin SSL
('FXCA311x', 'demo'),             -- usuario SMTP
('FXCA312x', 'QLSsMADgJRXNTA8mgZdpmGuKT4XOLi+uWcpAsOiQDC0='),  -- contraseña SMTP (demo) cifrada
('FXCA314x', '2525'),             -- puerto SMTP
('FXCA315x', 'false'),            -- no mostrar el diálogo de correos si el cliente tiene correo
('FXCA316x', 'http://127.0.0.1:18089/comprobantes/cancelaciones/solicitar/');
