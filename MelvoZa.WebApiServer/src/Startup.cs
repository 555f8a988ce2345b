/*
 * Sets up the ASP.NET Core host. The host calls ConfigureServices first to fill the container:
 * session, caching, cookie and form limits, two JSON serializers, MVC with a global action filter,
 * SignalR, gRPC with MagicOnion, and an optional web extension assembly loaded from disk.
 * Configure then builds the request pipeline in order. It runs a license and group gate for the
 * SDK document and Swagger paths, then static files, URL rewrites, routing, two terminal branches,
 * CORS and the endpoints. Finally it seeds static state on SignalrContext, WebsiteUtility,
 * EDoc2Utility and EncryptionConfig, which other code reads outside dependency injection.
 */
using AutoMapper;
using Code_Expand;
using MelvoZa.Api.Encryption;
using MelvoZa.AppService;
using MelvoZa.BPM.Activti.ApiClient.Engine;
using MelvoZa.Common.HttpRequest;
using MelvoZa.Core.SignalrService;
using MelvoZa.Data;
using MelvoZa.DynamicService;
using MelvoZa.DynamicService.Swagger;
using MelvoZa.ElasticSearch;
using MelvoZa.Extentions.DataBase;
using MelvoZa.IAppService.Model.Organization;
using MelvoZa.MagicOnionService;
using MelvoZa.Package.Log;
using MelvoZa.UploadTempFileMiddleware;
using MelvoZa.Website;
using MelvoZa.Website.Core;
using MelvoZa.WebApiServer.ApiPriv;
using MelvoZa.WebApiServer.Common;
using MelvoZa.WebApiServer.CustomMiddlewares;
using MelvoZa.WebApiServer.Extensions;
using MelvoZa.WebApiServer.Filters;
using Grpc.AspNetCore.Server;
using MagicOnion.Server;
using MessagePack;
using MessagePack.Formatters;
using MessagePack.Resolvers;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Cors.Infrastructure;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Connections;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.HttpOverrides;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Rewrite;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json.Serialization;
using Swashbuckle.AspNetCore.SwaggerGen;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Unicode;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc.ApplicationParts;
using Microsoft.OpenApi.Models;
using System.Text;

namespace MelvoZa.WebApiServer
{
    public class Startup
    {
        /// <summary>
        /// Keeps the host configuration; Configure later reads the ActivtiExtBaseUrl key from it.
        /// </summary>
        public Startup(IConfiguration configuration)
        {
            Configuration = configuration;
        }

