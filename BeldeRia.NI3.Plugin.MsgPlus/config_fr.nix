<?xml version="1.0" encoding="iso-8859-1"?>
<NewsInterceptorXML version="3.0">
  <commands>
    <category tab="1">
      <name>Plugin</name>
    </category>
    <feed tab="1">
      <title>LinuxFr.org</title>
      <url>http://linuxfr.org/news.atom</url>
      <category>Plugin</category>
      <siteUrl>http://linuxfr.org/</siteUrl>
    </feed>
    <feed tab="1">
      <title>Debian news</title>
      <url>http://www.debian.org/News/news</url>
      <category>Plugin</category>
      <siteUrl>http://www.debian.org/</siteUrl>
    </feed>
  </commands>
</NewsInterceptorXML>
