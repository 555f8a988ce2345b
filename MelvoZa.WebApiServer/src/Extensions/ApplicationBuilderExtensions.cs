/*
 * Mounts two documentation front ends on one app. Swagger UI at /doc reads the v1 document and
 * gets injected stylesheets and scripts. ReDoc at /docs reads the doc document. Both documents are
 * declared in AddSwaggerGenContext.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using Swashbuckle.AspNetCore.ReDoc;
using Swashbuckle.AspNetCore.SwaggerUI;

namespace MelvoZa.WebApiServer.Extensions
{
    public static class ApplicationBuilderExtensions
    {
        public static IApplicationBuilder UseRedocUI(
            this IApplicationBuilder app)
        {
               app.UseSwaggerUI(options =>
            {
                options.DocumentTitle = "SDK API";
                options.SwaggerEndpoint("/swagger/v1/swagger.json", "API V1");
                // Serves Swagger UI at /doc, which is kept apart from ReDoc's /docs prefix below.
                options.RoutePrefix = "doc";
                options.InjectStylesheet("/swagger/swagger-trans/swagger-common.css","screen");
                options.InjectStylesheet("/swagger/swagger-trans/buzyload/app.min.css", "screen");


                options.InjectJavascript("/swagger/swagger-trans/jquery/jquery.js","text/javascript");

                options.InjectJavascript("/swagger/swagger-trans/buzyload/app.min.js", "text/javascript");


                options.InjectJavascript("/swagger/swagger-trans/swagger-lang.js", "text/javascript");

            });



            // ReDoc reads the doc document, whose description leaves out the /docs link that the
            // v1 document carries.
            app.UseReDoc(c =>
            {
                c.DocumentTitle = "SDK API";
                c.RoutePrefix = "docs";
                c.SpecUrl("/swagger/doc/swagger.json");
                c.EnableUntrustedSpec();
                c.ScrollYOffset(10);
                // Responses with status 200 and 201 open expanded by default.
                c.ExpandResponses("200,201");
                c.RequiredPropsFirst();
                c.NoAutoAuth();
                c.PathInMiddlePanel();
                c.HideLoading();
                c.NativeScrollbars();
                c.DisableSearch();
                c.InjectStylesheet("/swagger/redoc/css/main.css","screen");

            });




            return app;
        }
    }
}
