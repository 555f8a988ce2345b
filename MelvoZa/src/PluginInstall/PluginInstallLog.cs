using System;
using System.ComponentModel.DataAnnotations;

namespace MelvoZa.PluginInstall
{
    /// <summary>
    /// One download or installation of a client plug-in: where (address) which plug-in type of which version was
    /// installed, with which state, when.
    /// </summary>
    public class PluginInstallLog
    {
        [Key]
        public int Id { get; set; }

        public string InstallAddress { get; set; }

        public string TargetVersion { get; set; }

        public string PluginType { get; set; }

        public string Statu { get; set; }

        public DateTime InstallTime { get; set; }
    }
}
