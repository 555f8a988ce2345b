using System.Collections.Generic;

namespace MelvoZa.OCR
{
    /// <summary>
    /// The tasks (comma-separated ids) whose recognition status is set.
    /// </summary>
    public class EDoc2OCRTaskDiscernModel
    {
        public string Ids { get; set; }

        public int Status { get; set; }
    }

    /// <summary>
    /// The tasks (comma-separated ids) whose verification state is set.
    /// </summary>
    public class EDoc2OCRTaskVerifiedModel
    {
        public string Ids { get; set; }

        public int CheckState { get; set; }
    }

    /// <summary>
    /// A page (from 1) of the tasks of a status (any when negative) whose file name contains FileName.
    /// </summary>
    public class EDoc2OCRTaskSearchModel
    {
        public int PageNum { get; set; }

        public int PageSize { get; set; }

        public int Status { get; set; } = -1;

        public string FileName { get; set; }
    }

    /// <summary>
    /// The latest task of a file version.
    /// </summary>
    public class EDoc2OCRTaskSearchForContentModel
    {
        public int FileId { get; set; }

        public int FileVerId { get; set; }
    }

    /// <summary>
    /// A task as listed.
    /// </summary>
    public class EDoc2OCRTaskOutModel : EDoc2OCRTask
    {
    }

    /// <summary>
    /// How many tasks there are, by recognition status (type 1) or by verification state (other types).
    /// </summary>
    public class EDoc2OCRTaskCountOutModel
    {
        public int Total { get; set; }

        public Dictionary<int, int> Counts { get; set; }
    }
}
