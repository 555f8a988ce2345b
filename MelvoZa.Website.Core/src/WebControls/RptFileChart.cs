/*
 * Builds report data for file charts and hands it back by filling a dictionary the caller passes
 * in, reading its inputs from the posted request form. The folder chart sends a date-histogram
 * aggregation to the search index, then turns each returned bucket into a row with start and end
 * times, a label, the new-file count, the summed size and a running total. That running total
 * starts from an SQL count of files created before the range. Sibling methods build similar rows
 * by asking the document management service period by period, count new files for a list of
 * folders, page the files behind a chart point, and build per-day or per-hour space-usage series
 * for three folder paths.
 */
namespace MelvoZa.Website.WebControls
{
    using Document;
    using MelvoZa.Data;
    using MelvoZa.Dto;
    using MelvoZa.Package.ElasticSearch;
    using MelvoZa.Package.Log;
    using MelvoZa.Services;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using Nest;
    using System;
    using System.Collections.Generic;
    using System.Data.Common;
    using System.Linq;

    /// <summary>
    /// Web control whose chart methods each write their output under fixed keys of the result
    /// dictionary, mostly "fileListChart", and share no instance fields; every call reads the
    /// current request Context and the WebsiteUtility singletons.
    /// </summary>
    public class RptfileChart : RichClientControl
    {
        //新增积简易报表
        private void NewFilesInFolderChart(Dictionary<string, object> result)
        {
            // Granularity defaults to 1, which falls to the daily histogram branch, whenever
            // "type" is empty or the literal "null".
            int reportType = 1;
            var answer = new List<Dictionary<string, object>>();
            // The folderId form field must hold an integer; int.Parse throws when it is missing or
            // not numeric.
            int parentFolderID = int.Parse(Context.Request.Form["folderId"].ToString());
            IEDoc2Folder parentFolder;
            WebsiteUtility.Instance.DocumentManagement.GetFolderById(parentFolderID, out parentFolder);
            // A folder whose path begins with "2\\" is queried as folder id 2 instead of its own
            // id, so the whole tree under that path is filtered by that single id.
            if (parentFolder.FolderPath.StartsWith("2\\"))
            {
                parentFolderID = 2;
            }

            //得到时间范围
            var newDateTime = Context.Request.Form["tNew"].ToString().Trim();
            DateTime endTime, startTime;
            // A preset in "tNew" ends the range at the current moment; without one, both ends come
            // from the startTime and endTime form fields parsed with Convert.ToDateTime.
            if (!string.IsNullOrEmpty(newDateTime))
            {
                var timeNow = DateTime.Now;
                endTime = timeNow;
                // The preset code picks how far back the range starts, e.g. "3" gives now minus
                // three calendar months; codes outside 1 to 4 fall back to seven days.
                switch (int.Parse(newDateTime))
                {
                    case 1: /*最近一周*/
                        startTime = timeNow.AddDays(-7); ;
                        break;
                    case 2: /*最近一个月*/
                        startTime = timeNow.AddMonths(-1);
                        break;
                    case 3: /*最近三个月*/
                        startTime = timeNow.AddMonths(-3);
                        break;
                    case 4: /*最近一年*/
                        startTime = timeNow.AddYears(-1);
                        break;
                    default:
                        startTime = timeNow.AddDays(-7);
                        break;
                }
            }
            else
            {
                startTime = Convert.ToDateTime((string)Context.Request.Form["startTime"]);
                endTime = Convert.ToDateTime((string)Context.Request.Form["endTime"]);
            }

            //得到统计性质 （天 周 月）
            var type = (string)Context.Request.Form["type"];
            // When the form has no "type" field, no query is sent and the method returns an empty
            // list under "fileListChart".
            if (type != null)
            {
                if (!(type == "" || type == "null"))
                {
                    reportType = Convert.ToInt32(type);
                }

                // Every branch uses a date-only format, so the query range, the histogram bounds
                // and the bucket keys all drop the time of day.
                var format = string.Empty;

                object json;
                // The three request bodies differ only in the histogram interval: 2 gives weekly
                // buckets, 3 monthly and any other value daily. Each body filters on filepath and
                // filecreatetime, sums filesize per bucket into TotalFileSize, and sets
                // extended_bounds so the range still yields buckets for periods with no files.
                switch (reportType)
                {
                    case 2:
                        format = "yyyy-MM-dd";
                        json = new
                        {
                            query = new
                            {
                                query_string = new
                                {
                                    query = " filepath:" + parentFolderID.ToString() + " AND filecreatetime : [ " + startTime.ToString(format) + " TO " + endTime.ToString(format) + " ]"//查询条件
                                }
                            },
                            from = 0,//从第几条结果开始返回
                            aggs = new //聚合语句
                            {
                                by_day = new
                                {
                                    date_histogram = new
                                    {
                                        //时间字段名称
                                        field = "filecreatetime",
                                        /*
                                          聚合条件 统计的文档的时间周期
                                        year(年) month(月) week(周) day(天) hour(小时) minute(分钟) second(秒)
                                        */
                                        interval = "week",
                                        //时间格式
                                        format = format,
                                        //返回时间限定范围
                                        extended_bounds = new
                                        {
                                            min = startTime.ToString(format),
                                            max = endTime.ToString(format)
                                        }
                                    },
                                    //统计文件大小的sum聚合语句
                                    aggs = new
                                    {
                                        TotalFileSize = new
                                        {
                                            sum = new
                                            {
                                                field = "filesize"
                                            }
                                        }
                                    }
                                }
                            }
                        };
                        break;
                    case 3:
                        format = "yyyy-MM-dd";
                        json = new
                        {
                            query = new
                            {
                                query_string = new
                                {
                                    query = " filepath:" + parentFolderID.ToString() + " AND  filecreatetime : [ " + startTime.ToString(format) + " TO " + endTime.ToString(format) + " ]"//查询条件
                                }
                            },
                            from = 0,//从第几条结果开始返回
                            aggs = new //聚合语句
                            {
                                by_day = new
                                {
                                    date_histogram = new
                                    {
                                        //时间字段名称
                                        field = "filecreatetime",
                                        /*
                                          聚合条件 统计的文档的时间周期
                                        year(年) month(月) week(周) day(天) hour(小时) minute(分钟) second(秒)
                                        */
                                        interval = "month",
                                        //时间格式
                                        format = format,
                                        //返回时间限定范围
                                        extended_bounds = new
                                        {
                                            min = startTime.ToString(format),
                                            max = endTime.ToString(format)
                                        }
                                    },
                                    //统计文件大小的sum聚合语句
                                    aggs = new
                                    {
                                        TotalFileSize = new
                                        {
                                            sum = new
                                            {
                                                field = "filesize"
                                            }
                                        }

                                    }
                                }
                            }
                        };
                        break;
                    default:
                        format = "yyyy-MM-dd";
                        json = new
                        {
                            query = new
                            {
                                query_string = new
                                {
                                    query = "filepath:" + parentFolderID.ToString() + " AND filecreatetime : [ " + startTime.ToString(format) + " TO " + endTime.ToString(format) + " ]"//查询条件
                                }
                            },
                            from = 0,//从第几条结果开始返回
                            aggs = new //聚合语句
                            {
                                by_day = new
                                {
                                    date_histogram = new
                                    {
                                        //时间字段名称
                                        field = "filecreatetime",
                                        /*
                                          聚合条件 统计的文档的时间周期
                                        year(年) month(月) week(周) day(天) hour(小时) minute(分钟) second(秒)
                                        */
                                        interval = "day",
                                        //时间格式
                                        format = format,
                                        //返回时间限定范围
                                        extended_bounds = new
                                        {
                                            min = startTime.ToString(format),
                                            max = endTime.ToString(format)
                                        }
                                    },
                                    //统计文件大小的sum聚合语句
                                    aggs = new
                                    {
                                        TotalFileSize = new
                                        {
                                            sum = new
                                            {
                                                field = "filesize"
                                            }
                                        }

                                    }
                                }
                            }
                        };
                        break;
                }

                //增加SQL计算历史文件总量 
                long fileTotal = 0;
                // The dates are inserted with DateTime's default ToString, so their text follows
                // the current culture.
                string sql = string.Format(@"SELECT count(*) FROM file where  filepath={0}   and   filecreatetime> '{1}' and filecreatetime< '{2}'  ", parentFolderID, DateTime.MinValue, startTime);
                var returnSqlResult = ESClientProvider.GetESSearchClient().SearchBySql(sql);
                // If the SQL call fails or returns no rows, the baseline stays 0; a conversion
                // error is logged and also leaves it at 0.
                if (returnSqlResult.ApiCall.Success && returnSqlResult.Rows.Count > 0)
                {
                    try
                    {
                        fileTotal = returnSqlResult.Rows.First().First().As<long>();
                    }
                    catch (Exception ex)
                    {
                        LogManager.Error("NewFilesReport", ex.ToString());
                        fileTotal = 0;
                    }
                }

                var documentManagement = WebsiteUtility.Instance.DocumentManagement;
                var returnMesg = "";

                // The raw JSON response is returned through the ref string; an empty or whitespace
                // response produces no rows.
                WebsiteUtility.Instance.SearchManagement.IndexAggsSearch("file", JsonConvert.SerializeObject(json), ref returnMesg);

                if (!string.IsNullOrWhiteSpace(returnMesg))
                {
                    // Buckets sit under the aggregation name used in the request body, so the
                    // "by_day" key here must match the name used for all three intervals.
                    JToken prod = JObject.Parse(returnMesg).SelectToken("aggregations.by_day.buckets");

                    // Numbers the week or month buckets 1, 2, 3 in order for their labels; daily
                    // rows are labelled by date instead.
                    int ctNum = 0;

                    foreach (var item in prod)
                    {
                        Dictionary<string, object> dt = new Dictionary<string, object>();

                        var i = item["key_as_string"].ToString();

                        switch (reportType)
                        {
                            // A week bucket's key is the start of its calendar week, so the first
                            // bucket can begin before startTime. The row start is clamped to
                            // startTime and the end is always the key plus six days. For example,
                            // a range starting on a Wednesday shows that Wednesday as the start
                            // and the following Sunday as the end.
                            case 2:
                                ctNum += 1;
                                //开始时间
                                dt["startTime"] = DateTime.Parse(i) < startTime ? startTime : DateTime.Parse(i);

                                //结束时间
                                if (DateTime.Parse(i) < startTime)
                                {
                                    dt["endTime"] = DateTime.Parse(i).AddDays(6);
                                }
                                else
                                {
                                    dt["endTime"] = DateTime.Parse(i).AddDays(6);
                                }

                                //时间标题
                                i = SR.GetString("report_Step") + ctNum.ToString() + SR.GetString("report_Week");
                                break;
                            case 3:
                                // A monthly row ends on the last day of the key's month. From the
                                // 15th of a 30-day month, AddDays(1 - 15) reaches the 1st,
                                // AddMonths(1) reaches the next 1st and AddDays(-1) gives the
                                // 30th.
                                ctNum += 1;
                                //开始时间
                                dt["startTime"] = DateTime.Parse(i) < startTime ? startTime : DateTime.Parse(i);

                                //结束时间
                                dt["endTime"] = DateTime.Parse(i).AddDays(1 - DateTime.Parse(i).Day).AddMonths(1).AddDays(-1);

                                //时间标题
                                i = SR.GetString("report_Step") + ctNum.ToString() + SR.GetString("report_Month");
                                break;
                            default:
                                //开始时间
                                dt["startTime"] = DateTime.Parse(i);

                                //结束时间
                                dt["endTime"] = DateTime.Parse(i);

                                //时间标题
                                i = DateTime.Parse(i).Month.ToString() + SR.GetString("report_Month") + DateTime.Parse(i).Day.ToString() + SR.GetString("report_Day");
                                break;
                        }

                        dt["DateTime"] = i;
                        // doc_count is the number of files created within the bucket's period.
                        dt["NewFilePercent"] = item["doc_count"];
                        // TotalFileSize holds an object with one property; iterating its
                        // properties and taking each one's value stores the sum as a string.
                        foreach (var s in item["TotalFileSize"])
                        {
                            dt["FileSize"] = s.First().ToString();
                        }
                        //累计 fileTotal
                        fileTotal += item["doc_count"].Value<long>();
                        dt["FilePercent"] = fileTotal;

                        answer.Add(dt);
                    }
                }
            }
            // Set on every path, so the caller always finds a list, which may be empty.
            result["fileListChart"] = answer;
        }
        /// <summary>
        /// Sums filetotalSize over the folder's files created between the two times, using the
        /// search client's SQL endpoint. It returns 0 when the call fails, returns no rows or the
        /// value cannot convert to long; the conversion error is logged.
        /// </summary>
        public long fileSize(int folderId, DateTime startTime, DateTime endTime)
        {
            long result = 0;
            string sql = string.Format(@"SELECT SUM(filetotalSize) FROM file where  filepath={0}  and  (filecreateTime between '{1}' and '{2}')  ", folderId, startTime, endTime);
            var returnSqlResult = ESClientProvider.GetESSearchClient().SearchBySql(sql);
            if (returnSqlResult.ApiCall.Success && returnSqlResult.Rows.Count > 0)
            {
                try
                {
                    result = returnSqlResult.Rows.First().First().As<long>();
                }
                catch (Exception ex)
                {
                    LogManager.Error("NewFilesReport", ex.ToString());
                    result = 0;
                }
            }
            return result;
        }
        /// <summary>
        /// Builds one row per calendar day from startTime to endTime inclusive and returns 0; the
        /// rows come back through the out list. ct is the whole-day difference plus one, so a
        /// three-day gap gives four rows.
        /// </summary>
        protected int GetDataTableByDay(int folderId, DateTime startTime, DateTime endTime
            , out List<Dictionary<string, object>> dt)
        {
            var documentManagement = WebsiteUtility.Instance.DocumentManagement;

            dt = new List<Dictionary<string, object>>();
            int ct = (endTime - startTime).Days + 1;

            int ctNum = 0;
            bool ifHis = false;


            for (int i = 0; i < ct; i++)
            {
                Dictionary<string, object> res = new Dictionary<string, object>();
                // Each day runs from its midnight to the next day's midnight, built by formatting
                // the date and re-parsing it to drop the time of day.
                var timeStart = Convert.ToDateTime(startTime.AddDays(i).ToString("yyyy-MM-dd") + " 00:00:00");
                var timeEnd = Convert.ToDateTime(startTime.AddDays(i + 1).ToString("yyyy-MM-dd") + " 00:00:00");
                var fileCount = 0;

                var fileNew = fileCount = documentManagement.GetFilesNewCount(folderId, timeStart, timeEnd);
                // Only the first row asks the service for the total up to the end of its day;
                // later rows add each day's new-file count to that figure, so the service is
                // called once for the total.
                if (!ifHis)
                {
                    ctNum = documentManagement.GetFilesCountByTime(folderId, timeEnd);
                    ifHis = true;
                }
                else
                {
                    ctNum += fileCount;
                }

                res["startTime"] = timeStart;
                res["endTime"] = timeEnd;
                res["FilePercent"] = ctNum.ToString();
                // The row keeps the next-midnight end, while the label uses the day before that
                // end, which is the row's own day.
                timeEnd = timeEnd.AddDays(-1);
                res["DateTime"] = timeEnd.ToString("MM") + SR.GetString("report_Month") + timeEnd.ToString("dd") + SR.GetString("report_Day");
                res["NewFilePercent"] = fileNew.ToString();
                dt.Add(res);
            }

            return 0;
        }

