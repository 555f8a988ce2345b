/*
 * Builds API documentation for a Swagger document version, either as a downloadable file or as an
 * HTML page. Export gets the OpenAPI document, collects each service method's version tag by
 * reflection, renders both through a template into HTML, and converts that into the requested file
 * type. If a file with the same product version and extension already exists in the temp folder,
 * Export serves it instead. ExportPage renders the same view model with a Razor view. Each
 * controller construction sets the temp folder path, which is held in a static field.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Jalravo;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Extensions.Primitives;
using Microsoft.OpenApi.Models;
using Swashbuckle.AspNetCore.SwaggerGen;
using MelvoZa.AppService.Attr;
using MelvoZa.AppService;
using MelvoZa.ServiceProxy.Files;
using Microsoft.AspNetCore.Mvc.RazorPages;
using System.Net.Http;
using MelvoZa.DynamicService.Swagger.Model;
using MelvoZa.DynamicService.Swagger;

namespace MelvoZa.WebApiServer.Controllers
{
    [ApiExplorerSettings(IgnoreApi = true)]
    public class SwaggersController : BaseController
    {
        private readonly IWebHostEnvironment _hostingEnvironment;
        private readonly SwaggerGenerator _swaggerGenerator;
        private readonly SpireDocHelper _spireDocHelper;
        /// <summary>
        /// Static but reset by every constructor; Export reads it, and MVC always builds the
        /// controller before running an action.
        /// </summary>
        private static string tempPath = "";



        public SwaggersController(IWebHostEnvironment hostingEnvironment,
                                     SwaggerGenerator swaggerGenerator
                                    )
        {
            _hostingEnvironment = hostingEnvironment;
            _spireDocHelper = new SpireDocHelper(hostingEnvironment);
            _swaggerGenerator = swaggerGenerator;
            // Resolves to <web root>/files/tempfiles.
            tempPath = Path.Combine(hostingEnvironment.WebRootPath, "files", "tempfiles");
        }

        /// <summary>
        /// Maps "/api/services/{type name without AppService}/{method}" to the version on its
        /// VersionAttribute, so OrderAppService.Get with version "2" adds "/api/services/Order/Get"
        /// → "2". Only types that implement IApplicationService in DocAppService's assembly are
        /// scanned.
        /// </summary>
        private Dictionary<string, string> GetAllVerInfosMethod()
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            var types = Assembly.GetAssembly(typeof(DocAppService)).GetTypes();

            var asps = from t in types where t.GetInterfaces().Contains(typeof(MelvoZa.ServiceProxy.IApplicationService)) select t;

            foreach (var type in asps)
            {
                // GetMethods returns public methods, including inherited ones.
                var ms = type.GetMethods();
                foreach (var method in ms)
                {
                    VersionAttribute attr = method.GetCustomAttribute<VersionAttribute>();
                    string methodName = method.Name;
                    string urlName = "/api/services/" + string.Format("{0}/{1}", type.Name.Replace("AppService", ""), methodName);

                    if (attr != null) {
                        // Add throws ArgumentException if two attributed methods map to the same
                        // URL, such as overloads of one name.
                        dic.Add(urlName, attr.Version);
                    }

                }
            }
            return dic;
        }

        /// <summary>
        /// 导出本系统全部接口的接口文档
        /// </summary>
        /// <param name="type">导出的文件类型</param>
        /// <param name="version">全部接口的系统版本号</param>
        /// <returns></returns>
        public ActionResult Export(string type, string version)
        {
            string conType = string.Empty;
            string sysVer = CoreUtility.Instance.ProductVersion;
            // type must include the dot: product version "5.0" and type ".docx" give "5.0.docx".
            // The file name ignores the version argument, so a cached file is served whatever
            // version is asked for.
            string fileName = sysVer + type; 
            string filePath = Path.Combine(tempPath, fileName);
            var outName = fileName;
           
            Stream stream;

            var provider = new FileExtensionContentTypeProvider();
            // Mappings is keyed by extensions with a leading dot; an extension it lacks throws
            // KeyNotFoundException.
            conType = provider.Mappings[type];
            if (System.IO.File.Exists(filePath))
            {
                try
                {


                    // The file is closed before returning, so the response body comes from the
                    // stream built by BytesToStream, not from the file.
                    System.IO.FileStream fs = System.IO.File.Open(filePath, System.IO.FileMode.Open);
                    var body = fs.StreamToBytes();
                    stream = body.BytesToStream();
                    fs.Close();

                }
                catch(Exception ex)
                {
                    stream = null;
                    throw ex;
                }


            }
            else
            {
                try
                {
                    OpenApiDocument swagger = _swaggerGenerator.GetSwagger(version);
                    if (swagger == null)
                    {
                        throw new Exception("Swagger Json cannot be equal to null！");

                    }
                    // The template lives at <web root>/swagger/swagger-trans/SwaggerDoc.cshtml.
                    string tplSwagger = Path.Combine(_hostingEnvironment.WebRootPath, "swagger", "swagger-trans", "SwaggerDoc.cshtml");

                    var allver = GetAllVerInfosMethod();

                    var view = new ViewModel(swagger, allver);

                    var result = T4Helper.GeneritorSwaggerHtml(tplSwagger, view);

 

                    // Gets the same product version, type and temp folder used to build filePath
                    // above.
                    var opresult = _spireDocHelper.SwaggerHtmlConvers(result, sysVer, type, tempPath);

                    if (!opresult.Successed)
                    {
                        // A failed conversion is thrown with its own message, which the catch
                        // below then prefixes.
                        throw new Exception(opresult.Message);
                    }

                    stream = opresult?.Data;

                }
                catch (Exception ex)
                {
                    // Any failure in this branch, including the two throws above, is rethrown as a
                    // new Exception with only the original message, not as an InnerException.
                    throw new Exception("未知错误" + ex.Message);
                }

            }
             

            // An attachment disposition makes the browser download the file under outName.
            Response.Headers.Add("Content-Disposition", new StringValues("attachment; filename=\"" + outName + "\""));
            return new Microsoft.AspNetCore.Mvc.FileStreamResult(stream, conType);
        }

        /// <summary>
        /// Builds the same view model as Export and renders it with this action's default view
        /// instead of converting it to a file.
        /// </summary>
        public ActionResult ExportPage(string type, string version)
        {
            OpenApiDocument swagger = _swaggerGenerator.GetSwagger(version);
            if (swagger == null)
            {
                throw new Exception("Swagger Json cannot be equal to null！");

            }
            var allver = GetAllVerInfosMethod();
            return View(new ViewModel(swagger, allver));
        }

    }
}
