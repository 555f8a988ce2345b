using System;

namespace MelvoZa.LogAnalysis
{
    /// <summary>
    /// One recorded call: where it came in, the method, its arguments and answer, and when it ran.
    /// </summary>
    public class LogAnalysisMessageModel
    {
        public PatternInterceptModuleEnum InterceptModuleId { get; set; }

        public string MethodName { get; set; }

        public string MethodArgs { get; set; }

        public string MethodReturn { get; set; }

        public DateTime CallStartTime { get; set; }

        public DateTime CallEndTime { get; set; }
    }
}