        /// <summary>
        /// Builds weekly rows from Monday to Sunday, where the first period runs from startTime to
        /// the end of its week and is usually partial. It returns 0 and passes the rows back
        /// through the out list.
        /// </summary>
        protected int GetDataTableByWeek(int folderId, DateTime startTime, DateTime endTime
            , out List<Dictionary<string, object>> dt)
        {
            var documentManagement = WebsiteUtility.Instance.DocumentManagement;

            dt = new List<Dictionary<string, object>>();
            var dayWeek = (int)startTime.DayOfWeek;
            //计算第一周的天数
            if (dayWeek == 0)
            {
                // DayOfWeek gives Sunday as 0; mapping it to 7 makes Sunday the last day of the
                // week, so dayF, the number of days left until Sunday, lies between 0 and 6.
                dayWeek = 7;
            }
            var dayF = 7 - dayWeek;

            //和总天数
            var difdayTotal = (endTime - startTime).Days - dayF;
            var ct = difdayTotal / 7;
            if (dayF == 7)
            {
                ct = ct;
            }
            else if (ct == 0 && dayF != 7)
            {
                // With no full week after the first one, a single row is produced; otherwise two
                // rows are added to the full-week count, one for the first partial week and one
                // for the remainder. The 20-day example above gives 4 rows.
                ct++;
            }
            else
            {
                ct += 2;
            }

            var ctNum = 0;
            bool ifHis = false;
            for (int i = 0; i < ct; i++)
            {

                Dictionary<string, object> res = new Dictionary<string, object>();
                var fileNew = 0;
                // The end of each period is the start plus the remaining days, with the time of
                // day dropped by the short-date round trip.
                var timeEnd = Convert.ToDateTime(startTime.AddDays(dayF).ToShortDateString());
                // The last period is clamped to the day after endTime.
                if (timeEnd > endTime)
                {
                    timeEnd = endTime.AddDays(1);
                }
                var timeStart = startTime;
                // After the first period, each start is one day past the previous end, so adjacent
                // periods do not share a boundary day.
                if (i > 0)
                {
                    timeStart = timeStart.AddDays(1);
                }
                // Counting runs to 23:59:59 of the period's end day, so the whole end day is
                // included.
                fileNew = documentManagement.GetFilesNewCount(folderId, timeStart, Convert.ToDateTime(timeEnd.ToString("yyyy-MM-dd") + " 23:59:59"));
                // As with the daily rows, only the first period takes the service's total up to
                // its end, and later periods add their new-file counts to it.
                if (!ifHis)
                {
                    ctNum = documentManagement.GetFilesCountByTime(folderId, Convert.ToDateTime(timeEnd.ToString("yyyy-MM-dd") + " 23:59:59"));
                    ifHis = true;
                }
                else
                {
                    ctNum += fileNew;
                }

                // Later periods start from this end and cover a full seven days.
                startTime = timeEnd;
                dayF = 7;

                res["startTime"] = timeStart;
                res["endTime"] = timeEnd;
                res["FilePercent"] = ctNum.ToString();
                res["DateTime"] = SR.GetString("report_Step") + (i + 1).ToString() + SR.GetString("report_Week");
                res["NewFilePercent"] = fileNew.ToString();
                dt.Add(res);
                timeEnd = timeEnd.AddDays(-1);
            }
            return 0;
        }

