<?xml version="1.0" encoding="utf-8"?>
<!-- The body of the e-mails the e-mail sender thread sends (messageXsltFolder/<culture>/MessageBody.xslt), over the
     <message> document it builds: the date, delegate and delegator attributes, the subject, the body (HTML, in CDATA),
     the action link, the hyperlink, the recipient and the one-click commands. "::HTML Content::" is where the sender
     puts the page that the message's hyperlink names after its first ';'. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8" />
  <xsl:template match="/message">
    <html>
      <body>
        <p>Dear <xsl:value-of select="recipientName" />,</p>
        <xsl:if test="string(@delegator)">
          <p>You receive this message on behalf of <xsl:value-of select="@delegator" />.</p>
        </xsl:if>
        <div><xsl:value-of select="body" disable-output-escaping="yes" /></div>
        <div>::HTML Content::</div>
        <xsl:if test="string(actionUrl)">
          <p><a href="{actionUrl}">Open the task</a></p>
        </xsl:if>
        <xsl:if test="string(hyperlink)">
          <p><a href="{hyperlink}"><xsl:value-of select="workflowName" /></a></p>
        </xsl:if>
        <xsl:if test="commands/command">
          <p>
            <xsl:for-each select="commands/command">
              <a href="{link}" title="{description}"><xsl:value-of select="alias" /></a>
              <xsl:text> </xsl:text>
            </xsl:for-each>
          </p>
        </xsl:if>
        <p><xsl:value-of select="@date" /></p>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
