<?xml version="1.0" encoding="utf-8"?>
<!-- Stands in for the phone SDK's build step: from a view's XAML, the x:Class partial class with
     a field for each x:Name and the InitializeComponent that loads the XAML and finds them. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
    xmlns:x="http://schemas.microsoft.com/winfx/2006/xaml">
  <xsl:output method="text"/>
  <xsl:template match="/*">
    <xsl:variable name="namespace" select="substring-before(@x:Class, '.')"/>
    <xsl:variable name="class" select="substring-after(@x:Class, '.')"/>// &lt;auto-generated/&gt; by the phone stand-in's build step from <xsl:value-of select="$class"/>.xaml
using System;
using System.Windows;
using System.Windows.Controls;

namespace <xsl:value-of select="$namespace"/> {
    public partial class <xsl:value-of select="$class"/> {
<xsl:for-each select="//*[@x:Name]">        internal <xsl:value-of select="concat(local-name(), ' ', @x:Name)"/>;
</xsl:for-each>
        public void InitializeComponent() {
            Application.LoadComponent(this, new Uri("/<xsl:value-of select="$namespace"/>;component/<xsl:value-of select="$class"/>.xaml", UriKind.Relative));
<xsl:for-each select="//*[@x:Name]"><xsl:value-of select="concat('            ', @x:Name)"/> = FindName("<xsl:value-of select="@x:Name"/>") as <xsl:value-of select="local-name()"/>;
</xsl:for-each>        }
    }
}
</xsl:template>
</xsl:stylesheet>