        /// <summary>
        /// Builds monthly rows stepping by calendar months from startTime and returns 0, with the
        /// rows passed back through the out list.
        /// </summary>
        protected int GetDataTableByMonth(int folderId, DateTime startTime, DateTime endTime
            , out List<Dictionary<string, object>> dt)
        {
            dt = new List<Dictionary<string, object>>();
            var documentManagement = WebsiteUtility.Instance.DocumentManagement;
            int ctNum = 0;

            // The number of periods is the month difference, plus one when the end's day of month
            // is later than the start's. A start on the 10th and an end two months later on the
            // 20th give 3 periods.
            var ct = (endTime.Year - startTime.Year) * 12 + (endTime.Month - startTime.Month);
            if (endTime.Day > startTime.Day)
            {
                ct++;
            }
            bool ifHis = false;
            for (int i = 0; i < ct; i++)
            {
                Dictionary<string, object> res = new Dictionary<string, object>();
                var fileNew = 0;
                // The first period starts at startTime; later ones start one day after startTime
                // plus i months, so they do not overlap the previous period's end.
                var timeStart = i > 0 ? startTime.AddMonths(i).AddDays(1) : startTime;
                var timeEnd = Convert.ToDateTime(startTime.AddMonths(i + 1));
                // The final period is clamped to the day after endTime, and counting runs to
                // 23:59:59 of the end day.
                if (timeEnd > endTime)
                {
                    timeEnd = endTime.AddDays(1);
                }
                fileNew = documentManagement.GetFilesNewCount(folderId, timeStart, Convert.ToDateTime(timeEnd.ToString("yyyy-MM-dd") + " 23:59:59"));
                // Only the first period asks the service for the total; later ones add each
                // month's new files to the running figure.
                if (!ifHis)
                {
                    ctNum = documentManagement.GetFilesCountByTime(folderId, Convert.ToDateTime(timeEnd.ToString("yyyy-MM-dd") + " 23:59:59"));
                    ifHis = true;
                }
                else
                {
                    ctNum += fileNew;
                }
                res["startTime"] = timeStart;
                res["endTime"] = timeEnd;
                res["FilePercent"] = ctNum.ToString();
                res["DateTime"] = SR.GetString("report_Step") + (i + 1).ToString() + SR.GetString("report_Month");
                res["NewFilePercent"] = fileNew.ToString();
                dt.Add(res);
            }

            return 0;
        }

