/*
 * Runs a method named in the posted form on a class in the MelvoZa.Website.Core assembly, found by
 * reflection, and returns the dictionary that method fills as JSON or XML. The form fields give
 * the namespace, class, method and output type. The found MethodInfo and one instance per class
 * are cached in two static dictionaries that all requests share, under one lock. When info logging
 * is on and a rule matches the method name, the arguments, timing and final text go to log
 * analysis. Any exception becomes the response body as message plus stack trace.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using MelvoZa.LogAnalysis;
using MelvoZa.Website;
using log4net;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;


namespace MelvoZa.WebApiServer.Controllers
{
    public class SdkServiceController : Controller
    {
        /// <summary>
        /// Keyed by "namespace.class.method". This class only adds entries, so each distinct method
        /// that resolves stays cached for the life of the process.
        /// </summary>
        private static IDictionary<string, MethodInfo> staticMethodDict = new Dictionary<string, MethodInfo>();
        /// <summary>
        /// Keyed by "namespace.class". Holds one instance per class, which every later request for
        /// that class reuses.
        /// </summary>
        private static IDictionary<string, object> staticClassDict = new Dictionary<string, object>();

        public ContentResult InvokeApi()
        {
            string outputType = (string)this.Request.Form["outputType"];
            string namespaceName = (string)this.Request.Form["namespaceName"];
            string className = (string)this.Request.Form["className"];
            string methodName = (string)this.Request.Form["methodName"];
            string fullClassName = namespaceName + "." + className;
            string fullMethodName = fullClassName + "." + methodName;

            Dictionary<string, object> resultDic = new Dictionary<string, object>();

            try
            {
                object handleClassObj;
                MethodInfo methodInfo;
                // Both dictionaries are read and written under this one lock. Both keys are
                // checked because a class may already be cached from a call to another of its
                // methods.
                lock (staticMethodDict)
                {
                if (staticMethodDict.ContainsKey(fullMethodName) && staticClassDict.ContainsKey(fullClassName))
                {
                    methodInfo = staticMethodDict[fullMethodName];
                    handleClassObj = staticClassDict[fullClassName];
                }
                else
                {
                    // Builds an assembly-qualified name so Type.GetType looks in that assembly;
                    // namespaceName "A.B" and className "C" give "A.B.C,MelvoZa.Website.Core".
                    string fullyClassName = string.Format("{0},{1}", fullClassName, "MelvoZa.Website.Core");
                    Type type = Type.GetType(fullyClassName);

                    // 得到函数的方法
                    methodInfo = type.GetMethod(methodName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(Dictionary<string, object>) }, null);

                    // Activator.CreateInstance needs a parameterless constructor on the target
                    // class.
                    handleClassObj = Activator.CreateInstance(type);

                    // Indexer assignment, not Add, because the class key may already exist; in
                    // that case the new instance replaces the cached one.
                    staticMethodDict[fullMethodName] = methodInfo;
                    staticClassDict[fullClassName] = handleClassObj;
                }
                }

                // Stays null unless logging is enabled and the rule matches; the block after the
                // call checks for this.
                LogAnalysisMessageModel model = null;
                if (LogAnalysisHelper.IsInfoEnabled())
                {
                    // Errors while building the log record are swallowed so they cannot stop the
                    // call.
                    try
                    {
                        PatternInterceptModuleEnum module = PatternInterceptModuleEnum.WebApiClient;
                        var methodName1 = fullMethodName;
                        if (LogAnalysisHelper.CheckRule(module, methodName1))
                        {
                            model = new LogAnalysisMessageModel();
                            model.InterceptModuleId = module;
                            model.MethodName = methodName1;
                            model.MethodArgs = PageHelper.getFormParam();
                            model.CallStartTime = DateTime.Now;
                        }

                    }
                    catch { }
                }

                // 调用方法
                methodInfo.Invoke(handleClassObj, new object[] { resultDic });

                // The target method must take a single Dictionary<string, object> and write its
                // output into resultDic; what it returns is not used.
                string result = string.Empty;

                // Keeps null entries and writes dates as ISO 8601 in local time.
                JsonSerializerSettings settings = new JsonSerializerSettings();
                settings.NullValueHandling = NullValueHandling.Include;
                settings.DateFormatHandling = DateFormatHandling.IsoDateFormat;
                settings.DateTimeZoneHandling = DateTimeZoneHandling.Local;

                string jsonStr = JsonConvert.SerializeObject(resultDic, settings);
                // Compared case-insensitively; any outputType other than "json" produces XML.
                if (outputType.Equals("json", StringComparison.OrdinalIgnoreCase))
                {
                    result = jsonStr;
                }
                else
                {
                    // Wraps the JSON object in an element named "root", so {"a":1} becomes
                    // <root><a>1</a></root>; the true argument adds Json.NET's array attribute to
                    // elements that came from arrays.
                    result = JsonConvert.DeserializeXmlNode(jsonStr, "root", true).OuterXml;
                }



                if (LogAnalysisHelper.IsInfoEnabled())
                {
                    try
                    {
                        // Logs only when the first block built a model; the recorded return value
                        // is the final JSON or XML text.
                        if (model != null && !string.IsNullOrEmpty(model.MethodName))
                        {
                            model.CallEndTime = DateTime.Now;
                            model.MethodReturn = result;
                            LogAnalysisHelper.WriteLog(model, false);
                        }
                    }
                    catch { }

                }


                return this.Content(result);
            }
            catch (Exception ex)
            {
                // An exception thrown inside the invoked method arrives wrapped in
                // TargetInvocationException, so the message shown here is the wrapper's.
                return this.Content(ex.Message + "\r\n" + ex.StackTrace);
            }
        }

    }
}
