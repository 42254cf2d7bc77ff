<?xml version="1.0" encoding="utf-8"?>
<!-- Turns the answer of /api/v9/AnalyzeImage (legacy) into the results page: the caption with its confidence,
     the tags, the picture and the service's logo. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
                xmlns:loc="urn:picturesmart-localize" xmlns:ext="urn:ext-describe" exclude-result-prefixes="loc ext">
  <xsl:output method="html" indent="yes"/>
  <xsl:param name="multiservice" select="0"/>
  <xsl:param name="ourimage" select="''"/>
  <xsl:param name="script" select="''"/>
  <xsl:param name="language" select="''"/>
  <xsl:param name="msftlogo" select="''"/>
  <xsl:param name="enablechat" select="false()"/>
  <xsl:param name="geminichat" select="false()"/>
  <xsl:param name="conversation" select="''"/>
  <xsl:param name="additionalinfolabel" select="''"/>
  <xsl:param name="additionalinfo" select="''"/>
  <xsl:param name="debug" select="0"/>

  <xsl:template match="/AnalyzeImageResult">
    <html lang="{$language}">
      <head>
        <meta http-equiv="X-UA-Compatible" content="IE=edge"/>
        <link rel="stylesheet" type="text/css" href="https://jawslocal/PictureSmart.css"/>
      </head>
      <body id="block-body">
        <h1><loc:text>Picture Smart results</loc:text></h1>
        <xsl:if test="$additionalinfo != ''">
          <h2><xsl:value-of select="$additionalinfolabel"/></h2>
          <p><xsl:value-of select="$additionalinfo" disable-output-escaping="yes"/></p>
        </xsl:if>
        <xsl:for-each select="Caption">
          <h2><loc:text>Caption</loc:text></h2>
          <p><xsl:value-of select="ext:CleanupString(string(.))" disable-output-escaping="yes"/> (<loc:text>confidence</loc:text>&#160;<xsl:value-of
            select="format-number(@confidence * 100, '0')"/>%)</p>
        </xsl:for-each>
        <xsl:if test="Tags/Tag">
          <h2><loc:text>Tags</loc:text></h2>
          <ul>
            <xsl:for-each select="Tags/Tag">
              <li><xsl:value-of select="ext:ToLowerString(string(.))"/></li>
            </xsl:for-each>
          </ul>
        </xsl:if>
        <xsl:if test="$multiservice != 1">
          <p><a id="more-results" href="#" data-script="{$script}"><loc:text>More results</loc:text></a></p>
        </xsl:if>
        <img alt="" src="data:image/jpeg;base64,{$ourimage}"/>
        <p><img alt="Microsoft" src="data:image/png;base64,{$msftlogo}"/></p>
        <xsl:if test="$debug = 1">
          <pre><xsl:copy-of select="."/></pre>
        </xsl:if>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