        /// <summary>
        /// Pages the files behind a chart point: without an endTime it lists files by time from
        /// startTime, and with one it lists files created between the two times.
        /// </summary>
        public void GetFileListOfFileChart(Dictionary<string, object> result)
        {
            string sTime = (string)Context.Request.Form["startTime"];
            string endTime = (string)Context.Request.Form["endTime"];
            string pageIndex = (string)Context.Request.Form["pageIndex"];
            string pageSize = (string)Context.Request.Form["pageSize"];
            string parentFolderId = (string)Context.Request.Form["folderId"];

            DateTime startTime;
            List<IEDoc2File> list = null;
            int count = 0;

            int total = 0;
            // startTime is required; DateTime.Parse throws when it is missing or malformed, and
            // the same holds for int.Parse of folderId, pageIndex and pageSize.
            startTime = DateTime.Parse(sTime);
            if (string.IsNullOrEmpty(endTime))//查询历史纪录
            {
                // count is filled through ref with the number of matching files, while the
                // method's return value is sent back as "result".
                total = WebsiteUtility.Instance.DocumentManagement.GetFilesListByTime(int.Parse(parentFolderId), startTime, int.Parse(pageIndex), int.Parse(pageSize), "", ref count, ref list);
            }
            else//查询时间段
            {
                DateTime time = DateTime.Parse(endTime);
                total = WebsiteUtility.Instance.DocumentManagement.GetFilesNewList(int.Parse(parentFolderId), startTime, time, int.Parse(pageIndex), int.Parse(pageSize), "", ref count, ref list);
            }
            int per = 0;
            // Each file gets the current user's permission on its parent folder; per is shared
            // across the loop and written by the service call through ref.
            foreach (var file in list)
            {
                WebsiteUtility.Instance.DocumentManagement.GetFolderUserPermission(WebsiteUtility.CurrentUser.IdentityId, file.ParentFolderId, ref per);
                file.currentUserPerm = per;
            }
            result["result"] = total;
            result["fileList"] = list;
            // The paging values and the time strings are echoed back as received, not as parsed
            // numbers.
            result["pageIndex"] = pageIndex;
            result["pageSize"] = pageSize;
            result["totalCount"] = count;
            result["startTime"] = sTime;
            result["endTime"] = endTime;
        }

