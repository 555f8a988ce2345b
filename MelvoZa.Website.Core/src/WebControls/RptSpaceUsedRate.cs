/*
 * Builds chart data for a folder's file report from posted form fields: a time range, either a
 * preset or explicit dates, and a grouping by day, week or month. NewFileSizeInFolderChart works
 * out the range and grouping, calls one of the three GetDataTableBy helpers, and stores the list
 * it fills under result["fileListChart"]. Each helper splits the range into periods. For each
 * period it asks the document management service for a running total up to the period end and for
 * the files added inside the period, and adds one dictionary for each period that has at least one
 * new file. The weekly helper calls GetFileTotalSizeByTime and GetFileTotalSizeNew where the
 * others call GetFilesCountByTime and GetFilesNewCount, and it stores the results under the same
 * keys.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MelvoZa.Document;
using MelvoZa.Services;
using MelvoZa.Website;
using MelvoZa.Website.Core;

namespace MelvoZa.Website.WebControls
{
    /// <summary>
    /// 使用量查询
    /// </summary>
    public class RptSpaceUsedRate : RichClientControl
    {
        /// <summary>
        /// 获取使用量查询报表信息。
        /// </summary>
        /// <param name="result">词典。</param>
        public void GetSpaceUsedRate(Dictionary<string, object> result)
        {
        }

        /// <summary>
        /// 新建文件滚存统计
        /// </summary>
        /// <param name="result"></param>
        private void NewFileSizeInFolderChart(Dictionary<string, object> result)
        {
            IDocumentManagement dm = WebsiteUtility.Instance.DocumentManagement;
            int folderId = int.Parse(Context.Request.Form["folderId"]);
            string tNew = Context.Request.Form["tNew"].ToString().Trim();
            List<Dictionary<string, object>> readByDayList = new List<Dictionary<string, object>>();
            DateTime startTime;
            DateTime endTime;
            // A non-empty tNew picks a preset window that ends now; otherwise startTime and
            // endTime come from the form and are parsed with Convert.ToDateTime.
            if (!string.IsNullOrEmpty(tNew))
            {
                DateTime time = DateTime.Now;
                endTime = time;
                // Unknown preset values fall back to the last seven days, the same as case 1.
                switch (int.Parse(tNew))
                {
                    case 1:     // 最近7天
                        startTime = time.AddDays(-7);
                        break;
                    case 2:     // 最近1个月
                        startTime = time.AddMonths(-1);
                        break;
                    case 3:     // 最近3个月
                        startTime = time.AddMonths(-3);
                        break;
                    case 4:     // 最近1年
                        startTime = time.AddYears(-1);
                        break;
                    default:
                        startTime = time.AddDays(-7);
                        break;
                }
            }
            else
            {
                startTime = Convert.ToDateTime(Context.Request.Form["startTime"]);
                endTime = Convert.ToDateTime(Context.Request.Form["endTime"]);
            }
            // type defaults to 1, the daily grouping, and keeps that value when the field is empty
            // or holds the literal text "null".
            int type = 1;
            string typeValue = (string) Context.Request.Form["type"];
            // When the type field is absent entirely, no helper runs and the chart list stays
            // empty.
            if (typeValue != null)
            {
                if (typeValue != "" && typeValue != "null")
                    type = Convert.ToInt32(typeValue);
                switch (type)
                {
                    case 2:
                        {
                            GetDataTableByWeek(folderId, startTime, endTime, out readByDayList);
                            break;
                        }
                    case 3:
                        {
                            GetDataTableByMonth(folderId, startTime, endTime, out readByDayList);
                            break;
                        }
                    default:
                        {
                            GetDataTableByDay(folderId, startTime, endTime, out readByDayList);
                            break;
                        }
                }
            }
            // result is filled in place, and the caller receives the rows through this key.
            result["fileListChart"] = readByDayList;
        }
        #region by 天
        /// <summary>
        /// Walks the range one calendar day at a time, adds rows to dt in date order and returns 0.
        /// </summary>
        protected int GetDataTableByDay(int folderId, DateTime startTime, DateTime endTime, out List<Dictionary<string, object>> dt)
        {
            IDocumentManagement dm = WebsiteUtility.Instance.DocumentManagement;
            List<IEDoc2File> newList = null;
            dt = new List<Dictionary<string, object>>();
            // TimeSpan.Days drops any partial day, and the +1 takes in the day that holds endTime.
            // The 7-day preset gives a span of exactly 7 days, so 8 days are walked, from the
            // start day through today.
            int dayindex = (endTime - startTime).Days + 1;
            Dictionary<string, object> fileIn;
            List<Dictionary<string, object>> newFileList;
            for (int i = 0; i < dayindex; i++)
            {
                fileIn = new Dictionary<string, object>();
                newFileList = new List<Dictionary<string, object>>();
                int filePercent = 0;
                int newFilePercent = 0;
                // Each day is bounded by 00:00:00 and 23:59:59 timestamps built from its date
                // text, so the time of day in startTime does not shift the windows.
                DateTime dayEndTimeInfo = Convert.ToDateTime(startTime.AddDays(i).ToString("yyyy-MM-dd") + " 23:59:59");
                //总共
                DateTime dayDateTimeInfo = Convert.ToDateTime(startTime.AddDays(i).ToString("yyyy-MM-dd") + " 00:00:00");
                // This is the running total of files up to the end of the day, not only that day's
                // files.
                filePercent = dm.GetFilesCountByTime(folderId, dayEndTimeInfo);

                //新增
                dm.GetFilesNewList(folderId, dayDateTimeInfo, dayEndTimeInfo, out newList);
                // Days with no new files are left out of dt, so the chart can have gaps and fewer
                // rows than dayindex.
                if (newList != null && newList.Count != 0)
                {
                    if (newList != null && newList.Count > 0)
                    {
                        foreach (IEDoc2File file in newList)
                        {
                            var newFile = new Dictionary<string, object>();
                            newFile["fileName"] = file.FileName;
                            newFile["ParentFolderId"] = file.ParentFolderId;
                            newFile["fileId"] = file.FileId;
                            newFileList.Add(newFile);
                        }
                    }
                    newFilePercent = dm.GetFilesNewCount(folderId, dayDateTimeInfo, dayEndTimeInfo);
                    fileIn["FilePercent"] = filePercent.ToString();
                    // The label is the month number and the day number, each followed by a
                    // localized unit string.
                    fileIn["DateTime"] = dayEndTimeInfo.ToString("MM") + SR.GetString("report_Month") + dayEndTimeInfo.ToString("dd") + SR.GetString("report_Day");
                    fileIn["NewFilePercent"] = newFilePercent.ToString();
                    fileIn["NewFileList"] = newFileList;
                    fileIn["NewFileListCount"] = newFileList == null ? 0 : newFileList.Count;
                    dt.Add(fileIn);
                }
            }
            return 0;
        }
        #endregion

        #region by 周
        /// <summary>
        /// Splits the range at week boundaries, with Monday as day 1 and Sunday as day 7, and
        /// returns 0.
        /// </summary>
        protected int GetDataTableByWeek(int folderId, DateTime startTime, DateTime endTime, out List<Dictionary<string, object>> dt)
        {
            IDocumentManagement dm = WebsiteUtility.Instance.DocumentManagement;
            List<IEDoc2File> newList = null;
            Dictionary<string, object> fileIn;
            dt = new List<Dictionary<string, object>>();
            // Maps DayOfWeek names to positions so the number of days left until Sunday can be
            // worked out from startTime.
            Hashtable ht = new Hashtable();
            ht["Monday"] = "1";
            ht["Tuesday"] = "2";
            ht["Wednesday"] = "3";
            ht["Thursday"] = "4";
            ht["Friday"] = "5";
            ht["Saturday"] = "6";
            ht["Sunday"] = "7";
            //当前周中需要统计的天数
            int nowweekDays = 7 - Convert.ToInt32(ht[startTime.DayOfWeek.ToString()].ToString());//距最近的星期天

            //计算相差几周
            int weeksIndex;
            // Week count is one when no days remain after the first partial week, and two more
            // than the full weeks otherwise. For example, a Wednesday start, a span
            // of 20 days and 4 days in the first week give (20 - 4) / 7 = 2, so 4 weeks.
            if (((endTime - startTime).Days - nowweekDays) <= 0)
                weeksIndex = ((endTime - startTime).Days - nowweekDays) / 7 + 1;
            else
                weeksIndex = ((endTime - startTime).Days - nowweekDays) / 7 + 2;



            for (int i = 0; i < weeksIndex; i++)
            {
                fileIn = new Dictionary<string, object>();
                List<Dictionary<string, object>> newFileList = new List<Dictionary<string, object>>();
                int filePercent = 0;
                int newFilePercent = 0;

                // The period end is the midnight after the boundary day: the short-date round trip
                // drops the time, then one day is added. For a Wednesday start, nowweekDays is 4,
                // so the first window ends at the start of the following Monday.
                DateTime weekEndTimeInfo = startTime.AddDays(nowweekDays);
                weekEndTimeInfo = Convert.ToDateTime(weekEndTimeInfo.ToShortDateString());
                weekEndTimeInfo = weekEndTimeInfo.AddDays(1);
                // The final week is capped at one day past endTime, so a last partial week still
                // covers endTime.
                if (weekEndTimeInfo > endTime)
                    weekEndTimeInfo = endTime.AddDays(1);
                // The start is startTime, so the window runs from the previous week boundary and
                // includes that boundary day.
                DateTime weekDateTimeInfo = startTime;

                //总共
                filePercent = dm.GetFileTotalSizeByTime(folderId, weekEndTimeInfo);
                newFilePercent = dm.GetFileTotalSizeNew(folderId, weekDateTimeInfo, weekEndTimeInfo);
                //新增
                dm.GetFilesNewList(folderId, weekDateTimeInfo, weekEndTimeInfo, out newList);
                // Each later week starts where the previous one ended and spans seven days. This
                // runs before the empty check, so skipped weeks still move the window forward.
                startTime = weekEndTimeInfo;
                nowweekDays = 7;
                if (newList != null && newList.Count != 0)
                {
                    if (newList != null && newList.Count > 0)
                    {
                        foreach (IEDoc2File file in newList)
                        {
                            var newFile = new Dictionary<string, object>();
                            newFile["fileName"] = file.FileName;
                            newFile["ParentFolderId"] = file.ParentFolderId;
                            newFile["fileId"] = file.FileId;
                            newFileList.Add(newFile);
                        }
                    }
                    fileIn["FilePercent"] = filePercent.ToString();
                    weekEndTimeInfo = weekEndTimeInfo.AddDays(-1);
                    // Labels count loop iterations, so a week that is skipped leaves a gap in the
                    // numbering instead of renumbering the weeks after it.
                    fileIn["DateTime"] = "第" + (i + 1).ToString() + SR.GetString("report_Week");
                    fileIn["NewFilePercent"] = newFilePercent.ToString();
                    fileIn["NewFileList"] = newFileList;
                    fileIn["NewFileListCount"] = newFileList == null ? 0 : newFileList.Count;
                    dt.Add(fileIn);
                }
            }
            return 0;
        }
        #endregion

        #region by 月
        /// <summary>
        /// Splits the range into month-long periods counted from startTime's day of month, not by
        /// calendar months, and returns 0.
        /// </summary>
        protected int GetDataTableByMonth(int folderId, DateTime startTime, DateTime endTime, out List<Dictionary<string, object>> dt)
        {
            dt = new List<Dictionary<string, object>>();
            IDocumentManagement dm = WebsiteUtility.Instance.DocumentManagement;
            Dictionary<string, object> fileIn;
            // Counts calendar-month steps, plus one when a partial month remains before endTime,
            // so a start and end inside the same month give 1. A span from the 20th of one month
            // to the 5th of the next gives 1.
            int monthindex = (endTime.Year - startTime.Year) * 12 + (endTime.Month - startTime.Month);
            if (startTime.AddMonths(monthindex) < endTime)
                monthindex++;
            List<IEDoc2File> newList = null;
            for (int i = 0; i < monthindex; i++)
            {
                fileIn = new Dictionary<string, object>();
                int filePercent = 0;
                int newFilePercent = 0;
                // Period i runs from startTime plus i months to startTime plus i+1 months. Both
                // are computed from startTime, not chained, so AddMonths clamping a start on the
                // 31st to the 30th in one month does not carry into later months.
                DateTime monthEndTimeInfo = Convert.ToDateTime(startTime.AddMonths(i + 1));
                // The last period is capped at one day past endTime.
                if (monthEndTimeInfo > endTime)
                    monthEndTimeInfo = endTime.AddDays(1);
                List<Dictionary<string, object>> newFileList = new List<Dictionary<string, object>>();

                DateTime monthDateTimeInfo = startTime.AddMonths(i);
                //总共
                filePercent = dm.GetFilesCountByTime(folderId, Convert.ToDateTime(monthEndTimeInfo.ToString("yyyy-MM-dd") + " 23:59:59"));
                //新增
                newFilePercent = dm.GetFilesNewCount(folderId, monthDateTimeInfo, monthEndTimeInfo);
                dm.GetFilesNewList(folderId, monthDateTimeInfo, monthEndTimeInfo, out newList);
                // Months with no new files are dropped, as in the daily and weekly groupings.
                if (newList != null && newList.Count > 0)
                {
                    if (newList != null && newList.Count > 0)
                    {
                        foreach (IEDoc2File file in newList)
                        {
                            var newFile = new Dictionary<string, object>();
                            newFile["fileName"] = file.FileName;
                            newFile["ParentFolderId"] = file.ParentFolderId;
                            newFile["fileId"] = file.FileId;
                            newFileList.Add(newFile);
                        }
                    }
                    fileIn["FilePercent"] = filePercent.ToString();
                    // Labels number the periods by loop index, so a dropped month leaves a gap in
                    // the numbering.
                    fileIn["DateTime"] = "第" + (i + 1).ToString() + SR.GetString("report_Month");
                    fileIn["NewFilePercent"] = newFilePercent.ToString();
                    fileIn["NewFileList"] = newFileList;
                    fileIn["NewFileListCount"] = newFileList == null ? 0 : newFileList.Count;
                    dt.Add(fileIn);
                }
            }
            return 0;
        }
        #endregion

    }
}
