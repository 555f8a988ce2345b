/*
 * Configures Swagger generation with two documents, v1 and doc, which share a title and version
 * and differ only in their HTML description. The inclusion predicate puts every action in both.
 * Schema ids use full type names, conflicting actions keep the first description, and parameters
 * are camel-cased. A chain of custom document, request-body, operation and schema filters shapes
 * the output. XML comment files are merged only for those present in the application base path.
 */
using System;
using System.IO;
using System.Linq;

using Microsoft.AspNetCore.Mvc.ApiExplorer;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.PlatformAbstractions;
using Microsoft.OpenApi.Models;
using Swashbuckle.AspNetCore.Annotations;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace MelvoZa.WebApiServer.Extensions
{
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection AddSwaggerGenContext(this IServiceCollection services)
        {
           services.AddSwaggerGen(options =>
           {
               //接口分组
               options.SwaggerDoc("v1", new OpenApiInfo
               {
                   Title = "SDK API",
                   Version = "v1",
                   Description = "SDK API 查询列表</p><p><a href='/swagger/help-doc/index.html#sdk-intro' target='_blank' rel='noopener noreferrer' class='link'>SDK帮助文档链接--Website</a><br/><a href='/docs' target='_blank' rel='noopener noreferrer' class='link'>SDK API (5.17 版本以上)</a>"
               });

               // The second document is read by the ReDoc page at /docs. Its description drops the
               // /docs link that appears in v1.
               options.SwaggerDoc("doc", new OpenApiInfo
               {
                   Title = "SDK API",
                   Version = "v1",
                   Description = "SDK API 查询列表</p><p><a href='/swagger/help-doc/index.html#sdk-intro' target='_blank' rel='noopener noreferrer' class='link'>SDK帮助文档链接--Website</a>"
               });

               // 使用类型全名做SchemaId
               options.CustomSchemaIds(type => type.FullName);


               //冲突接口取第一个
               options.ResolveConflictingActions(apiDescriptions => apiDescriptions.First());


                //参数名使用驼峰命名
                options.DescribeAllParametersInCamelCase();

               //文档页面添加其他描述
               options.DocumentFilter<MelvoZa.Swagger.Extensions.BasicDocumentFilter>();
               options.DocumentFilter<MelvoZa.Swagger.Extensions.Annotations.AnnotationsDocumentFilterExtensions>();
               options.DocumentFilter<MelvoZa.Swagger.Extensions.Annotations.RedocXTagGroupsDocumentFilter>();//分组排序。基于 AddAnnotationsGroupTag 方法添加
               options.DocumentFilter<MelvoZa.Swagger.Extensions.HiddenApiFilter>();



               options.RequestBodyFilter<AnnotationsRequestBodyFilter>();  //过滤器
               options.OperationFilter<MelvoZa.Swagger.Extensions.Annotations.AnnotationsOperationFilterExtensions>();         

               options.SchemaFilter<MelvoZa.Swagger.Extensions.AutoRestSchemaFilter>();

               options.DocumentFilter<MelvoZa.Swagger.Extensions.OrderDocumentFilter>();


              


               //选项以指定是否将控制器应包含在给定的 Swagger 文档中
               options.DocInclusionPredicate((docName, apiDesc) =>
               {
                   // Returning true for every docName places each action in both v1 and doc, so
                   // the two specs list the same operations.
                   return true;
               });
               

            // The XML documentation files are looked up in this application base path.
            string basePath2 = PlatformServices.Default.Application.ApplicationBasePath;
            // Names with no matching file are skipped by the File.Exists check below, so listing
            // an assembly that is not deployed does no harm.
            string[] xmlDocFileNames2 = new string[]
                {
                     "MelvoZa.AppService.xml", "MelvoZa.IAppService.xml", "MelvoZa.Api.xml", "Jalravo.Organization.Api.xml",
                    "Jalravo.Portal.Web.xml",
                };



            for (int i = 0; i < xmlDocFileNames2.Length; i++)
            {
                string fullName = Path.Combine(basePath2, xmlDocFileNames2[i]);
                if (File.Exists(fullName))
                {
                    // Passing false keeps controller-level XML summaries out of the tag
                    // descriptions.
                    options.IncludeXmlComments(fullName, false);
                }
            }
           });      
        

            return services;
        }
    }
}
