/*
 * Two constructors fill the inherited FileHandle state: file and version ids, the convert-storage
 * type, the watermark and file option strings, and a string dictionary of query parameters. The
 * HttpContext form also keeps the request and context; the dictionary form takes Queries as given
 * and does not set Request or CurrentHttpContext.
 */
using MelvoZa.Document;
using MelvoZa.Dto;
using MelvoZa.Package.Log;
using MelvoZa.Website.Core.Preview;
using JWT;
using JWT.Algorithms;
using JWT.Serializers;
using Microsoft.AspNetCore.Http;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;

namespace MelvoZa.Website.Download
{
    public class DownloadFileHandle : FileHandle
    {
       
        public DownloadFileHandle(int fileid, int fileverid, HttpContext context, string convStorType = "", string notWatermark = "", string notfile = "")
        {
            this.FileId = fileid;
            this.FileVerId = fileverid;
            this.notWatermark = notWatermark;
            this.notFile = notfile;
            this.ConvStorType = convStorType;
            this.Request = context.Request;
            this.CurrentHttpContext = context;
            // A query key with several values becomes one comma-joined string through
            // StringValues.ToString.
            this.Queries = Request.Query.ToDictionary(s => s.Key, s => s.Value.ToString()); ;
        }

        public DownloadFileHandle(int fileid, int fileverid, Dictionary<string, string> queries, string convStorType = "", string notWatermark = "", string notfile = "")
        {
            this.FileId = fileid;
            this.FileVerId = fileverid;
            this.notWatermark = notWatermark;
            this.notFile = notfile;
            this.ConvStorType = convStorType;
            this.Queries = queries;
        }
    }
}
