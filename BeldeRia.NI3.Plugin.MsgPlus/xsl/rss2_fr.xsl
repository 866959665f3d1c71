<?xml version="1.0" encoding="iso-8859-1"?>
<!-- Turns the RSS 2.0 of the plug-in's news (Logic.GenerateAllNewsToRSS2) into the news page. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="iso-8859-1" />
  <xsl:template match="/">
    <html>
      <head><title>Dernières nouvelles</title></head>
      <body>
        <h1>Dernières nouvelles</h1>
        <xsl:for-each select="rss/channel/item">
          <div class="news">
            <h2><a href="{link}"><xsl:value-of select="title" /></a></h2>
            <p class="date">Reçue le <xsl:value-of select="normalize-space(pubDate)" /></p>
            <div class="description"><xsl:value-of select="description" disable-output-escaping="yes" /></div>
          </div>
        </xsl:for-each>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
