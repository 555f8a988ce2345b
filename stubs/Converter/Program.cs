// Stand-in for the conversion service (a separate server in the full product). It polls the waiting thumbnail
// tasks that ConversionManagement.ReAddThumbnailTask queues, reads the version's data from the storage root,
// makes a JPEG thumbnail (fitting ThumbnailSize pixels, 128 by default) with SkiaSharp, stores it as the converted
// file "{key}.jpg" of the version, registers the key (DmsFileVerGuid) and marks the task done with it. A file that
// is no image marks its task failed (State 2).
// It takes the waiting preview conversions (DmsFileConversion, state 5000, queued by the preview) the same way:
// ImageConverter makes a JPEG of the image with SkiaSharp, PdfConverter hands the document to LibreOffice
// (soffice --convert-to pdf); the converted file is stored as "{key}{extension}" and the conversion marked done
// (5200) with its key, or failed (5300) with the error.
// Settings (environment): ConnectionStrings__MelvoZa, StorageRoot, ThumbnailSize.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using MySqlConnector;
using SkiaSharp;

namespace ConverterStandin
{
    public static class Program
    {
        public static void Main()
        {
            string connectionString = Environment.GetEnvironmentVariable("ConnectionStrings__MelvoZa");
            string storageRoot = Environment.GetEnvironmentVariable("StorageRoot");
            int size = int.TryParse(Environment.GetEnvironmentVariable("ThumbnailSize"), out int s) ? s : 128;
            while (true)
            {
                try
                {
                    using (var connection = new MySqlConnection(connectionString))
                    {
                        connection.Open();
                        ConvertWaitingTasks(connection, storageRoot, size);
                        ConvertWaitingConversions(connection, storageRoot);
                    }
                }
                catch (MySqlException)
                {
                    // The server has not made the tables yet.
                }
                Thread.Sleep(500);
            }
        }

        private static void ConvertWaitingTasks(MySqlConnection connection, string storageRoot, int size)
        {
            var select = new MySqlCommand("select TaskId, FileVerId from DmsThumbnailTask where State = 0", connection);
            var tasks = new System.Collections.Generic.List<(int TaskId, int FileVerId)>();
            using (var reader = select.ExecuteReader())
            {
                while (reader.Read())
                {
                    tasks.Add((reader.GetInt32(0), reader.GetInt32(1)));
                }
            }
            foreach (var task in tasks)
            {
                string key = Guid.NewGuid().ToString("N") + "thumbnails";
                byte[] thumbnail = MakeThumbnail(Path.Combine(storageRoot, "files", task.FileVerId.ToString()), size);
                if (thumbnail != null)
                {
                    string folder = Path.Combine(storageRoot, "conversions", task.FileVerId.ToString());
                    Directory.CreateDirectory(folder);
                    File.WriteAllBytes(Path.Combine(folder, key + ".jpg"), thumbnail);
                    Execute(connection, "insert into DmsFileVerGuid (FileVerId, ConvKey, FileExtName) values (@verId, @key, '.jpg')", ("@verId", task.FileVerId), ("@key", key));
                }
                Execute(connection, "update DmsThumbnailTask set State = @state, ThumbnailPath = @key where TaskId = @id", ("@state", thumbnail == null ? 2 : 1), ("@key", key), ("@id", task.TaskId));
            }
        }

