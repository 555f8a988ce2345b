/*
 * Request to delete logs of the listed types, with an optional end date.
 */
using System;
using System.Collections.Generic;
using MelvoZa.Dto.Org;

namespace MelvoZa.WebApiServer.Models
{
    public class LogDeleteModel
    {
        public List<LogType> logType { get; set; }
        public DateTime? endDate { get; set; }
    }
}
