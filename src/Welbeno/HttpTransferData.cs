/*
 * Sends text over HTTP and downloads files, with one proxy and one timeout shared by each
 * instance. SetProxy or SetAutoProxy fills _proxy, and CreateRequest and CreateClient read it each
 * time they build a request or WebClient, so a proxy set later affects only later calls.
 * HttpPostRaw and HttpGetRaw build an HttpWebRequest through CreateRequest and read the reply
 * through ReadResponse. The download methods use WebClient instead, and Timeout does not apply to
 * them. Failures are logged and returned as "" or false rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace Welbeno
{
    /// <summary>
    /// HTTP 收发：POST/GET 文本、超时、代理、文件下载
    /// </summary>
    public class HttpTransferData
    {
        /// <summary>
        /// Null until SetProxy runs; while null, requests and clients keep their default proxy
        /// setting.
        /// </summary>
        private WebProxy _proxy;

        /// <summary>
        /// Milliseconds given to HttpWebRequest.Timeout, so 30000 is 30 seconds; CreateClient does
        /// not read it.
        /// </summary>
        public int Timeout { get; set; } = 30000;

        public string ProxyURL { get; private set; }

        /// <summary>
        /// Port kept as text, e.g. 8080 is stored as "8080".
        /// </summary>
        public string ProxUrlPort { get; private set; }

        public string AutoProxyURL { get; private set; }

        public void SetProxy(string ip, int port)
        {
            ProxyURL = ip;
            ProxUrlPort = port.ToString();
            // Replaces any earlier proxy for every request or client created after this call.
            _proxy = new WebProxy(ip, port);
        }

        /// <summary>
        /// 使用从网络获取的代理
        /// </summary>
        public void SetAutoProxy(string ip, int port)
        {
            // Records host and port joined by a colon, e.g. "proxyhost" and 8080 give
            // "proxyhost:8080", then applies them like any manual proxy.
            AutoProxyURL = ip + ":" + port;
            SetProxy(ip, port);
        }

        /// <summary>
        /// POST 文本并返回应答文本，交互失败时返回 ""
        /// </summary>
        public string HttpPostRaw(string url, string body, Dictionary<string, string> headers, bool keepAlive)
        {
            try
            {
                HttpWebRequest request = CreateRequest(url);
                request.Method = "POST";
                // The content type is always JSON in UTF-8, matching the UTF-8 encoding of the
                // body below.
                request.ContentType = "application/json;charset=utf-8";
                request.KeepAlive = keepAlive;
                if (headers != null)
                {
                    foreach (var header in headers)
                    {
                        // The indexer overwrites a header of the same name; HttpWebRequest throws
                        // ArgumentException for restricted headers such as Content-Type, which
                        // ends in the catch below and returns "".
                        request.Headers[header.Key] = header.Value;
                    }
                }
                // A null body makes GetBytes throw, so the call returns "" without sending
                // anything.
                byte[] data = Encoding.UTF8.GetBytes(body);
                // The body must be written and the stream closed before GetResponse, or the
                // request is not complete.
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                }
                // GetResponse throws WebException for error status codes, so an error reply also
                // gives "" rather than its text.
                return ReadResponse(request);
            }
            catch (Exception ex)
            {
                LogFileHelper.LogHelper.WriteLog("HttpPostRaw " + url, ex);
                return "";
            }
        }

        public string HttpGetRaw(string url)
        {
            try
            {
                HttpWebRequest request = CreateRequest(url);
                request.Method = "GET";
                return ReadResponse(request);
            }
            catch (Exception ex)
            {
                LogFileHelper.LogHelper.WriteLog("HttpGetRaw " + url, ex);
                return "";
            }
        }

        public bool DownFile(string url, string savePath)
        {
            try
            {
                // WebClient.DownloadFile blocks until the file is written; Timeout does not limit
                // it.
                using (WebClient client = CreateClient())
                {
                    client.DownloadFile(url, savePath);
                }
                return true;
            }
            catch (Exception ex)
            {
                LogFileHelper.LogHelper.WriteLog("DownFile " + url, ex);
                return false;
            }
        }

        /// <summary>
        /// 异步下载；完成时回调 (是否成功, 保存路径, 错误信息)
        /// </summary>
        public bool DownFileAsync(string url, string savePath, Action<DownloadProgressChangedEventArgs> progressChanged, Action<bool, string, string> completed)
        {
            try
            {
                // Not in a using block, because the client must outlive this method; the completed
                // handler disposes it.
                WebClient client = CreateClient();
                if (progressChanged != null)
                {
                    client.DownloadProgressChanged += (s, e) => progressChanged(e);
                }
                client.DownloadFileCompleted += (s, e) =>
                {
                    client.Dispose();
                    // Counts as success only with no error and no cancellation.
                    bool ok = e.Error == null && !e.Cancelled;
                    // Removes a partly written file so the save path never holds an incomplete
                    // download after a failure.
                    if (!ok && File.Exists(savePath))
                    {
                        File.Delete(savePath);
                    }
                    if (completed != null)
                    {
                        // A cancellation with no error reports false and an empty message.
                        completed(ok, savePath, e.Error == null ? "" : e.Error.Message);
                    }
                };
                // new Uri throws for a relative or malformed URL, which returns false; true means
                // only that the download started.
                client.DownloadFileAsync(new Uri(url), savePath);
                return true;
            }
            catch (Exception ex)
            {
                LogFileHelper.LogHelper.WriteLog("DownFileAsync " + url, ex);
                return false;
            }
        }

        private HttpWebRequest CreateRequest(string url)
        {
            // The cast throws InvalidCastException for schemes that do not give an HttpWebRequest,
            // and callers catch it.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Timeout = Timeout;
            if (_proxy != null)
            {
                request.Proxy = _proxy;
            }
            return request;
        }

        private WebClient CreateClient()
        {
            WebClient client = new WebClient();
            if (_proxy != null)
            {
                client.Proxy = _proxy;
            }
            return client;
        }

        private static string ReadResponse(HttpWebRequest request)
        {
            using (WebResponse response = request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
