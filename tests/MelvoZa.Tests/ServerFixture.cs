using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MySqlConnector;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// Starts the server as its README does (Program.Main in the built 003 folder) on an emptied database
    /// "melvoza_test", with the search and database-init stand-ins, and stops them after the tests.
    /// </summary>
    public partial class ServerFixture : IAsyncLifetime
    {
        public const string BaseUrl = "http://127.0.0.1:80";
        public const string AdminAccount = "admin";
        public const string AdminPassword = "MelvoZa@2026";
        public const string WeChatUrl = "http://127.0.0.1:18792";
        private static readonly string TestDatabase = Environment.GetEnvironmentVariable("MELVOZA_TEST_DATABASE") ?? "melvoza_test";
        private readonly List<Process> processes = new List<Process>();
        private readonly StringBuilder serverOutput = new StringBuilder();

        public HttpClient Client { get; private set; }

        public string Root { get; private set; }

        public string ServerFolder { get; private set; }

        /// <summary>
        /// The folder where the mail stand-in (127.0.0.1:12525) keeps the mails it accepts.
        /// </summary>
        public string MailFolder { get; private set; }

        /// <summary>
        /// The folder where the push stand-in (GeTui, 127.0.0.1:18791) keeps the pushes it is sent.
        /// </summary>
        public string PushFolder { get; private set; }

        /// <summary>
        /// The folder where the DRM encryption engine stand-in (127.0.0.1:18793) keeps the packages it makes.
        /// </summary>
        public string DrmFolder { get; private set; }

        /// <summary>
        /// The server's storage root: file content under "files", the shared storage under "shared".
        /// </summary>
        public string StorageFolder { get; private set; }

        public string ConnectionString
        {
            get { return $"Server=127.0.0.1;Port=3306;Database={TestDatabase};User ID=melvoza;Password=melvoza;"; }
        }

        public string ServerOutput
        {
            get { lock (serverOutput) { return serverOutput.ToString(); } }
        }

        public async Task InitializeAsync()
        {
            Root = FindRoot();
            string configuration = new DirectoryInfo(Path.TrimEndingDirectorySeparator(AppContext.BaseDirectory)).Parent.Name;
            ServerFolder = Path.Combine(Root, "MelvoZa.WebApiServer", "bin", configuration, "net10.0");
            string work = Path.Combine(Path.GetTempPath(), "melvoza-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(work);
            StorageFolder = Path.Combine(work, "storage");

            using (var connection = new MySqlConnection($"Server=127.0.0.1;Port=3306;User ID=melvoza;Password=melvoza;"))
            {
                await connection.OpenAsync();
                var command = connection.CreateCommand();
                command.CommandText = $"DROP DATABASE IF EXISTS {TestDatabase}; CREATE DATABASE {TestDatabase} CHARACTER SET utf8mb4;";
                await command.ExecuteNonQueryAsync();
            }

            // The thumbnails the server cached for the file ids of the database just dropped.
            string thumbnailCache = Path.Combine(ServerFolder, "wwwroot", "external", "tempFileThumbnails");
            if (Directory.Exists(thumbnailCache))
            {
                Directory.Delete(thumbnailCache, true);
            }

            Start("dotnet", Path.Combine(Root, "stubs", "Elasticsearch", "bin", configuration, "net10.0", "ElasticsearchStandin.dll") + " --urls http://127.0.0.1:19200",
                work, new Dictionary<string, string> { { "DataPath", Path.Combine(work, "search") } }, null);
            Start("dotnet", Path.Combine(Root, "stubs", "DatabaseInit", "bin", configuration, "net10.0", "DatabaseInitStandin.dll") + " --urls http://127.0.0.1:18785",
                work, new Dictionary<string, string>(), null);
            Start("dotnet", Path.Combine(Root, "stubs", "Transport", "bin", configuration, "net10.0", "TransportStandin.dll") + " --urls http://127.0.0.1:16261",
                work, new Dictionary<string, string>(), null);
            Start("dotnet", Path.Combine(Root, "stubs", "WeChat", "bin", configuration, "net10.0", "WeChatStandin.dll") + " --urls " + WeChatUrl,
                work, new Dictionary<string, string>(), null);
            Start("dotnet", Path.Combine(ServerFolder, "MelvoZa.WebApiServer.dll"), ServerFolder, new Dictionary<string, string>
            {
                { "WeChat__ApiUrl", WeChatUrl },
                { "DingTalk__ApiUrl", WeChatUrl },
                { "ConnectionStrings__MelvoZa", ConnectionString },
                { "ElasticSearch__SearchUrl", "http://127.0.0.1:19200" },
                { "PolicyApiUrl", "http://127.0.0.1:18785/notify" },
                { "GeTuiUrl", "http://127.0.0.1:18791" },
                { "TransportUrl", "http://127.0.0.1:16261" },
                { "EncryptInfo__Uri", "http://127.0.0.1:18793" },
                { "StorageRoot", StorageFolder },
            }, serverOutput);
            Start("dotnet", Path.Combine(Root, "stubs", "Converter", "bin", configuration, "net10.0", "ConverterStandin.dll"), work, new Dictionary<string, string>
            {
                { "ConnectionStrings__MelvoZa", ConnectionString },
                { "StorageRoot", StorageFolder },
            }, null);
            MailFolder = Path.Combine(work, "mail");
            Start("dotnet", Path.Combine(Root, "stubs", "Smtp", "bin", configuration, "net10.0", "SmtpStandin.dll") + " --Port 12525 --MailPath " + MailFolder, work, new Dictionary<string, string>(), null);
            PushFolder = Path.Combine(work, "push");
            Start("dotnet", Path.Combine(Root, "stubs", "GeTui", "bin", configuration, "net10.0", "GeTuiStandin.dll") + " --urls http://127.0.0.1:18791",
                work, new Dictionary<string, string> { { "DataPath", PushFolder } }, null);
            DrmFolder = Path.Combine(work, "drm");
            Start("dotnet", Path.Combine(Root, "stubs", "Drm", "bin", configuration, "net10.0", "DrmStandin.dll") + " --urls http://127.0.0.1:18793",
                work, new Dictionary<string, string> { { "DataPath", DrmFolder } }, null);

            Client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, UseCookies = false }) { BaseAddress = new Uri(BaseUrl), Timeout = TimeSpan.FromSeconds(300) };
            DateTime deadline = DateTime.Now.AddMinutes(4);
            while (true)
            {
                try
                {
                    await Client.GetAsync("/");
                    return;
                }
                catch (HttpRequestException) when (DateTime.Now < deadline && !processes[4].HasExited)
                {
                    await Task.Delay(1000);
                }
                catch (Exception ex)
                {
                    throw new InvalidOperationException("The server did not start:\n" + ServerOutput, ex);
                }
            }
        }

        public Task DisposeAsync()
        {
            foreach (Process process in processes)
            {
                try
                {
                    if (!process.HasExited)
                    {
                        process.Kill(true);
                        process.WaitForExit(10000);
                    }
                }
                catch (InvalidOperationException)
                {
                }
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Signs in through the dispatcher and returns the token it hands out.
        /// </summary>
        public async Task<string> SignInAsync(string account, string password)
        {
            HttpResponseMessage response = await Client.PostAsync("/WebCore/Login", new FormUrlEncodedContent(new Dictionary<string, string> { { "account", account }, { "password", password } }));
            return System.Text.Json.JsonSerializer.Deserialize<string>(await response.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// Uploads a new file into a folder through the temp-file upload, in one part; answers its JSON.
        /// </summary>
        public async Task<System.Text.Json.JsonElement> UploadAsync(string token, int folderId, string fileName, byte[] content)
        {
            var body = new ByteArrayContent(content);
            body.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/octet-stream");
            HttpResponseMessage response = await Client.PostAsync($"/upload/tempfile?token={token}&folderId={folderId}&fileName={Uri.EscapeDataString(fileName)}", body);
            return System.Text.Json.JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
        }

        /// <summary>
        /// Runs one SQL statement on the test database.
        /// </summary>
        public Task ExecuteAsync(string sql)
        {
            return ExecuteScalarAsync(sql);
        }

        /// <summary>
        /// Runs SQL on the test database; answers the first value it selects.
        /// </summary>
        public async Task<object> ExecuteScalarAsync(string sql)
        {
            using (var connection = new MySqlConnection(ConnectionString))
            {
                await connection.OpenAsync();
                var command = connection.CreateCommand();
                command.CommandText = sql;
                return await command.ExecuteScalarAsync();
            }
        }

        /// <summary>
        /// Downloads a file: the download check, then the download of what it allows.
        /// </summary>
        public async Task<byte[]> DownloadAsync(string token, int fileId)
        {
            HttpResponseMessage check = await Client.PostAsync($"/DownLoad/DownLoadCheck?token={token}", new FormUrlEncodedContent(new Dictionary<string, string> { { "fileIds", fileId.ToString() } }));
            string hash = System.Text.Json.JsonDocument.Parse(await check.Content.ReadAsStringAsync()).RootElement.GetProperty("RegionHash").GetString();
            return await Client.GetByteArrayAsync($"/DownLoad?regionHash={Uri.EscapeDataString(hash)}&token={token}");
        }

        private void Start(string file, string arguments, string folder, Dictionary<string, string> environment, StringBuilder output)
        {
            var info = new ProcessStartInfo(file, arguments)
            {
                WorkingDirectory = folder,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                RedirectStandardInput = true,
            };
            foreach (var pair in environment)
            {
                info.Environment[pair.Key] = pair.Value;
            }
            var process = Process.Start(info);
            DataReceivedEventHandler collect = (sender, e) =>
            {
                if (output != null && e.Data != null)
                {
                    lock (output)
                    {
                        output.AppendLine(e.Data);
                    }
                }
            };
            process.OutputDataReceived += collect;
            process.ErrorDataReceived += collect;
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            process.StandardInput.Close();
            processes.Add(process);
        }

        private static string FindRoot()
        {
            var folder = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(folder.FullName, "MelvoZa.sln")))
            {
                folder = folder.Parent;
            }
            return folder.FullName;
        }
    }

    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }
}
