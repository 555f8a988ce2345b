/*
 * Test endpoints under api/values and a sample DTO for checking JSON property naming. The first
 * Get returns client and server addresses. The Get with an id returns thread-pool, process-thread
 * and processor counts along with a sample MyUserInfo. Post, Put and Delete accept their input and
 * do nothing.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;
using System.Text.Json.Serialization;
using System.ComponentModel;
using MelvoZa.Website;
using MelvoZa.Swagger.Extensions;
using MelvoZa.Dto;

namespace MelvoZa.WebApiServer.Controllers
{

    /// <summary>
    /// Carries both System.Text.Json and Newtonsoft naming attributes. Account becomes "account"
    /// only under System.Text.Json, and Name becomes "NAME" only under Newtonsoft, depending on
    /// which serializer Json() uses.
    /// </summary>
    public class MyUserInfo
    {
        [JsonPropertyName("account")]
        [DefaultValue(null)]
        public string Account { get; set; }

        [Newtonsoft.Json.JsonProperty("NAME")]
        [DefaultValue(null)]
        public string Name { get; set; }


        /// <summary>
        /// Has no naming attribute, so its JSON name comes from the serializer's default policy.
        /// </summary>
        public string ID { get; set; }
    }
    /// <summary>
    /// 测试控制器
    /// </summary>
    [Route("api/[controller]")]
    [HiddenApi]
    public class ValuesController : Controller
    {

        /// <summary>
        /// 测试查询
        /// </summary>
        /// <returns></returns>
        /// <response code="200">XML:A</response>
        [HttpGet]
        public IEnumerable<string> Get()
        {
            // Two fixed strings, then the client address from WebsiteUtility.UserHostAddress, then
            // the server-side local IP of this connection.
            return new string[] { "value1", "value2", WebsiteUtility.UserHostAddress, HttpContext.Connection.LocalIpAddress.ToString() };
        }

        /// <summary>
        /// 测试查询
        /// </summary>
        /// <returns></returns>
        /// <response code="200">XML:B</response>
        [HttpGet("{id}")]

        public JsonResult Get(int id)
        {
            MyUserInfo my = new MyUserInfo()
            {
                Account = "Account：JsonPropertyName(account)",
                Name = "Name：JsonProperty(NAME)",
                ID = Guid.NewGuid().ToString()
            };
            // These are available counts, not maximums; the threads in use are the maximum minus
            // these.
            ThreadPool.GetAvailableThreads(out int WorkerThreads, out int CompletionPortThreads);//获取可用的辅助线程数

            // Counts every thread in the process, not just thread-pool threads.
            int pssz = Process.GetCurrentProcess().Threads.Count;

            int pjClin = System.Environment.ProcessorCount;
            // The anonymous object takes its JSON names from the variable names, for example
            // pjClin for the processor count and pssz for the thread count.
            return Json(new { WorkerThreads, CompletionPortThreads, pjClin,pssz, my });


        }


        /// <summary>
        /// 测试新增
        /// </summary>
        /// <returns></returns>

        [HttpPost]
        public void Post([FromBody] string value)
        {
        }

        /// <summary>
        /// 测试修改
        /// </summary>
        /// <returns></returns>

        [HttpPut("{id}")]
        public void Put(int id, [FromBody] string value)
        {
        }

        /// <summary>
        /// 测试删除
        /// </summary>
        /// <returns></returns>

        [HttpDelete("{id}")]
        public void Delete(int id)
        {
        }


    }
}
