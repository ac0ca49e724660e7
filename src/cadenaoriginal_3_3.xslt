<?xml version="1.0" encoding="UTF-8"?>
<!--
  Cadena original del CFDI 3.3 de los comprobantes que genera la biblioteca (comprobante, CFDI relacionados,
  emisor, receptor, conceptos con sus traslados e información aduanera, resumen de impuestos y el complemento
  para recepción de pagos 1.0), escrita según las reglas publicadas por el SAT:
  - la cadena inicia y termina con "||" y cada dato se separa con "|";
  - los datos se toman en el orden del esquema; los opcionales sólo cuando existen;
  - a cada dato se le normalizan los espacios (sin espacios al inicio ni al final, y uno solo entre palabras).
  El timbre fiscal digital y la addenda no forman parte de la cadena original.
-->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
                xmlns:cfdi="http://www.sat.gob.mx/cfd/3" xmlns:pago10="http://www.sat.gob.mx/Pagos">
  <xsl:output method="text" encoding="UTF-8" indent="no"/>

  <xsl:template match="/">
    <xsl:text>|</xsl:text>
    <xsl:apply-templates select="cfdi:Comprobante"/>
    <xsl:text>||</xsl:text>
  </xsl:template>

  <!-- Dato requerido: siempre se escribe -->
  <xsl:template name="Requerido">
    <xsl:param name="valor"/>
    <xsl:text>|</xsl:text>
    <xsl:value-of select="normalize-space($valor)"/>
  </xsl:template>

  <!-- Dato opcional: sólo si el atributo existe -->
  <xsl:template name="Opcional">
    <xsl:param name="valor"/>
    <xsl:if test="$valor">
      <xsl:text>|</xsl:text>
      <xsl:value-of select="normalize-space($valor)"/>
    </xsl:if>
  </xsl:template>

  <xsl:template match="cfdi:Comprobante">
    <xsl:call-template name="Requerido"><xsl:with-param name="valor" select="@Version"/></xsl:call-template>
    <xsl:call-template name="Opcional"><xsl:with-param name="valor" select="@Serie"/></xsl:call-template>
    <xsl:call-template name="Opcional"><xsl:with-param name="valor" select="@Folio"/></xsl:call-template>
    <xsl:call-template name="Requerido"><xsl:with-param name="valor" select="@Fecha"/></xsl:call-template>
    <xsl:call-template name="Opcional"><xsl:with-param name="valor" select="@FormaPago"/></xsl:call-template>
    <xsl:call-template name="Requerido"><xsl:with-param name="valor" select="@NoCertificado"/></xsl:call-template>
    <xsl:call-template name="Opcional"><xsl:with-param name="valor" select="@CondicionesDePago"/></xsl:call-template>
    <xsl:call-template name="Requerido"><xsl:with-param name="valor" select="@SubTotal"/></xsl:call-template>
    <xsl:call-template name="Opcional"><xsl:with-param name="valor" select="@Descuento"/></xsl:call-template>
    <xsl:call-template name="Requerido"><xsl:with-param name="valor" select="@Moneda"/></xsl:call-template>
    <xsl:call-template name="Opcional"><xsl:with-param name="valor" select="@TipoCambio"/></xsl:call-template>
    <xsl:call-template name="Requerido"><xsl:with-param name="valor" select="@Total"/></xsl:call-template>
    <xsl:call-template name="Requerido"><xsl:with-param name="valor" select="@TipoDeComprobante"/></xsl:call-template>
    <xsl:call-template name="Opcional"><xsl:with-param name="valor" select="@MetodoPago"/></xsl:call-template>
    <xsl:call-template name="Requerido"><xsl:with-param name="valor" select="@LugarExpedicion"/></xsl:call-template>
    <xsl:call-template name="Opcional"><xsl:with-param name="valor" select="@Confirmacion"/></xsl:call-template>
    <xsl:apply-templates select="cfdi:CfdiRelacionados"/>
    <xsl:apply-templates select="cfdi:Emisor"/>
    <xsl:apply-templates select="cfdi:Receptor"/>
    <xsl:apply-templates select="cfdi:Conceptos/cfdi:Concepto"/>
    <xsl:apply-templates select="cfdi:Impuestos"/>
    <!-- De los complementos sólo el de pagos; el timbre y los demás quedan fuera -->
    <xsl:apply-templates select="cfdi:Complemento/pago10:Pagos"/>
  </xsl:template>

  <xsl:template match="cfdi:CfdiRelacionados">
    <xsl:call-template name="Requerido"><xsl:with-param name="valor" select="@TipoRelacion"/></xsl:call-template>
    <xsl:for-each select="cfdi:CfdiRelacionado">
      <xsl:call-template name="Requerido"><xsl:with-param name="valor" select="@UUID"/></xsl:call-template>
    </xsl:for-each>
  </xsl:template>

  <xsl:template match="cfdi:Emisor">
    <xsl:call-template name="Requerido"><xsl:with-param name="valor" select="@Rfc"/></xsl:call-template>
    <xsl:call-template name="Opcional"><xsl:with-param name="valor" select="@Nombre"/></xsl:call-template>
    <xsl:call-template name="Requerido"><xsl:with-param name="valor" select="@RegimenFiscal"/></xsl:call-template>
  </xsl:template>

  <xsl:template match="cfdi:Receptor">
    <xsl:call-template name="Requerido"><xsl:with-param name="valor" select="@Rfc"/></xsl:call-template>
    <xsl:call-template name="Opcional"><xsl:with-param name="valor" select="@Nombre"/></xsl:call-template>
    <xsl:call-template name="Opcional"><xsl:with-param name="valor" select="@ResidenciaFiscal"/></xsl:call-template>
    <xsl:call-template name="Opcional"><xsl:with-param name="valor" select="@NumRegIdTrib"/></xsl:call-template>
    <xsl:call-template name="Requerido"><xsl:with-param name="valor" select="@UsoCFDI"/></xsl:call-template>
  </xsl:template>

  <xsl:template match="cfdi:Concepto">
    <xsl:call-template name="Requerido"><xsl:with-param name="valor" select="@ClaveProdServ"/></xsl:call-template>
    <xsl:call-template name="Opcional"><xsl:with-param name="valor" select="@NoIdentificacion"/></xsl:call-template>
    <xsl:call-template name="Requerido"><xsl:with-param name="valor" select="@Cantidad"/></xsl:call-template>
    <xsl:call-template name="Requerido"><xsl:with-param name="valor" select="@ClaveUnidad"/></xsl:call-template>
    <xsl:call-template name="Opcional"><xsl:with-param name="valor" select="@Unidad"/></xsl:call-template>
    <xsl:call-template name="Requerido"><xsl:with-param name="valor" select="@Descripcion"/></xsl:call-template>
    <xsl:call-template name="Requerido"><xsl:with-param name="valor" select="@ValorUnitario"/></xsl:call-template>
    <xsl:call-template name="Requerido"><xsl:with-param name="valor" select="@Importe"/></xsl:call-template>
    <xsl:call-template name="Opcional"><xsl:with-param name="valor" select="@Descuento"/></xsl:call-template>
    <xsl:for-each select="cfdi:Impuestos/cfdi:Traslados/cfdi:Traslado">
      <xsl:call-template name="Requerido"><xsl:with-param name="valor" select="@Base"/></xsl:call-template>
      <xsl:call-template name="Requerido"><xsl:with-param name="valor" select="@Impuesto"/></xsl:call-template>
      <xsl:call-template name="Requerido"><xsl:with-param name="valor" select="@TipoFactor"/></xsl:call-template>
      <xsl:call-template name="Opcional"><xsl:with-param name="valor" select="@TasaOCuota"/></xsl:call-template>
      <xsl:call-template name="Opcional"><xsl:with-param name="valor" select="@Importe"/></xsl:call-template>
    </xsl:for-each>
    <xsl:for-each select="cfdi:InformacionAduanera">
      <xsl:call-template name="Requerido"><xsl:with-param name="valor" select="@NumeroPedimento"/></xsl:call-template>
    </xsl:for-each>
  </xsl:template>

  <xsl:template match="cfdi:Comprobante/cfdi:Impuestos">
    <xsl:for-each select="cfdi:Traslados/cfdi:Traslado">
      <xsl:call-template name="Requerido"><xsl:with-param name="valor" select="@Impuesto"/></xsl:call-template>
      <xsl:call-template name="Requerido"><xsl:with-param name="valor" select="@TipoFactor"/></xsl:call-template>
      <xsl:call-template name="Requerido"><xsl:with-param name="valor" select="@TasaOCuota"/></xsl:call-template>
      <xsl:call-template name="Requerido"><xsl:with-param name="valor" select="@Importe"/></xsl:call-template>
    </xsl:for-each>
    <xsl:call-template name="Opcional"><xsl:with-param name="valor" select="@TotalImpuestosTrasladados"/></xsl:call-template>
  </xsl:template>

  <!-- Complemento para recepción de pagos 1.0 -->
  <xsl:template match="pago10:Pagos">
    <xsl:call-template name="Requerido"><xsl:with-param name="valor" select="@Version"/></xsl:call-template>
    <xsl:for-each select="pago10:Pago">
      <xsl:call-template name="Requerido"><xsl:with-param name="valor" select="@FechaPago"/></xsl:call-template>
      <xsl:call-template name="Requerido"><xsl:with-param name="valor" select="@FormaDePagoP"/></xsl:call-template>
      <xsl:call-template name="Requerido"><xsl:with-param name="valor" select="@MonedaP"/></xsl:call-template>
      <xsl:call-template name="Opcional"><xsl:with-param name="valor" select="@TipoCambioP"/></xsl:call-template>
      <xsl:call-template name="Requerido"><xsl:with-param name="valor" select="@Monto"/></xsl:call-template>
      <xsl:call-template name="Opcional"><xsl:with-param name="valor" select="@NumOperacion"/></xsl:call-template>
      <xsl:call-template name="Opcional"><xsl:with-param name="valor" select="@RfcEmisorCtaOrd"/></xsl:call-template>
      <xsl:call-template name="Opcional"><xsl:with-param name="valor" select="@NomBancoOrdExt"/></xsl:call-template>
      <xsl:call-template name="Opcional"><xsl:with-param name="valor" select="@CtaOrdenante"/></xsl:call-template>
      <xsl:call-template name="Opcional"><xsl:with-param name="valor" select="@RfcEmisorCtaBen"/></xsl:call-template>
      <xsl:call-template name="Opcional"><xsl:with-param name="valor" select="@CtaBeneficiario"/></xsl:call-template>
      <xsl:call-template name="Opcional"><xsl:with-param name="valor" select="@TipoCadPago"/></xsl:call-template>
      <xsl:call-template name="Opcional"><xsl:with-param name="valor" select="@CertPago"/></xsl:call-template>
      <xsl:call-template name="Opcional"><xsl:with-param name="valor" select="@CadPago"/></xsl:call-template>
      <xsl:call-template name="Opcional"><xsl:with-param name="valor" select="@SelloPago"/></xsl:call-template>
      <xsl:for-each select="pago10:DoctoRelacionado">
        <xsl:call-template name="Requerido"><xsl:with-param name="valor" select="@IdDocumento"/></xsl:call-template>
        <xsl:call-template name="Opcional"><xsl:with-param name="valor" select="@Serie"/></xsl:call-template>
        <xsl:call-template name="Opcional"><xsl:with-param name="valor" select="@Folio"/></xsl:call-template>
        <xsl:call-template name="Requerido"><xsl:with-param name="valor" select="@MonedaDR"/></xsl:call-template>
        <xsl:call-template name="Opcional"><xsl:with-param name="valor" select="@TipoCambioDR"/></xsl:call-template>
        <xsl:call-template name="Requerido"><xsl:with-param name="valor" select="@MetodoDePagoDR"/></xsl:call-template>
        <xsl:call-template name="Opcional"><xsl:with-param name="valor" select="@NumParcialidad"/></xsl:call-template>
        <xsl:call-template name="Opcional"><xsl:with-param name="valor" select="@ImpSaldoAnt"/></xsl:call-template>
        <xsl:call-template name="Opcional"><xsl:with-param name="valor" select="@ImpPagado"/></xsl:call-template>
        <xsl:call-template name="Opcional"><xsl:with-param name="valor" select="@ImpSaldoInsoluto"/></xsl:call-template>
      </xsl:for-each>
    </xsl:for-each>
  </xsl:template>
</xsl:stylesheet>