        //公共文件夹统计报表
        private void NewFilesInPubRootChart(Dictionary<string, object> result)
        {
            try
            {
                var newType = Convert.ToInt32(Context.Request.Form["newType"].ToString() == null ? "1" : Context.Request.Form["newType"].ToString().Trim());
                var days = 0;
                // Preset codes map to a number of days: 1, 3, 7, 30, 90, or 365 for any other
                // code.
                switch (newType)
                {
                    case 1://最近一天
                        days = 1;
                        break;
                    case 2://最近三天
                        days = 3;
                        break;
                    case 3://最近一周
                        days = 7;
                        break;
                    case 4://最近一月
                        days = 30;
                        break;
                    case 5://最近三月
                        days = 90;
                        break;
                    default://最近一年
                        days = 365;
                        break;
                }

                DateTime timeNow;
                DateTime endTime;
                var optTime_end = Context.Request.Form["optTimeEnd"].ToString().Trim();
                // A given end date is pushed to the following midnight so the whole chosen day is
                // counted; without one, the end is tomorrow's midnight, which includes all of
                // today.
                if (optTime_end != "")
                {
                    timeNow = Convert.ToDateTime(Context.Request.Form["optTimeEnd"].ToString().Trim());
                    endTime = timeNow.AddDays(1);
                }
                else
                {
                    timeNow = DateTime.Now;
                    timeNow = Convert.ToDateTime(timeNow.ToShortDateString());
                    endTime = timeNow.AddDays(1);
                }
                DateTime optTime_start;
                var optTime_start_text = Context.Request.Form["optTimeStart"].ToString().Trim();
                if (optTime_start_text != "")
                {
                    optTime_start = Convert.ToDateTime(optTime_start_text);
                }
                else
                {
                    // Without a start date, the start is the end minus the preset days, truncated
                    // to a date. For example, code 3 with no dates covers the seven days up to and
                    // including today.
                    timeNow = endTime.AddDays(-days);
                    optTime_start = Convert.ToDateTime(timeNow.ToShortDateString());
                }

                Dictionary<string, object> dt;
                var dataList = new List<Dictionary<string, object>>();
                var documentManagement = WebsiteUtility.Instance.DocumentManagement;
                // IDS is a comma-separated list of folder ids; an entry that is not an integer
                // throws and ends the method through the catch below.
                var folderList = Context.Request.Form["IDS"].ToString().Trim().Split(',');

                int topFolderId;
                // The top public folder id is looked up once and reused to rename every folder in
                // the loop.
                documentManagement.GetTopPublicFolderId(WebsiteUtility.CurrentUserToken, out topFolderId);


                for (int i = 0; i < folderList.Length; i++)
                {
                    int folderId = Convert.ToInt32(folderList[i].ToString());
                    dt = new Dictionary<string, object>();
                    DateTime dateTimStart = optTime_start, dateTimEnd = endTime;

                    //获取文件以及子文件夹的数量
                    var fCount = documentManagement.GetFileCount(folderId);
                    //获取文件列表
                    List<Dictionary<string, object>> dataList2 = new List<Dictionary<string, object>>();
                    // FileCount comes from the service's per-folder count, while NewFileList is
                    // sent as an empty list next to the numeric NewFileListCount.
                    dt["FileCount"] = fCount;

                    //替换文件夹名字
                    IEDoc2Folder nowFolder = null;
                    documentManagement.GetFolderById(folderId, out nowFolder);
                    // A folder that cannot be found still gets a row, with an empty name.
                    if (nowFolder != null)
                    {
                        dt["FolderName"] = ReplacetopFolderName(nowFolder, topFolderId);
                    }
                    else
                    {
                        dt["FolderName"] = "";
                    }

                    //获取新增文件
                    var fNewCount = documentManagement.GetFilesNewCount(folderId, dateTimStart, dateTimEnd);

                    dt["startTime"] = dateTimStart;
                    dt["endTime"] = dateTimEnd;
                    dt["folderId"] = folderId;
                    dt["NewFileList"] = dataList2;
                    dt["NewFileListCount"] = fNewCount;

                    dataList.Add(dt);
                }

                result["fileListChart"] = dataList;
            }
            catch
            {
                ;
            }
        }

