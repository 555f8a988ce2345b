// Stand-in for the mail (SMTP) server of the instance's mail settings (SmtpServer, SmtpPort): an SMTP server on the
// SmtpServer package that accepts every mail on 127.0.0.1, port of setting "Port" (25 when none), and keeps each one
// as it came (headers, body and attachments in MIME) in a file "<time>-<id>.eml" of the folder of setting "MailPath"
// (./mail when none). Settings come from the environment or "--Name value" arguments.
using System.Buffers;
using System.Net;
using SmtpServer;
using SmtpServer.ComponentModel;
using SmtpServer.Protocol;
using SmtpServer.Storage;

var settings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
for (int i = 0; i + 1 < args.Length; i += 2)
{
    settings[args[i].TrimStart('-')] = args[i + 1];
}
string Setting(string name, string fallback) => settings.TryGetValue(name, out string value) ? value : Environment.GetEnvironmentVariable(name) ?? fallback;

string folder = Path.GetFullPath(Setting("MailPath", "mail"));
Directory.CreateDirectory(folder);
int port = int.Parse(Setting("Port", "25"));

var options = new SmtpServerOptionsBuilder().ServerName("localhost")
    .Endpoint(builder => builder.Endpoint(new IPEndPoint(IPAddress.Loopback, port)))
    .Build();
var services = new ServiceProvider();
services.Add(new FolderMessageStore(folder));
Console.WriteLine($"SMTP stand-in on 127.0.0.1:{port}, keeping mails in {folder}");
await new SmtpServer.SmtpServer(options, services).StartAsync(CancellationToken.None);

/// <summary>
/// Writes each accepted mail to a file of the folder.
/// </summary>
internal class FolderMessageStore : MessageStore
{
    private readonly string folder;

    public FolderMessageStore(string folder)
    {
        this.folder = folder;
    }

    public override async Task<SmtpResponse> SaveAsync(ISessionContext context, IMessageTransaction transaction, ReadOnlySequence<byte> buffer, CancellationToken cancellationToken)
    {
        string path = Path.Combine(folder, DateTime.Now.ToString("yyyyMMddHHmmssfff") + "-" + Guid.NewGuid().ToString("N") + ".eml");
        await File.WriteAllBytesAsync(path, buffer.ToArray(), cancellationToken);
        return SmtpResponse.Ok;
    }
}
