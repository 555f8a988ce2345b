// Stand-in for the conversion service (a separate server in the full product). It polls the waiting thumbnail
// tasks that ConversionManagement.ReAddThumbnailTask queues, reads the version's data from the storage root,
// makes a JPEG thumbnail (fitting ThumbnailSize pixels, 128 by default) with SkiaSharp, stores it as the converted
// file "{key}.jpg" of the version, registers the key (DmsFileVerGuid) and marks the task done with it. A file that
// is no image marks its task failed (State 2).
// Settings (environment): ConnectionStrings__MelvoZa, StorageRoot, ThumbnailSize.
using System;
using System.IO;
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
