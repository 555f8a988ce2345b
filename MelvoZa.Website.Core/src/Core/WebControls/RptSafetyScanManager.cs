/*
 * Serves a paged list of safety-scan records for a report view. It reads filter, sort and paging
 * values from the request, substitutes defaults for values that are missing or unparseable,
 * queries SafetyScanAppService, and fills the caller's dictionary only when the query succeeds.
 */
using System;
using System.Collections.Generic;
using MelvoZa.Website.VDriveControls;

namespace MelvoZa.Website.WebControls
{
    public class RptSafetyScanManager : RichClientControl
    {
        public void GetSafetyScanOperationCount(Dictionary<string, object> result)
        {
            // The "ip" request value is passed to the service as its account argument.
            string account = PageHelper.GetRequestValue("ip");
            string start_time = PageHelper.GetRequestValue("start");
            string end_time = PageHelper.GetRequestValue("end");
            string sorttypeS = PageHelper.GetRequestValue("sortDesc");
            string sortname = PageHelper.GetRequestValue("sortField");
            string pageNum = PageHelper.GetRequestValue("pageNumber");
            string pagesize = PageHelper.GetRequestValue("pageSize");

            DateTime? StartTime = null;
            DateTime tmp;
            // An unparseable start or end time becomes null rather than failing the request.
            if (DateTime.TryParse(start_time, out tmp))
            {
                StartTime = tmp;
            }

            DateTime? EndTime = null;
            DateTime tmp2;
            if (DateTime.TryParse(end_time, out tmp2))
            {
                EndTime = tmp2;
            }


            bool sortdesc;
            // Sorting defaults to descending when sortDesc is missing or not "true"/"false".
            if (!bool.TryParse(sorttypeS, out sortdesc))
            {
                sortdesc = true;
            }


            //page size
            int pageSize;
            // Defaults are page size 10000 and page 1. For example, with only pageNumber=3 the
            // query asks for page 3 of 10000 rows.
            if (!int.TryParse(pagesize, out pageSize))
            {
                pageSize = 10000;
            }
            //page number
            int pageindex;
            if (!int.TryParse(pageNum, out pageindex))
            {
                pageindex = 1;
            }


            var res = new MelvoZa.AppService.SafetyScanAppService().GetRecordList(string.Empty, account, StartTime, EndTime, pageindex, pageSize, sortname, sortdesc);
                        
            // On a non-zero Result nothing is written, so the dictionary keeps whatever the caller
            // put in it.
            if (res.Result == 0)
            {            
                result["result"] = res.Result;
                result["totalCount"] = res.Data.TotalCount;
                result["pageSize"] = pageSize;
                result["pageNum"] = pageindex;
                result["data"] = res.Data.List; 

            }
        }
    }
}