        private static void ConvertWaitingConversions(MySqlConnection connection, string storageRoot)
        {
            var select = new MySqlCommand("select Id, FileVerId, FileExtName, ConversionType from DmsFileConversion where ConversionState = 5000 order by Priority desc, Id", connection);
            var conversions = new System.Collections.Generic.List<(int Id, int FileVerId, string ExtName, string Type)>();
            using (var reader = select.ExecuteReader())
            {
                while (reader.Read())
                {
                    conversions.Add((reader.GetInt32(0), reader.GetInt32(1), reader.IsDBNull(2) ? "" : reader.GetString(2), reader.IsDBNull(3) ? "" : reader.GetString(3)));
                }
            }
            foreach (var conversion in conversions.Where(c => c.Type == "ImageConverter" || c.Type == "PdfConverter"))
            {
                string key = Guid.NewGuid().ToString("N");
                string extension = conversion.Type == "ImageConverter" ? ".jpg" : ".pdf";
                string source = Path.Combine(storageRoot, "files", conversion.FileVerId.ToString());
                string imageSize = "";
                try
                {
                    byte[] converted;
                    if (conversion.Type == "ImageConverter")
                    {
                        using (SKBitmap image = SKBitmap.Decode(source) ?? throw new InvalidDataException("not an image"))
                        using (SKData data = image.Encode(SKEncodedImageFormat.Jpeg, 90))
                        {
                            converted = data.ToArray();
                            imageSize = image.Width + "*" + image.Height;
                        }
                    }
                    else
                    {
                        converted = ConvertToPdf(source, conversion.ExtName);
                    }
                    string folder = Path.Combine(storageRoot, "conversions", conversion.FileVerId.ToString());
                    Directory.CreateDirectory(folder);
                    File.WriteAllBytes(Path.Combine(folder, key + extension), converted);
                    Execute(connection, "insert into DmsFileVerGuid (FileVerId, ConvKey, FileExtName) values (@verId, @key, @ext)", ("@verId", conversion.FileVerId), ("@key", key), ("@ext", extension));
                    Execute(connection, "update DmsFileConversion set ConversionState = 5200, ConversionFileKey = @key, ConversionFileName = @name, ConversionFileLength = @length, ImageSize = @size where Id = @id",
                        ("@key", key), ("@name", key + extension), ("@length", converted.LongLength), ("@size", imageSize), ("@id", conversion.Id));
                }
                catch (Exception ex) when (!(ex is MySqlException))
                {
                    Execute(connection, "update DmsFileConversion set ConversionState = 5300, ConversionError = @error where Id = @id", ("@error", ex.Message), ("@id", conversion.Id));
                }
            }
        }

        /// <summary>
        /// The document as PDF, made by LibreOffice in a folder of its own.
        /// </summary>
        private static byte[] ConvertToPdf(string source, string extName)
        {
            string work = Path.Combine(Path.GetTempPath(), "converter-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(work);
            try
            {
                string input = Path.Combine(work, "source" + extName);
                File.Copy(source, input);
                var start = new System.Diagnostics.ProcessStartInfo("soffice", $"-env:UserInstallation=file://{work}/profile --headless --convert-to pdf --outdir {work} {input}")
                {
                    RedirectStandardOutput = true,
                    RedirectStandardError = true
                };
                using (var process = System.Diagnostics.Process.Start(start))
                {
                    process.StandardOutput.ReadToEnd();
                    process.WaitForExit(120000);
                }
                string output = Path.Combine(work, "source.pdf");
                return File.Exists(output) ? File.ReadAllBytes(output) : throw new InvalidDataException("LibreOffice made no PDF");
            }
            finally
            {
                Directory.Delete(work, true);
            }
        }

        private static byte[] MakeThumbnail(string path, int size)
        {
            using (SKBitmap image = File.Exists(path) ? SKBitmap.Decode(path) : null)
            {
                if (image == null)
                {
                    return null;
                }
                float scale = Math.Min(1f, Math.Min((float)size / image.Width, (float)size / image.Height));
                var info = new SKImageInfo(Math.Max(1, (int)(image.Width * scale)), Math.Max(1, (int)(image.Height * scale)));
                using (SKBitmap resized = image.Resize(info, new SKSamplingOptions(SKFilterMode.Linear)))
                using (SKData data = resized.Encode(SKEncodedImageFormat.Jpeg, 90))
                {
                    return data.ToArray();
                }
            }
        }

        private static void Execute(MySqlConnection connection, string sql, params (string Name, object Value)[] values)
        {
            var command = new MySqlCommand(sql, connection);
            foreach (var value in values)
            {
                command.Parameters.AddWithValue(value.Name, value.Value);
            }
            command.ExecuteNonQuery();
        }
    }
}
