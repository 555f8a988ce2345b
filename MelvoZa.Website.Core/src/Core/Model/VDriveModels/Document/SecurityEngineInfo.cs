/*
 * Adds one IsOpen flag to the shared result code and message.
 */
namespace MelvoZa.Website.Core.Model.VDriveModels.Document
{
    public class SecurityEngineInfo : ResultInfo
    {
        /// <summary>
        ///     保密引擎是否开启
        /// </summary>
        public bool IsOpen { set; get; }
    }
}