        public IConfiguration Configuration { get; }
        public void ConfigureServices(IServiceCollection services)
        {
            services.AddSingleton<IHttpContextAccessor, HttpContextAccessor>();
            services.AddSingleton<IConfiguration>(Configuration);
            // Session state needs an IDistributedCache; this in-process cache is lost on restart
            // and is not shared between server instances.
            services.AddDistributedMemoryCache();
			// An encoder over all Unicode ranges is what Razor views use, so Chinese and other
			// non-Latin text is written as-is rather than as numeric character entities.
			services.AddSingleton(HtmlEncoder.Create(UnicodeRanges.All));

            services.AddSession();
            services.AddHttpContextAccessor();
            services.AddResponseCaching();
			
			
			// AutoMapper's static Mapper is configured once for the whole process, mapping the
			// Dto.Org user and organization types onto the IAppService.Model.Organization types of
			// the same names.
			Mapper.Initialize(config =>
            {
                config.CreateMap<MelvoZa.Dto.Org.UserInfo, UserInfo>();
                config.CreateMap<MelvoZa.Dto.Org.OrganizationInfo, OrganizationInfo>();
            });

            services.AddHttpClient();
            services.AddEsHttpConnection();

            services.Configure<CookiePolicyOptions>(options =>
            {
                // Returning true for every request means cookies not marked essential are not
                // written until the consent cookie is present.
                options.CheckConsentNeeded = context => true;
                // Unspecified leaves the SameSite attribute off the cookie, so the browser applies
                // its own default.
                options.MinimumSameSitePolicy = SameSiteMode.Unspecified;
            });

            services.ConfigureApplicationCookie(options => options.Cookie.SameSite = SameSiteMode.Unspecified);

            services.ConfigureExternalCookie(options => options.Cookie.SameSite = SameSiteMode.Unspecified);

            services.Configure<FormOptions>(x =>
            {
                // Both limits are raised to int.MaxValue (2147483647 bytes, about 2 GB), so large
                // multipart uploads and long form fields are not rejected by the form reader's
                // default limits.
                x.ValueLengthLimit = int.MaxValue;
                x.MultipartBodyLengthLimit = 2147483647;
            });

            services.Configure<Microsoft.AspNetCore.Server.Kestrel.Core.KestrelServerOptions>(options =>
            {
                // Kestrel and IIS reject synchronous body reads and writes by default with an
                // InvalidOperationException; code that reads the request Stream synchronously
                // depends on this flag.
                options.AllowSynchronousIO = true; // 支持读取Stream
            }).Configure<IISServerOptions>(options =>
            {
                options.AllowSynchronousIO = true; // 支持读取Stream
            });

            services.AddTransient<IHttpContextAccessor, HttpContextAccessor>();

            //添加SignalR支持

            services.AddSignalR().AddNewtonsoftJsonProtocol();

            services.AddHostedService<SignalrWork>();

            services.AddCors();

            services.AddMvc()
                .AddNewtonsoftJson(options =>
                {
                    // Ignore drops an object's back-reference to a parent already being written
                    // instead of throwing on the loop; DefaultContractResolver keeps property
                    // names as declared rather than camel-casing them.
                    options.SerializerSettings.ReferenceLoopHandling = Newtonsoft.Json.ReferenceLoopHandling.Ignore;
                    options.SerializerSettings.ContractResolver = new DefaultContractResolver();
                    options.SerializerSettings.DateFormatString = "yyyy-MM-dd HH:mm:ss"; //只作用在newtonsoft json序列化
                })
                .AddJsonOptions(options =>
                {
                    // These System.Text.Json settings affect only code that uses JsonOptions; MVC
                    // formatters use Newtonsoft once AddNewtonsoftJson is applied.
                    options.JsonSerializerOptions.Encoder = JavaScriptEncoder.Create(UnicodeRanges.All);
                    options.JsonSerializerOptions.Converters.Add(new EDatetimeJsonConverter());
                })
                .AddRazorRuntimeCompilation();

            services.AddScoped<SwaggerGenerator>();
            services.AddScoped<SpireDocHelper>();
            services.AddScoped<SwaggerGenerator>();

            services.AddSwaggerGenContext();

            //启用EDoc2动态建模
            services.Configure<MvcOptions>(mvcOptions => mvcOptions.AddMelvoZa(services));

            // This second AddMvc adds AuthActionFilter to every MVC action. It also registers a
            // feature provider that builds controllers from FileAppService. The builder is kept so
            // the extension assembly found below can be added as an application part.
            var mvcBuilder = services.AddMvc(options => { options.Filters.Add(new AuthActionFilter()); })
              .ConfigureApplicationPartManager(appPartManager =>
              {
                  //启用EDoc2动态建模，创建一个使用AppService建模的Controller
                  appPartManager.FeatureProviders.Add(new EDoc2AppServiceControllerFeatureProvider(typeof(FileAppService)));
              });

             services.AddMagicOnionImpService();
            services.AddMagicOnionOrganizationGrpcService();

            //添加MagicOnion
            services.AddSingleton<IMagicOnionLogger, MagicOnionLogToLogger>();
            // 10 * 1024 * 1024 = 10,485,760 bytes each way; a larger gRPC message fails with
            // ResourceExhausted instead of being processed.
            services.AddGrpc(options =>
            {
                options.EnableDetailedErrors = true;//返回错误详细信息
                options.MaxReceiveMessageSize = 10 * 1024 * 1024;//10M
                options.MaxSendMessageSize = 10 * 1024 * 1024;//10M
            });

            services.AddMagicOnion(options =>
            {
                // Exception stack traces are returned to MagicOnion clients in the error detail.
                options.IsReturnExceptionStackTraceInErrorDetail = true;
                DurableDateTimeFormatter resolvers1= DurableDateTimeFormatter.Instance;
                StandardResolver resolvers2 = StandardResolver.Instance;
                // The composite resolver tries DurableDateTimeFormatter first for the type it
                // handles; every other type falls through to StandardResolver.
                IFormatterResolver resolverList = CompositeResolver.Create(new IMessagePackFormatter[] { resolvers1 }, new IFormatterResolver[] { resolvers2 });
                var options1 = MessagePackSerializer.DefaultOptions.WithResolver(resolverList);
                options.SerializerOptions =options1;
            });

            // The folder is resolved from the process working directory, not the application base
            // directory. When the folder is absent the method returns here, so both the scan and
            // the AddSignalrDebug call after it are skipped.
            string extensionPath = Path.Combine(Directory.GetCurrentDirectory(), "Extensions");
            if (!Directory.Exists(extensionPath))
            {
                return;
            }

            string[] files = Directory.GetFiles(extensionPath);

            foreach (var file in files)
            {
                string ext = Path.GetExtension(file);

                // An ordinal, case-sensitive comparison: a file ending in ".DLL" is not loaded.
                if (ext.Equals(".dll"))
                {
                    // Every .dll in the folder is loaded into the default load context, but only
                    // the one whose assembly name is MelvoZa.Extensions.Web becomes an MVC
                    // application part whose controllers are discovered.
                    Assembly assembly = AssemblyLoadContext.Default.LoadFromAssemblyPath(file);

                    if (assembly != null && assembly.GetName().Name.Equals("MelvoZa.Extensions.Web"))
                    {
                        mvcBuilder.AddApplicationPart(assembly);// 程序集显式加载  
                    }
                }
            }
            services.AddSignalrDebug();
        }

