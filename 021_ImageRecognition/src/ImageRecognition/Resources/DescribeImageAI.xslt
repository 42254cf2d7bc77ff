<?xml version="1.0" encoding="utf-8"?>
<!-- Turns the answer of /api/v10/AnalyzeImage into the results page: each Result (Markdown) under its title,
     the answer to the preliminary question, the chat hook and the picture. -->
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
        <xsl:for-each select="Result">
          <h2 class="{ext:ToLowerString(string(@title))}"><xsl:value-of select="@title"/></h2>
          <div><xsl:value-of select="ext:ConvertMarkdown(string(.))" disable-output-escaping="yes"/></div>
        </xsl:for-each>
        <xsl:for-each select="Answer">
          <h2><loc:text>Answer to your question</loc:text></h2>
          <p><xsl:value-of select="@question"/></p>
          <div><xsl:value-of select="ext:ConvertMarkdown(string(.))" disable-output-escaping="yes"/></div>
        </xsl:for-each>
        <xsl:if test="$multiservice != 1">
          <p><a id="more-results" href="#" data-script="{$script}"><loc:text>More results</loc:text></a></p>
        </xsl:if>
        <xsl:if test="$enablechat">
          <p id="chat" data-conversation="{$conversation}">
            <xsl:attribute name="data-service">
              <xsl:choose>
                <xsl:when test="$geminichat">gemini</xsl:when>
                <xsl:otherwise>default</xsl:otherwise>
              </xsl:choose>
            </xsl:attribute><loc:text>Ask a question about this picture</loc:text></p>
        </xsl:if>
        <img alt="" src="data:image/jpeg;base64,{$ourimage}"/>
        <xsl:if test="$debug = 1">
          <pre><xsl:copy-of select="."/></pre>
        </xsl:if>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
