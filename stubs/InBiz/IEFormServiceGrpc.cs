// Stand-in for the InBiz form service contract: copies the form record of a meta type.
using System.Threading.Tasks;

namespace MelvoZa.InBiz.Grpc
{
    public interface IEFormServiceGrpc
    {
        /// <summary>
        /// Copies a form record; answers the new record's id, or null when there is none to copy.
        /// </summary>
        Task<string> CopyMetaTypeRecordDataAsync(string metaTypeId, string metaRecordId, string appId, string formId, string token);
    }
}
