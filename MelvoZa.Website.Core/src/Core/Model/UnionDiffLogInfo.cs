/*
 * Standalone holder for a result code, untyped change entries and the last operation id.
 */
using System.Collections.Generic;

namespace MelvoZa.Website.Core.Model
{
    public class UnionDiffLogInfo
    {
        public int ResultCode { get; set; }

        public IList<object> ChangeList { get; set; }

        public string LastOperationId { get; set; }
    }
}