        /// <summary>
        /// Appends a separator line and a timestamped message to ErrorLog-lic under the working
        /// directory. The file is named after the local date as eight digits (year, month, day), so
        /// each day gets its own file. Any exception, such as a locked file or denied access, is
        /// swallowed, so logging never interrupts the caller.
        /// </summary>
        public void WritterLog(string msg)
        {
            try
            {
                var the_path = Path.Combine(Directory.GetCurrentDirectory(), "ErrorLog-lic");
                if (!Directory.Exists(the_path))
                {
                    Directory.CreateDirectory(the_path);
                }
                the_path = Path.Combine(the_path, DateTime.Now.ToString("yyyyMMdd") + ".log");
                using (StreamWriter sw = new StreamWriter(the_path, true))
                {
                    sw.WriteLine("---------------------------------------\r\n" + DateTime.Now.ToString() + " " + msg);
                }

            }
            catch (Exception)
            { }
        }

        public void Configure(IApplicationBuilder app, IWebHostEnvironment env, IHttpContextAccessor accessor)
        {

            // These statics are set before any middleware is added, so code that cannot use
            // dependency injection can reach the accessor, the root service provider and the
            // environment.
            SignalrContext.Accessor = accessor;
            SignalrContext.Instance = app.ApplicationServices;
            WebsiteUtility.AppEnvironment = env;

            app.UseCookiePolicy(new CookiePolicyOptions
            {
                MinimumSameSitePolicy = SameSiteMode.Unspecified
            });

            if (env.IsDevelopment())
            {
                app.UseDeveloperExceptionPage();
            }
            else
            {
                // Outside development, errors produce a small UTF-8 HTML page. The request path is
                // HTML-encoded so it cannot inject markup. The status code is the 500 that the
                // exception handler sets before running this delegate.
                app.UseExceptionHandler(i =>
                    i.Run(async context =>
                    {
                        string htmlStr = "<html><head><meta charset='utf-8'><head><body>"
                        + $"发生了错误，请求路径{HtmlEncoder.Default.Encode(context.Request.Path.ToString())},错误码：{ context.Response.StatusCode}"
                            + "</body></html>";

                        await context.Response.WriteAsync(htmlStr);
                        await Task.CompletedTask;
                    }));
                

            }




            // The root path redirects to the configured default URL. Only "/doc", "/doc/",
            // "/doc/index.html", "/docs/index.html" and any path containing "/swagger" in any case
            // are gated; every other request passes straight to the next middleware. For example,
            // "/api/x" passes untouched, while "/doc/index.html" must clear both the user check
            // and the license check.
            app.Use((context, next) =>
            {
                if (context.Request.Path == "/")
                {
                   var webSetting = WebsiteUtility.InstanceConfig;
                    var indexUrl = webSetting.DefaultRedirectUrl;
                    context.Response.Redirect(indexUrl);
                    return Task.FromResult(0);
                }
                var reqPath = context.Request.Path.ToUriComponent();

                //SDK文档需要授权SDK模块
                bool issdk = (reqPath == "/doc" || reqPath == "/doc/");
                bool issdkswagger = reqPath.Contains("/swagger", StringComparison.OrdinalIgnoreCase); // the Swaggers controller's routes too (routing ignores case)

                if (!issdk && !issdkswagger && reqPath != "/doc/index.html" && reqPath != "/docs/index.html")
                {
                    return next();
                }

                var licInfo = WebsiteUtility.Instance.License;
                // The module test is a case-sensitive substring search, so any EnabledModules text
                // containing "SDK" counts; a null license or one that failed verification is
                // unlicensed.
                bool isLicensed = licInfo != null && licInfo.VerifiedOk && licInfo.EnabledModules.IndexOf("SDK", StringComparison.InvariantCulture) > -1;
                string token = context.Request.Cookies["token"];
                string redirectScript = "<script>window.location.href=window.location.protocol+\"//\"+window.location.host+\"/index.html\"</script>";

                // Plain "/doc" and "/doc/" with no further path skip the user check and only need
                // the license. "/doc/" itself does start with "/doc/", so it is checked too.
                if (reqPath.StartsWith("/doc/") || reqPath.StartsWith("/docs/") || issdkswagger)
                {
                    //只有SDK管理员或admin可以访问
                    Func<bool> needRedirect = () =>
                    {
                        // Returns true (send to /index.html) when the token cookie is missing, the
                        // token resolves to no user, or the user belongs to no groups. Otherwise
                        // the user passes if any group has code "SDKAdmin" or the account is
                        // "admin". Because the empty-group test comes first, an "admin" account
                        // with no groups is still redirected.
                        if (string.IsNullOrEmpty(token))
                        {
                            return true;
                        }
                        var user = OrgServiceFactory.AuthenticationService.GetAuthenticatedUser(token);
                        if (user == null)
                        {
                            return true;
                        }
                        var groups = OrgServiceFactory.UserService.GetGroupList(user.ID).ToList();
                        if (groups.Count == 0)
                        {
                            return true;
                        }
                        bool isSdkAdmin = false;
                        for (int index = 0; index < groups.Count; index++)
                        {
                            if (groups[index].Code == "SDKAdmin" || user.Account == "admin")
                            {
                                isSdkAdmin = true;
                            }
                        }
                        return !isSdkAdmin;
                    };

                    if (needRedirect())
                    {
                        context.Response.Redirect("/index.html");
                        return Task.CompletedTask;
                    }
                }

                // The user check runs before the license check. A permitted user without an SDK
                // license gets a script that navigates the browser to /index.html, rather than a
                // 302 redirect.
                if (!isLicensed)
                {
                    context.Response.ContentType = "text/html";
                    context.Response.WriteAsync(redirectScript);
                    return Task.CompletedTask;
                }
                return next();
            });

            app.UseStaticHttpContext();//需要放在UseStaticFiles和UseMvc之前，解决HttpContext为空

            app.UseResponseCaching();

            app.UseShareStorage();


            app.UseFavicon();


            app.UseResourceFiles();

            // This first pass serves files whose extensions the default content-type provider
            // knows; the second UseStaticFiles below covers the extra types.
            app.UseStaticFiles();
            
            
            app.UseApiPriv();

            // Paths are matched without their leading slash, case-insensitively, and the first
            // match stops the others. For example, "PublicRoot/a/b.txt" becomes
            // "s3/PublicRoot?objectKey=a/b.txt", and a bare "PublicRoot" becomes "s3/PublicRoot".
            // The rewriter runs after the static file middleware, so files are looked up by the
            // original path.
            var options = new RewriteOptions()
                .AddRewrite(@"^(?i)PublicRoot/(.*)", "s3/PublicRoot?objectKey=$1", skipRemainingRules: true)
                .AddRewrite(@"^(?i)PersonalRoot/(.*)", "s3/PersonalRoot?objectKey=$1", skipRemainingRules: true)
                .AddRewrite(@"^(?i)PublicRoot", "s3/PublicRoot", skipRemainingRules: true)
                .AddRewrite(@"^(?i)PersonalRoot", "s3/PersonalRoot", skipRemainingRules: true)
                .AddRewrite(@"^(?i)s3/PublicRoot/(.*)", "s3/PublicRoot?objectKey=$1", skipRemainingRules: true)
                .AddRewrite(@"^(?i)s3/PersonalRoot/(.*)", "s3/PersonalRoot?objectKey=$1", skipRemainingRules: true);
            app.UseRewriter(options); // before UseRouting, so that the rewritten path picks the endpoint

            //必须在UseMvc之前
            app.UseRouting();

            app.UseHttpClientLocator();

            app.UseEsLocator();

            // Both branches are terminal: a POST whose path ends with "upload/tempfile"
            // (case-sensitive), or any path containing "Thumbnails/default", is handled there and
            // never reaches CORS, the second static file pass or the endpoints.
            app.MapWhen(context => context.Request.Path.ToString().EndsWith("upload/tempfile") && context.Request.Method == "POST", appBranch => { appBranch.UseTempFileUpload(); });

            app.MapWhen(context => context.Request.Path.ToString().Contains("Thumbnails/default"), appBranch => { appBranch.UseThumbnail(); });


            app.UseCors(
                builder =>
                {
                    // Any origin, header and method is allowed; requests taken by the two branches
                    // above get no CORS headers from this.
                    builder.AllowAnyHeader();
                    builder.AllowAnyMethod();
                    builder.AllowAnyOrigin();
                });

            //Bin文件夹下的dll，存储web端使用的文件
            FileExtensionContentTypeProvider fileProvider = new FileExtensionContentTypeProvider();
            // The indexer is used for .exe because the default mapping already has that key; Add
            // throws on a duplicate key, so each extension added below must be absent from the
            // defaults.
            fileProvider.Mappings[".exe"] = "application/octet-stream";
            fileProvider.Mappings.Add(".msu", "application/octet-stream");
            fileProvider.Mappings.Add(".bcmap", "application/octet-stream");
            fileProvider.Mappings.Add(".dmg", "application/octet-stream");
            fileProvider.Mappings.Add(".ocf", "application/octet-stream");
            fileProvider.Mappings.Add(".edoc2sysdata", "application/octet-stream");
            fileProvider.Mappings.Add(".edoc2formdata", "application/octet-stream");
            fileProvider.Mappings.Add(".properties", "application/octet-stream");
            fileProvider.Mappings.Add(".pkg", "application/octet-stream");

            // Unknown extensions are not served by default, so this second pass, with the extended
            // mapping, serves the extra types that the first pass refused.
            app.UseStaticFiles(new StaticFileOptions
            {
                ContentTypeProvider = fileProvider,
                OnPrepareResponse = (context) =>
                {
                    context.Context.Response.Headers.Remove("If-Modified-Since");
                    context.Context.Response.Headers.Remove("Content-Length");
                }
            });

            app.UseCacheSwaggerFileMiddleware();

            app.UseEndpoints(endpoints =>
            {
                endpoints.MapMagicOnionService();
                // WebSockets is the only transport allowed, so a client that cannot open a
                // WebSocket cannot negotiate long polling or server-sent events instead.
                endpoints.MapHub<SignalrHub>("/signalr", options =>
                {
                    options.Transports = HttpTransportType.WebSockets;

                });
                // The area route is listed first, so paths whose first segment is an existing area
                // name go there; any other path uses the default route, with Default/Index when
                // segments are missing.
                endpoints.MapControllerRoute(
                name: "areas",
                pattern: "{area:exists}/{controller=Auth}/{action=Index}/{id?}");
                
                endpoints.MapControllerRoute(
                   name: "default",
                   pattern: "{controller=Default}/{action=Index}/{id?}");

                endpoints.MapSwagger();
            }
            );
            #region 授权信息日志
            // When License is null, the first access throws a NullReferenceException that is
            // caught silently, and nothing is logged.
            try
            {
                var licInfo = WebsiteUtility.Instance.License;
                WritterLog("EnabledModules:" + licInfo.EnabledModules);
                WritterLog("licInfo.VerifiedOk:" + licInfo.VerifiedOk.ToString());
                WritterLog("IndexOf:" + licInfo.EnabledModules.IndexOf("SDK").ToString());
            }
            catch { }
            #endregion

            #region 设置Activti服务
            // Points the Activti API client at the ActivtiExtBaseUrl setting.
            ApiFactory.SetApiUrl(Configuration["ActivtiExtBaseUrl"]);
            #endregion
            #region 设置swagger的UI风格
            app.UseRedocUI();
            #endregion

            EDoc2Utility.IsInitialing = false;
            EDoc2Utility.IsDefaultLogin = false;
            DataAccessor accessor1 = new DataAccessor();

            // Sets the default connection string on DataAccessor after the pipeline is built and
            // before any request is served.
            accessor1.SetDefaultConnectionStr();

            WebUtilities.SetResourceCache();
            #region 动态加密初始化
            // The ENCRYPTENGINE variable selects one key setup by an exact, case-sensitive name.
            // An unset, empty or unrecognised value initializes no encryption key.
            var encryptEngine = System.Environment.GetEnvironmentVariable("ENCRYPTENGINE");
            if (!string.IsNullOrEmpty(encryptEngine))
            {
                switch (encryptEngine)
                {
                    case "Dse":
                        EncryptionConfig.DseSecKey = WebsiteUtility.Instance.EncryptionManagement.GetDseSecKey();
                        LogManager.Info("EDoc2WebServer,EncryptionConfig.DseSecKey initialized");
                        break;
                    case "Tipray":
                        EncryptionConfig.TiprayKey = EncryptionConfig.TiprayInit();
                        LogManager.Info("EDoc2WebServer,EncryptionConfig.TiprayKey initialized");
                        break;
                    case "VtExt":
                        EncryptionConfig.VtInitKey = WebsiteUtility.Instance.EncryptionManagement.VtInit();
                        LogManager.Info("EDoc2WebServer,EncryptionConfig.VtInitKey initialized");
                        break;
                }

            }
            #endregion

            app.UseSignalrDebug(option =>
            {
                // These two paths switch the SignalR debug feature on and off.
                option.OpenEndpoint = "/OpenSignalrDebug";
                option.CloseEndpoint = "/CloseSignalrDebug";
            });
        }
    }
}
