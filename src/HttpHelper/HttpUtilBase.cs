/*
 * Sends JSON requests through a single shared Welbeno.HttpTransferData instance and exposes its
 * timeout, proxy and file download settings to derived classes. RequestKey posts a JObject as
 * plain JSON with no headers. RequestBase AES-encrypts the JSON with the key from GetKey, wraps it
 * together with the session id, and posts it with the headers collected by AddHeader and
 * RemoveHeader. A subclass must override GetKey before RequestBase can be used.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net;
using System.Runtime.CompilerServices;

namespace GlobalParams.HttpHelper
{
  public abstract class HttpUtilBase
  {
    protected string _token;
    protected string _openId;
    protected string _indexId;
    protected string _key;
    /// <summary>
    /// Starts as an empty string, so RequestBase sends "sessionId": "" rather than null until a
    /// derived class assigns it.
    /// </summary>
    protected string _sessionId;
    /// <summary>
    /// Shared header set that only RequestBase sends; RequestKey passes null in its place.
    /// </summary>
    protected Dictionary<string, string> dicHeader;
    private readonly Welbeno.HttpTransferData httpTransferData;
    /// <summary>   
    /// 构造函数   
    /// </summary>   
    [MethodImpl(MethodImplOptions.NoInlining)]
    public HttpUtilBase()
    {
      _openId = "";
      _indexId = "";
      _token = "";
      _key = "";
      _sessionId = "";
      httpTransferData = new Welbeno.HttpTransferData();
      dicHeader = new Dictionary<string, string>();
    }

    /// <summary>   
    /// 抽象的httpBase    
    /// </summary>   
    protected Welbeno.HttpTransferData HttpBase
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return httpTransferData; }
    }

    /// <summary>   
    /// 设置访问的超时时间   
    /// </summary>   
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetTimeout(int httpWebRequestTimeout)
    {
      HttpBase.Timeout = httpWebRequestTimeout;
    }

    /// <summary>   
    /// 返回当前使用的代理地址，如果成功从网络代理获取地址时   
    /// </summary>   
    public string ProxyURL
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return HttpBase.ProxyURL; }
    }

    /// <summary>   
    /// 返回网络代理的地址，如果成功从网络代理获取地址时   
    /// </summary>   
    public string AutoProxyURL
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return HttpBase.AutoProxyURL; }
    }

    /// <summary>   
    /// 返回当前使用的代理的端口地址，如果成功获取时   
    /// </summary>   
    public string ProxUrlPort
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return HttpBase.ProxUrlPort; }
    }

    /// <summary>   
    /// 设置代理服务器 IP及端口   
    /// </summary>   
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetProxy(string ip, int port)
    {
      HttpBase.SetProxy(ip, port);
    }

    /// <summary>   
    /// 设置从网络获取的代理服务器 IP及端口   
    /// </summary>   
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetAutoProxy(string ip, int port)
    {
      HttpBase.SetAutoProxy(ip, port);
    }

    /// <summary>   
    /// 下载文件 
    /// </summary>   
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool DownFile(string url, string savePath)
    {
      return HttpBase.DownFile(url, savePath);
    }

    /// <summary>   
    /// 下载文件 
    /// </summary>   
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool DownFileAsync(string url, string savePath, Action<DownloadProgressChangedEventArgs> DownloadProgressChanged, Action<bool, string, string> DownloadFileCompleted)
    {
      return HttpBase.DownFileAsync(url, savePath, DownloadProgressChanged, DownloadFileCompleted);
    }

    /// <summary>   
    /// 添加或修改头部
    /// </summary>   
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected void AddHeader(string key, string value)
    {
      // Updates an existing key instead of calling Add, because Add would throw ArgumentException
      // on a duplicate key.
      if (dicHeader.ContainsKey(key))
      {
        dicHeader[key] = value;
      }
      else
      {
        dicHeader.Add(key, value);
      }
    }

    /// <summary>   
    /// 删除头部
    /// </summary>   
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected void RemoveHeader(string key)
    {
      dicHeader.Remove(key);
    }

    /// <summary>   
    /// 发送未加密的请求 
    /// </summary>   
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected string RequestKey(string url, JObject _jobject)
    {
      // The JSON is sent unencrypted, with no headers and the last flag fixed to true.
      return HttpBase.HttpPostRaw(url, JsonConvert.SerializeObject(_jobject), null, true);
    }

    /// <summary>   
    /// 获取请求并返回请求返回的json   
    /// </summary>   
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected string RequestBase(string url, JObject _jobject)
    {
      var data = JsonConvert.SerializeObject(_jobject);

      // GetKey is called here and again on the next line. With the base implementation this throws
      // NotImplementedException, and a blank override returns "" without sending any request.
      if (!string.IsNullOrWhiteSpace(GetKey()))
      {
        data = Welbeno.EncryptHelper.AESEncrypt(data, GetKey());
        // The request body becomes {"sessionId": _sessionId, "data": encrypted JSON}, so only the
        // payload is encrypted.
        var recData = new JObject
        {
          new JProperty("sessionId", _sessionId),
          new JProperty("data", data)
        };
        // The last argument is false only when url equals the key returned by a newly created
        // context; for every other url it is true.
        return HttpBase.HttpPostRaw(url, JsonConvert.SerializeObject(recData), dicHeader, url != ContextFactory.CreateNewContext().GetContextKey());
      }
      else
      {
        return "";
      }
    }

    /// <summary>   
    /// 抽象获取basekey  
    /// </summary>   
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected virtual string GetKey()
    {
      // Derived classes must override this and supply the AES key used by RequestBase.
      throw new NotImplementedException("no use key");
    }
  }
}
