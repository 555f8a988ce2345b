/*
 * Data holder grouping one folder record with a list of security levels and a list of per-security
 * counts; it has no behaviour.
 */
using MelvoZa.Document;
using System.Collections.Generic;

namespace MelvoZa.Website.Core.Model
{
    public class FolderSecModel
    {
        public List<SecLevel> Sec { get; set; }

        public int M1 { get; set; }

        public int M2 { get; set; }

        public int M3 { get; set; }

        public int M4 { get; set; }
        public List<SecurityCount> SecurityList { get; set; }
        public EDoc2FolderInfo Edoc2FolderInfo { get; set; } 
    }
}
