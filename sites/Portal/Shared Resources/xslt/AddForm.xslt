<?xml version="1.0" encoding="utf-8"?>
<!-- The HTML view of a single form (031's FormView), over the <Page> document that 049's FormXmlDefaultView renders:
     a <control> per field (its position in @style) holding an <Item> (@id the field's name, @type its field type id,
     @value, @text, @disabled, <subItem> choices of a list), and the <PermCode Code> of the user's access (below 2 is
     read only). Inputs are named as 049's HtmlFormDataReader reads them back: the field's name, list text under
     textbox<name>. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" />
  <xsl:param name="imageUrl" />
  <xsl:variable name="readOnly" select="number(/*/PermCode/@Code) &lt; 2" />

  <xsl:template match="/Page">
    <div class="form" dir="{@Dir}" style="position:relative;">
      <xsl:for-each select="control">
        <div style="{@style}">
          <xsl:apply-templates select="Item">
            <xsl:with-param name="name" select="Item/@id" />
          </xsl:apply-templates>
        </div>
      </xsl:for-each>
    </div>
  </xsl:template>

  <!-- One field; name is the name its input is posted under. -->
  <xsl:template match="Item">
    <xsl:param name="name" />
    <xsl:variable name="disabled" select="@disabled = 'True' or $readOnly" />
    <xsl:choose>
      <!-- label, horizontal line, rectangle, image -->
      <xsl:when test="@type = '0b852f18-44b9-4378-b5fb-2bdcd912bcb7' or @type = '492c327a-d350-486a-9cab-f5d69243afe5'
                      or @type = '6fc075e4-3a70-4266-8520-336635c8d95e' or @type = '9f01bd93-6685-4022-8583-c2b48c518c47'">
        <span id="{@id}" class="{@class}" style="{@style}" title="{@title}"><xsl:value-of select="@value" /></span>
      </xsl:when>
      <!-- button -->
      <xsl:when test="@type = 'b4d0488d-e0ff-4d72-b935-c42d2a733973'">
        <input type="button" id="{@id}" class="{@class}" style="{@style}" value="{@value}" tabindex="{@tabindex}" />
      </xsl:when>
      <!-- check box -->
      <xsl:when test="@type = 'ad2d7436-0c04-45a5-aa97-fef42c152052'">
        <input type="checkbox" id="{$name}" name="{$name}" class="{@class}" title="{@title}" tabindex="{@tabindex}">
          <xsl:if test="@value = 'True'"><xsl:attribute name="checked">checked</xsl:attribute></xsl:if>
          <xsl:if test="$disabled"><xsl:attribute name="disabled">disabled</xsl:attribute></xsl:if>
        </input>
      </xsl:when>
      <!-- list -->
      <xsl:when test="subItem">
        <select id="{$name}" name="{$name}" class="{@class}" style="{@style}" title="{@title}" tabindex="{@tabindex}">
          <xsl:if test="$disabled"><xsl:attribute name="disabled">disabled</xsl:attribute></xsl:if>
          <xsl:for-each select="subItem">
            <option value="{@value}">
              <xsl:if test="@selected = '1'"><xsl:attribute name="selected">selected</xsl:attribute></xsl:if>
              <xsl:value-of select="@text" />
            </option>
          </xsl:for-each>
        </select>
        <input type="hidden" name="textbox{$name}" value="{@text}" />
      </xsl:when>
      <xsl:otherwise>
        <input type="text" id="{$name}" name="{$name}" class="{@class}" style="{@style}" title="{@title}" value="{@value}" tabindex="{@tabindex}">
          <xsl:if test="$disabled"><xsl:attribute name="disabled">disabled</xsl:attribute></xsl:if>
        </input>
      </xsl:otherwise>
    </xsl:choose>
  </xsl:template>
</xsl:stylesheet>
