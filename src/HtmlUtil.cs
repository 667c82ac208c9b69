/*
 * Fetches web content over HTTP with WebClient: text pages by GET (optionally gzip-decoded) or by
 * form POST, raw bytes into a memory stream, and a version string read from an XML reply. Each
 * text method builds its own client with the same browser-style User-Agent and no proxy, disposes
 * it afterwards, and returns the empty string if anything throws. The version check returns null
 * instead. UrlEncode turns every byte of a string into a percent-escape.
 */
using System;
using System.Text;
using System.Net;
using System.IO;
using System.IO.Compression;

namespace HomeMedia_Main
{
    public class HtmlUtil
    {
        public static string GetPageContent(string url, Encoding encoding)
        {
            string pageContent = "";
            // 创建WebClient实例
            WebClient myWebClient = new WebClient();

            // A browser-style User-Agent is sent, and setting Proxy to null makes the request go
            // direct rather than through the system proxy.
            myWebClient.Headers.Add(HttpRequestHeader.UserAgent, "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; .NET CLR 1.0.3705;)");
            myWebClient.Proxy = null;
            Stream responseStream = null;
            StreamReader streamReader = null;
            try
            {
                //打开一个链接，可以返回一个数据流，这个数据流就是网页的内容
                responseStream = myWebClient.OpenRead(url);
                //创建StreamReader对象
                streamReader = new StreamReader(responseStream, encoding);
                //读取页面内容
                pageContent = streamReader.ReadToEnd();
            }
            catch
            {

            }
            finally
            {
                //关闭资源
                if (responseStream != null)
                {
                    // The stream and reader are closed in finally so they are released even after
                    // a failed read. A second Close on an already closed stream does nothing, so
                    // closing both is harmless.
                    responseStream.Close();
                }
                if (streamReader != null)
                {
                    streamReader.Close();
                }
                myWebClient.Dispose(); 
            }
            // Any exception leaves pageContent as the empty string, so callers cannot tell an
            // error from an empty page.
            return pageContent;
        }

        public static string GetPageContent(string url, string postParameter, Encoding encoding)
        {
            string pageContent = "";
            // 创建WebClient实例
            WebClient myWebClient = new WebClient();

            myWebClient.Headers.Add(HttpRequestHeader.UserAgent, "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; .NET CLR 1.0.3705;)");

            myWebClient.Proxy = null;
            // WebClient.Encoding both encodes postParameter into the request body and decodes the
            // reply text.
            myWebClient.Encoding = encoding;
            // The body is sent as given, so postParameter must already be in key=value&key=value
            // form with escaped values.
            myWebClient.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
            try
            {
                pageContent = myWebClient.UploadString(url, postParameter);
            }
            catch
            {

            }
            finally
            {
                //关闭资源
                myWebClient.Dispose();
            }
            return pageContent;
        }

        public static string GetPageContentUnGzipped(string url, Encoding encoding)
        {
            string pageContent = "";
            // 创建WebClient实例
            WebClient myWebClient = new WebClient();

            myWebClient.Headers.Add(HttpRequestHeader.UserAgent, "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; .NET CLR 1.0.3705;)");
            // Asking for gzip lets the server compress the reply. The check below decodes only
            // when the reply's Content-Encoding says gzip, so uncompressed replies are still read
            // directly.
            myWebClient.Headers.Add(HttpRequestHeader.AcceptEncoding, "gzip");
            myWebClient.Proxy = null;
            Stream responseStream = null;
            StreamReader streamReader = null;
            try
            {
                //打开一个链接，可以返回一个数据流，这个数据流就是网页的内容
                responseStream = myWebClient.OpenRead(url);
                if ("gzip".Equals(myWebClient.ResponseHeaders[HttpResponseHeader.ContentEncoding], StringComparison.OrdinalIgnoreCase))
                {
                    // responseStream now refers to the GZipStream. Closing it in finally also
                    // closes the wrapped network stream.
                    responseStream = new GZipStream(responseStream, CompressionMode.Decompress);
                }
                //创建StreamReader对象
                streamReader = new StreamReader(responseStream, encoding);
                //读取页面内容
                pageContent = streamReader.ReadToEnd();
            }
            catch
            {

            }
            finally
            {
                //关闭资源
                if (responseStream != null)
                {
                    responseStream.Close();
                }
                if (streamReader != null)
                {
                    streamReader.Close();
                }
                myWebClient.Dispose();
            }
            return pageContent;
        }

        public static MemoryStream DownloadCover(string source)
        {
            MemoryStream memoryStream = null;
            using (WebClient client = new WebClient())
            {
                // There is no catch here, so download failures reach the caller. The caller owns
                // the returned MemoryStream.
                byte[] data = client.DownloadData(source);
                memoryStream = new MemoryStream(data);
            }
            return memoryStream;
        }

        /// <summary>
        /// URL字符编码
        /// </summary>
        /// <param name="s"></param>
        /// <param name="encoding"></param>
        /// <returns></returns>
        public static String UrlEncode(String s, Encoding encoding)
        {
            // Null or empty input is returned unchanged.
            if (string.IsNullOrEmpty(s))
                return s;

            // BitConverter gives dash-separated hex pairs. For example, bytes 61 62 become
            // "61-62", which the loop turns into "%61%62". Every byte is escaped, letters and
            // digits included.
            String output = BitConverter.ToString(encoding.GetBytes(s));
            String[] outputs = output.Split('-');
            output = String.Empty;

            foreach (String o in outputs)
            {
                output = string.Format("{0}%{1}", output, o);
            }
            return output;
        }
        
        /// <summary>
        /// Get latest version;
        /// </summary>
        /// <returns></returns>
        public static string GetOnlineVersion()
        {
            // The current version from GlobalSettings is sent as a query parameter.
            string url = string.Format("http://www.syrotor.net/android/checkversion.php?ver={0}&p=hm", GlobalSettings.VERSION);
            System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
            System.Xml.XmlTextReader textReader = new System.Xml.XmlTextReader(url);
            // With no resolver, external DTDs or entities referenced by the reply are not fetched.
            textReader.XmlResolver = null;
            System.Xml.XmlReader reader = textReader;
            try
            {
                xmlDoc.Load(reader);
                if (xmlDoc.InnerXml == "")
                {
                    return null;
                }
                System.Xml.XmlNodeList nodeList = xmlDoc.GetElementsByTagName("strong");
                // The result is the inner XML of the first strong element that has any attribute.
                // If none has one, or loading throws, null is returned.
                foreach (System.Xml.XmlNode node in nodeList)
                {
                    if (node.Attributes.Count != 0)
                    {
                        return node.InnerXml;
                    }
                }
            }
            catch
            {

            }
            finally
            {
                // Closing the reader releases the HTTP response whether or not loading succeeded.
                reader.Close();
            }
            return null;
        }
        
    }
}
