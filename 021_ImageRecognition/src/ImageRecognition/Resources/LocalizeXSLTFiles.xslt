<?xml version="1.0" encoding="utf-8"?>
<!-- Localizes a Picture Smart stylesheet before it is compiled: copies it unchanged but for each loc:text element,
     which becomes the catalogue's text for it (context "xslt"). -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
                xmlns:loc="urn:picturesmart-localize" xmlns:ext="urn:ext-describe">
  <xsl:template match="@*|node()">
    <xsl:copy>
      <xsl:apply-templates select="@*|node()"/>
    </xsl:copy>
  </xsl:template>

  <xsl:template match="loc:text">
    <xsl:value-of select="ext:LocalizeString(string(.), false())"/>
  </xsl:template>
</xsl:stylesheet>
