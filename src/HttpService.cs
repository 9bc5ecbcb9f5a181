/*
 * Sends GET and POST requests to paths under GlobalData.URL through BestHTTP and turns each reply
 * into callbacks. Both methods hand their callbacks to dealResponse, which parses the body as a
 * ResultVO and passes data to success or the message to error, based on its success flag. final
 * runs once per completed request, before the others. A failure while building or sending goes
 * straight to error, without final.
 */
using BestHTTP;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;
using static LogUtil;

public class HttpService
{
    private static bool isRequesting = false;

    public static void get(string url, MapUtil mu, Success success = null, Error error = null, Final final = null)
    {
        try
        {
            string query = "";
            if (mu != null)
            {
                Dictionary<string, object> mp = mu.get();
                if (mp != null)
                {
                    foreach (var key in mp.Keys)
                    {
                        // Each pair is followed by '&' and only the value is escaped: {a:1, b:"x
                        // y"} gives "a=1&b=x%20y&".
                        query += key + "=" + Uri.EscapeDataString(mp[key].ToString()) + "&";
                    }
                }
            }
            UnityEngine.Debug.Log("HTTP GET请求: " + GlobalData.URL + url + "?" + query);
            UnityEngine.Debug.Log("请求参数: " + query);
            // The '?' is added even when query is empty.
            HTTPRequest request = new HTTPRequest(new Uri(GlobalData.URL + url+ "?" + query), HTTPMethods.Get, false, delegate (HTTPRequest req, HTTPResponse res)
            {
                dealResponse(req, res, success, error, final);
            });
            request.SetHeader("Content-Type", "application/json;charset=utf-8");
            request.Send();
        }catch(Exception ex)
        {
            UnityEngine.Debug.Log("type : " + ex.GetType());
            UnityEngine.Debug.LogError(ex);
            if (error != null)
            {
                error(ex.Message);
            }
        }
    }

    public static void post(string url, MapUtil mu, Success success = null, Error error = null, Final final = null)
    {
        try
        {
            // The whole parameter map becomes the JSON body. A null mu throws here, and the catch
            // reports it through error.
            string json = JsonConvert.SerializeObject(mu.get());
            UnityEngine.Debug.Log("HTTP POST请求:" + GlobalData.URL + url);
            UnityEngine.Debug.Log("请求参数: " + json);
            HTTPRequest request = new HTTPRequest(new Uri(GlobalData.URL + url), HTTPMethods.Post, false, delegate (HTTPRequest req, HTTPResponse res)
            {
                dealResponse(req, res, success, error, final);
            });
            request.SetHeader("Content-Type", "application/json;charset=utf-8");
            request.RawData = Encoding.UTF8.GetBytes(json);
            request.Send();
            return;
        }catch (Exception ex){
            UnityEngine.Debug.Log("type : " + ex.GetType());
            UnityEngine.Debug.LogError(ex);
            if (error != null)
            {
                error(ex.Message);
            }
            return;
        }

    }

    private static void dealResponse(HTTPRequest request, HTTPResponse response,
        Success success = null, Error error = null,Final final = null)
    {
        // final runs first, even when there is no response or the body cannot be parsed.
        if (final != null)
        {
            final();
        }
        // With no response object, a fixed no-response message goes to error.
        if (response == null)
        {
            if(error != null)
            {
                error("服务器无响应");
            }
            return;
        }
        UnityEngine.Debug.Log("返回状态码: " + response.StatusCode);
        UnityEngine.Debug.Log("返回结果: " + response.DataAsText);
        ResultVO resultVO = null;
        try
        {
            // A body that is not valid JSON is ignored here and handled below as a null result.
            resultVO = JsonConvert.DeserializeObject<ResultVO>(response.DataAsText);
        }
        catch (JsonException) { }
        if (resultVO == null)
        {
            if (error != null)
            {
                error("服务器返回出错：" + response.StatusCode + " " + response.Message);
            }
            return;
        }
        // At most one of success or error fires, chosen by resultVO.success.
        if (success != null && resultVO.success)
        {
            success(resultVO.data);
        }
        if (error != null && !resultVO.success)
        {

            error(resultVO.message);
        }
    }

    public delegate void Success(object data);

    public delegate void Error(string error);

    public delegate void Final();
}
