/*
 * Group row used for import. Each instance gets a fresh GUID id, plus the import outcome and
 * message.
 */
using System;
using MelvoZa.Dto.Org;

namespace MelvoZa.WebApiServer.Models
{
    public class GroupImportModel : GroupModel
    {
        public GroupImportModel()
        {
            id = Guid.NewGuid().ToString();
        }

        public ImportExportResult importResult { get; set; }

        public string importMessage { get; set; }
    }
}