        /// <summary>
        /// 重写文件夹名称
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="topFolderId"></param>
        /// <returns></returns>
        private string ReplacetopFolderName(IEDoc2Folder folder, int topFolderId)
        {
            if (folder.FolderId == topFolderId)
            {
                return folder.FolderName.Replace("PublicRoot", WebsiteUtility.GetCompanyName());
            }

            var topPersonalFolderId = 0;
            // The top personal folder id is fetched on every call that does not match the public
            // root.
            WebsiteUtility.Instance.DocumentManagement.GetTopPersonalFolderId(WebsiteUtility.CurrentUserToken, out topPersonalFolderId);

            if (folder.FolderId == topPersonalFolderId)
            {
                // The assignment also writes the new name onto the folder object passed in, not
                // only into the returned value.
                return folder.FolderName = WebsiteUtility.GetPersonalSpaceName();
            }

            return folder.FolderName;
        }



        /// <summary>
        /// Builds space-usage series by day or by hour for the requested range, stored under
        /// "fileListChart" as a dictionary.
        /// </summary>
        private void NewSpacesUseChart(Dictionary<string, object> result)
        {
            var reportType = 1;
            //得到时间范围
            var newDateTime = Context.Request.Form["tNew"].ToString().Trim();
            Dictionary<string, object> dt = new Dictionary<string, object>();
            DateTime endT, startT;
            if (!string.IsNullOrEmpty(newDateTime))
            {
                var timeNow = DateTime.Now;
                endT = timeNow;
                // Every preset starts at midnight: code 1 starts today, 2 seven days back, 3 one
                // month back, and any other code seven days back. Each preset ends at the current
                // moment.
                switch (int.Parse(newDateTime))
                {
                    case 1: /*今天*/
                        startT = DateTime.Parse(timeNow.ToShortDateString());
                        break;
                    case 2: /*最近一周*/
                        startT = DateTime.Parse(timeNow.ToShortDateString()).AddDays(-7);
                        break;
                    case 3: /*最近一个月*/
                        startT = DateTime.Parse(timeNow.ToShortDateString()).AddMonths(-1);
                        break;
                    default:
                        startT = DateTime.Parse(timeNow.ToShortDateString()).AddDays(-7);
                        break;
                }
            }
            else
            {
                var strTime = PageHelper.GetRequestValue("startTime");
                var edTime = PageHelper.GetRequestValue("endTime");
                // Without a start date, the start is the day before the first of the current
                // month, which is the last day of the previous month.
                if (string.IsNullOrEmpty(strTime))
                {
                    var dte = DateTime.Now;
                    strTime = DateTime.Parse(dte.ToString("yyyy-MM-01") + " 00:00:00").AddDays(-1).ToShortDateString();
                }
                // Without an end date, the end is today's date with the time of day dropped.
                if (string.IsNullOrEmpty(edTime))
                {
                    var dte = DateTime.Now;
                    edTime = DateTime.Parse(dte.ToString("yyyy-MM-dd") + " 23:59:59").ToShortDateString();
                }
                startT = Convert.ToDateTime(strTime);
                endT = Convert.ToDateTime(edTime);
            }

            //得到统计性质 （天 周 月）
            var type = (string)Context.Request.Form["type"];
            // When the form has no "type", dt stays an empty dictionary and is stored as is.
            if (type != null)
            {
                if (!(type == "" || type == "null"))
                {
                    reportType = Convert.ToInt32(type);
                }
                // Type 2 selects hourly series; 1 and any other value select daily series.
                switch (reportType)
                {
                    case 1:
                        GetSpaceByDay(startT, endT, out dt);
                        break;
                    case 2:
                        GetSpaceByHour(startT, endT, out dt);
                        break;
                    default:
                        GetSpaceByDay(startT, endT, out dt);
                        break;
                }
            }
            result["fileListChart"] = dt;
        }

