<?xml version="1.0" encoding="utf-8"?>
<!-- The HTML view of a multiple form (031's FormView), over the <rows> document that 049's FormXmlDefaultView renders:
     a <HeaderTitle> per column (@value its title), then a <row> per record (@id, 0 for the new row) holding a <column>
     per field with its <Item>. A row's inputs are named <field name>_<row id>, as 049's HtmlFormDataReader reads them
     back; the fields themselves are drawn by AddForm.xslt's Item template. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:import href="AddForm.xslt" />
  <xsl:output method="html" />

  <xsl:template match="/rows">
    <table class="multipleForm" dir="{@Dir}">
      <tr>
        <xsl:for-each select="HeaderTitle">
          <th style="{@style}"><xsl:value-of select="@value" /></th>
        </xsl:for-each>
      </tr>
      <xsl:for-each select="row">
        <xsl:variable name="row" select="@id" />
        <tr id="row_{$row}">
          <xsl:for-each select="column">
            <td>
              <xsl:apply-templates select="Item">
                <xsl:with-param name="name" select="concat(Item/@id, '_', $row)" />
              </xsl:apply-templates>
            </td>
          </xsl:for-each>
        </tr>
      </xsl:for-each>
    </table>
  </xsl:template>
</xsl:stylesheet>
