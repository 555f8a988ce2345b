/*
 * Turns the module and fun form values into a call, found by reflection, on a class in the
 * ComponentControls namespace of MelvoZa.Website.Core, and returns the text that method leaves in
 * its one-element output array. Resolved methods and the instances they run on are cached in
 * static tables shared by all requests, so one instance per module serves every later call. A
 * separate action forwards a form-encoded POST to a given URL and returns the response body.
 */
using MelvoZa.Website.ComponentControls;
using MelvoZa.Website;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;

namespace MelvoZa.WebApiServer.Controllers
{
	public class ComponentController : BaseController
	{
		/// <summary>
		/// Instances created on first use, keyed by module name and reused by all later requests.
		/// </summary>
		public static Hashtable Modules = new Hashtable();
		/// <summary>
		/// Resolved methods keyed by module and method name joined, e.g. "ComponentClient" +
		/// "GetEdoc2FolderInfo".
		/// </summary>
		public static Hashtable Methods = new Hashtable();
		/// <summary>
		/// Browser-style user agent string used by Agent.
		/// </summary>
		private static readonly string userAgen = "Mozilla/5.0 (Windows NT 6.1; WOW64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/36.0.1985.143 Safari/537.36";

        public ContentResult Index()
        {
            // 获取IP地址
            System.Net.IPAddress remoteClientIP = Request.HttpContext.Connection.RemoteIpAddress;
            var ret = new string[1];

            // Defaults apply when the form omits a value, so a bare request runs
            // ComponentClient.GetEdoc2FolderInfo.
            string module = PageHelper.GetFormValue("module", "ComponentClient");
            string fun = PageHelper.GetFormValue("fun", "GetEdoc2FolderInfo");

            try
            {
                # region 非法校验
                //对用获取输入参数进行简单校验
                string tmp = FilterRequest();
                if (!string.IsNullOrEmpty(tmp))
                {
                    throw new ArgumentException("非法字符串：" + tmp);
                }
                #endregion

                System.Reflection.MethodInfo m;
                object o;
                if (Methods.Contains(module + fun))
                {
                    m = Methods[module + fun] as System.Reflection.MethodInfo;
                    o = Modules[module];
                }
                else
                {
                    string tname = string.Format("MelvoZa.Website.ComponentControls.{0},MelvoZa.Website.Core", module);
                    Type t = Type.GetType(tname);
                    // Only an instance method, public or not, with exactly one string[] parameter
                    // qualifies; an unknown module leaves t null, so the call throws and ends in
                    // the catch like any other error.
                    m = t.GetMethod(fun, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, new Type[] { typeof(string[]) }, null);
                    if (m == null)
                    {
                        throw new ArgumentException("非法方法：" + fun);
                    }
                    o = Activator.CreateInstance(t);
                    // Only writers take the lock; both tables are written together so a cached
                    // method always has its instance.
                    lock (Methods)
                    {
                        Modules[module] = o;
                        Methods[module + fun] = m;
                    }
                }
                m.Invoke(o, new object[] { ret });

                return Content(ret[0]);
            }
            catch (Exception ex)
            {
                // Failures, including input rejected by FilterRequest, are returned as JSON built
                // by GetExceptionResult rather than as an HTTP error status.
                IDictionary dic = new Dictionary<string, object>();
                dic["Exception"] = ex;
                return Content(JsonConvert.SerializeObject(WebsiteUtility.GetExceptionResult(dic)));
            }

      
        }
        public ContentResult GetEdoc2FolderInfo()
        {
            ContentResult result = new ContentResult();
            result.Content = "aaaaa";
            return result;
        }

        /// <summary>
        /// Posts data as form-urlencoded content to url and blocks for the reply; the body is
        /// returned only for a success status, and any other status or exception yields an empty
        /// string. Gzip responses are decompressed and buffering is capped at 256000 bytes.
        /// </summary>
        [HttpGet]
        public  string Agent(string url, string data)
        {
            var client = new HttpClient(new HttpClientHandler() { AutomaticDecompression = System.Net.DecompressionMethods.GZip });
            HttpResponseMessage response = null;

            try
            {
                client.MaxResponseContentBufferSize = 256000;
                client.DefaultRequestHeaders.Add("user-agent", userAgen);
                client.CancelPendingRequests();
                client.DefaultRequestHeaders.Clear();
                HttpContent httpContent = new StringContent(data);

                httpContent.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                var task11 = client.PostAsync(url, httpContent);
                task11.Wait();
                response = task11.Result;
                if (response.IsSuccessStatusCode)
                {
                    
                    var task = response.Content.ReadAsStreamAsync();
                    task.Wait();     // 阻塞进程等待异步操作执行完成
                                     // 获取响应过来的Stream对象，预备用来读取数据
                    System.IO.Stream s = task.Result;
                    // 用于读取流的读取器
                    System.IO.StreamReader sr = new System.IO.StreamReader(s);
                    string retstr = sr.ReadToEnd();
                    return retstr;
                   
                }
                return string.Empty;
            }
            catch (Exception)
            {
                return string.Empty;
            }
            finally
            {
                if (response != null)
                    response.Dispose();
                if (client != null)
                    client.Dispose();
            }
        }
    }
}
