<?xml version="1.0" encoding="UTF-8"?>
<!-- The view of every report page: a Raw document written by ReportModule or a correlation. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
<xsl:output method="html" encoding="UTF-8"/>
<xsl:template match="/Raw">
<html>
<head><title><xsl:value-of select="title"/></title></head>
<body style="font-family: verdana, helvetica; font-size: 10pt">
<h2><xsl:value-of select="title"/></h2>
<table border="0" cellpadding="2">
<xsl:if test="description"><tr><td valign="top"><b>Description</b></td><td><pre><xsl:value-of select="description"/></pre></td></tr></xsl:if>
<xsl:for-each select="commands/command"><tr><td><b>Command</b></td><td><xsl:value-of select="."/></td></tr></xsl:for-each>
<xsl:if test="company"><tr><td><b>Company</b></td><td><xsl:value-of select="company"/></td></tr></xsl:if>
<xsl:if test="link != ''"><tr><td><b>Link</b></td><td><a href="{link}" target="_blank"><xsl:value-of select="link"/></a></td></tr></xsl:if>
<xsl:if test="START_TIME"><tr><td><b>Start Time</b></td><td><xsl:value-of select="START_TIME"/></td></tr></xsl:if>
<xsl:if test="END_TIME"><tr><td><b>End Time</b></td><td><xsl:value-of select="END_TIME"/></td></tr></xsl:if>
<xsl:if test="hash"><tr><td><b>Hash</b></td><td><xsl:value-of select="hash"/></td></tr></xsl:if>
</table>
<xsl:if test="error != ''"><h3>Error</h3><pre><xsl:value-of select="error"/></pre></xsl:if>
<xsl:for-each select="file"><p>File: <a href="{location}"><xsl:value-of select="name"/></a></p></xsl:for-each>
<xsl:for-each select="//image"><p><img src="{.}"/></p></xsl:for-each>
<xsl:choose>
<xsl:when test="starts-with(content, '&lt;table&gt;')"><xsl:value-of select="content" disable-output-escaping="yes"/></xsl:when>
<xsl:otherwise><pre><xsl:value-of select="content"/></pre></xsl:otherwise>
</xsl:choose>
</body>
</html>
</xsl:template>
</xsl:stylesheet>
