/*
 * Answers GMP permission queries for annotations and comments by decoding the incident string
 * alone, without reading any stored data. The string holds sections split by '$': Annotation reads
 * the first section and Comment reads the second. Each section has four comma fields: an enable
 * flag, an allow flag, a start-end id range and a deletable flag. Both actions expand the range
 * into one entry per id and reply with code 200 and the result, or with code 400 and a message
 * when the input does not fit this form.
 */
using MelvoZa.WebApiServer.Common;
using MelvoZa.WebApiServer.Controllers;
using MelvoZa.WebApiServer.Models;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;

namespace MelvoZa.WebApiServer.Areas.Api.Controllers
{
    [Route("gmp")]
    [ApiController]
    public class GMPAnnotation : Controller
    {
        // 权限范围（起始-结束编号）最多包含的编号数
        private const int MaxScopeIds = 100000;

        /// <summary>
        /// Example: incident "1,1,5-7,0$1,0,1-2,1" gives annotate true and ids 5, 6 and 7, each
        /// with deletable false. A first field other than "1" gives the 自定义错误 message, and a field
        /// count other than four keeps the generic 参数错误.
        /// </summary>
        [Route("annotation/permission")]
        [HttpGet]
        public JsonResult Annotation(int fileId, int fileVerId, string userId, string incident)
        {
            string msg = string.Empty;

            msg = "参数错误";

            if(!incident.IsNullOrEmpty())
            {
                var a0 = incident.Split('$')[0];
                string[] incidents = a0.Split(',');
                if (incidents.Length == 4)
                {
                    if (incidents[0] == "1")
                    {
                        AnnotationResult ar = new AnnotationResult();
                        // A negative bound adds an extra '-', so the split no longer yields two
                        // parts and the request gets the range-format message.
                        var scopes = incidents[2].Split('-');
                        if (scopes.Length == 2)
                        {

                            ar.annotations = new List<annotations>();
                            ar.annotate = incidents[1] == "1";
                            int start = 0;
                            // TryParse leaves a bound that fails to parse at 0, so "x-3" is read
                            // as 0-3 and yields ids 0 to 3.
                            int.TryParse(scopes[0], out start);
                            int end = 0;
                            int.TryParse(scopes[1], out end);
                            // The subtraction is done in long so it cannot overflow. A difference
                            // of 99999 is still accepted, which gives at most 100000 ids, and a
                            // larger range returns the generic 参数错误 message.
                            if ((long)end - start >= MaxScopeIds)
                            {
                                return Json(new { code = 400, msg = msg });
                            }
                            // The counter is long so that i <= end still terminates when end is
                            // int.MaxValue. If end is below start, no ids are added and an empty
                            // list is returned with code 200.
                            for (long i = start; i <= end; i++)
                            {
                                ar.annotations.Add(new MelvoZa.WebApiServer.Areas.Api.Controllers.annotations() { id = (int)i, deletable = incidents[3] == "1" });
                            }
                            return Json(new { code = 200, data = ar });
                        }
                        else
                        {
                            msg = "参数错误，第三个数必须是“-”分隔的数字";
                        }
                    }
                    else
                    {
                        msg = "自定义错误";
                    }
                }
            }
            return Json(new { code = 400, msg = msg });
        }
        [Route("comment/permission")]
        [HttpGet]
        public JsonResult Comment(int fileId, int fileVerId, string userId, string incident, int annotationId)
        {
            string msg = string.Empty;
            msg = "参数错误";
            // Comment reads the section after the first '$', so it requires that separator,
            // whereas Annotation also accepts a string with no '$'. Past this point both parse the
            // same way.
            if (!incident.IsNullOrEmpty()&&incident.Split('$').Length>1)
            {
                var a0 = incident.Split('$')[1];
                string[] incidents = a0.Split(',');
                if (incidents.Length == 4)
                {
                    if (incidents[0] == "1")
                    {
                        CommentResult ar = new CommentResult();
                        var scopes = incidents[2].Split('-');
                        if (scopes.Length == 2)
                        {
                            ar.comments = new List<comments>();
                            ar.comment = incidents[1] == "1";
                            int start = 0;
                            int.TryParse(scopes[0], out start);
                            int end = 0;
                            int.TryParse(scopes[1], out end);
                            if ((long)end - start >= MaxScopeIds)
                            {
                                return Json(new { code = 400, msg = msg });
                            }
                            for (long i = start; i <= end; i++)
                            {
                                ar.comments.Add(new comments() { id = (int)i, deletable = incidents[3] == "1" });
                            }

                            return Json(new { code = 200, data = ar });
                        }
                        else
                        {
                            msg = "参数错误，第三个数必须是“-”分隔的数字";
                        }
                    }
                    else
                    {
                        msg = "自定义错误";
                    }
                }
            }
            
            return Json(new { code = 400, msg = msg });
        }




    }

    public class AnnotationResult
    {
        public bool annotate { set; get; }
        public List<annotations> annotations { set; get; }
    }

    public class annotations
    {
        public int id { set; get; }
        public bool deletable { set; get; }
    }

    public class CommentResult
    {
        public bool comment { set; get; }
        public List<comments> comments { set; get; }
    }

    /// <summary>
    /// comments adds nothing to annotations, so comment entries carry the same id and deletable
    /// fields.
    /// </summary>
    public class comments:annotations
    {
    }
}
