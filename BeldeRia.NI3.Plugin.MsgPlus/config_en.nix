<?xml version="1.0" encoding="iso-8859-1"?>
<NewsInterceptorXML version="3.0">
  <commands>
    <category tab="1">
      <name>Plugin</name>
    </category>
    <feed tab="1">
      <title>Debian news</title>
      <url>http://www.debian.org/News/news</url>
      <category>Plugin</category>
      <siteUrl>http://www.debian.org/</siteUrl>
    </feed>
    <feed tab="1">
      <title>GNOME planet</title>
      <url>http://planet.gnome.org/rss20.xml</url>
      <category>Plugin</category>
      <siteUrl>http://planet.gnome.org/</siteUrl>
    </feed>
  </commands>
</NewsInterceptorXML>