        /// <summary>
        /// Fills dt with three usage series for the folder paths "1\\", "7\\" and "2\\", stored
        /// under qiye, team and person, plus day labels under name, and returns 0.
        /// </summary>
        protected int GetSpaceByDay(DateTime startTime, DateTime endTime, out Dictionary<string, object> dt)
        {
            dt = new Dictionary<string, object>();

            var list1 = GetFolderSpaceUsedList(startTime, endTime, "1\\", "%Y-%m-%d");
            var list2 = GetFolderSpaceUsedList(startTime, endTime, "7\\", "%Y-%m-%d");
            var list3 = GetFolderSpaceUsedList(startTime, endTime, "2\\", "%Y-%m-%d");

            List<string> names = new List<string>();
            // One label per whole day between the two times, each formatted as month number, month
            // text, day number and day text.
            var ct = (endTime - startTime).Days;
            for (int i = 0; i < ct; i++)
            {
                names.Add(startTime.AddDays(i).ToString("MM") + SR.GetString("report_Month") + startTime.AddDays(i).ToString("dd") + SR.GetString("report_Day"));
            }

            dt["qiye"] = list1;
            dt["team"] = list2;
            dt["person"] = list3;
            dt["name"] = names;
            return 0;
        }



        /// <summary>
        /// Returns a usage series that opens with the value at startTime, followed by one value per
        /// day offset. Days with no entry repeat the previous value.
        /// </summary>
        private List<decimal> GetFolderSpaceUsedList(DateTime startTime, DateTime endTime, string folderPath, string format)
        {

            var documentManagement = WebsiteUtility.Instance.DocumentManagement;

            List<decimal> list = new List<decimal>();

            // Entries come back through the out list, grouped by the given date format string.
            documentManagement.GetSpaceUsedList(folderPath, format, startTime, endTime, out var list1);

            if (list1.Count > 0)
            {
                var firstDateTime = DateTime.Parse(list1[0].FileDate);

                // When the first entry is not dated startTime, the opening value is queried for
                // startTime alone and falls back to 0 if nothing is returned.
                if (firstDateTime.ToShortDateString() != startTime.ToShortDateString())
                {
                    documentManagement.GetSpaceUsedList(folderPath, format, startTime, startTime, out List<IEDoc2SpaceUsedEntity> temp);
                    if (temp.Count > 0)
                    {
                        list.Add(temp[0].TotalSize);
                    }
                    else
                    {
                        list.Add(0);
                    }
                }
                else
                {
                    list.Add(list1[0].TotalSize);
                }
            }
            else
            {
                // No entries at all give an opening value of 0, which the loop below then carries
                // forward.
                list.Add(0);
            }

            var ct = (endTime - startTime).Days;

            // Matching is by calendar day whatever the format. With entries of 50 on day 0 and 80
            // on day 2, and a three-day span, the series is 50, 50, 50, 80.
            for (int i = 0; i < ct; i++)
            {
                var tt = list1.Find(x => DateTime.Parse(x.FileDate).ToShortDateString() == startTime.AddDays(i).ToShortDateString());
                if (tt != null)
                {
                    list.Add(tt.TotalSize);
                }
                else
                {
                    // Carrying the last value forward keeps the series the same length as the day
                    // count and avoids gaps on days without a stored entry.
                    list.Add(list[list.Count - 1]);
                }
            }

            return list;
        }


        /// <summary>
        /// Fills dt like the daily version but asks for entries grouped by hour, and returns 0.
        /// </summary>
        protected int GetSpaceByHour(DateTime startTime, DateTime endTime, out Dictionary<string, object> dt)
        {
            dt = new Dictionary<string, object>();

            var list1 = GetFolderSpaceUsedList(startTime, endTime, "1\\", "%Y-%m-%d %H");
            var list2 = GetFolderSpaceUsedList(startTime, endTime, "7\\", "%Y-%m-%d %H");
            var list3 = GetFolderSpaceUsedList(startTime, endTime, "2\\", "%Y-%m-%d %H");

            List<string> names = new List<string>();
            // Labels come from the Hours component of the span and run 0:00, 1:00, and upward.
            var ct = (endTime - startTime).Hours;
            for (int i = 0; i < ct; i++)
            {
                names.Add(i.ToString() + ":00");
            }

            dt["qiye"] = list1;
            dt["team"] = list2;
            dt["person"] = list3;
            dt["name"] = names;
            return 0;
        }


    }



}
