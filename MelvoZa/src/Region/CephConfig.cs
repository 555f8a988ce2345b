namespace MelvoZa.Region
{
    /// <summary>
    /// Where an object storage (S3 protocol) is reached and with which keys.
    /// </summary>
    public class CephConfig
    {
        public string Endpoint { get; set; }

        public string AccessKey { get; set; }

        public string SecretKey { get; set; }

        public string BucketName { get; set; }
    }
}
