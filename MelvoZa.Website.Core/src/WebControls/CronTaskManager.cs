/*
 * Serves the admin page for scheduled work: plans, the tasks inside a plan, and the Quartz job
 * behind each plan. Each handler reads form values through PageHelper.GetFormValue, calls
 * CronTaskManagement or SchedulerManagement, usually with the current user token, and puts the
 * returned code under "result". Most handlers report 7 when an exception is thrown. Cron
 * expressions are checked with Quartz and adjusted before use, and GetTaskFireTimeBase computes
 * upcoming fire times, which GetPageList uses to fill each plan's next fire time.
 */
using MelvoZa.CronTask;
using MelvoZa.Data;
using MelvoZa.Package.Log;
using Newtonsoft.Json;
using Quartz;
using Quartz.Impl.Triggers;
using System;
using System.Collections.Generic;

namespace MelvoZa.Website.WebControls
{
    public class CronTaskManager : RichClientControl
    {

        /// <summary>
        /// [AddPlan]计划添加
        /// </summary>
        /// <param name="result"></param>
        protected void AddPlan(Dictionary<string, object> result)
        {
            string currentUserToken = WebsiteUtility.CurrentUserToken;

            var dataStr = PageHelper.GetFormValue("data");

            try
            {
                // A deserialization or service exception is logged and falls through to the code 7
                // below; success returns before reaching it.
                var plan = JsonConvert.DeserializeObject<EDoc2CronPlan>(dataStr.ToString());
                // The new plan id and its job id come back through out parameters and are returned
                // with the code.
                int result1 = WebsiteUtility.Instance.CronTaskManagement.AddCronPlan(currentUserToken, plan, out int planId, out int jobId);
                result.Add("result", result1);
                result.Add("planId", planId);
                result.Add("jobId", jobId);
                return;
            }
            catch (Exception ex)
            {
                LogManager.Error("CreateCronPlan", ex.Message);
            }

            result.Add("result", 7);
        }

        /// <summary>
        /// [UpdatePlan]计划修改
        /// </summary>
        /// <param name="result"></param>
        protected void UpdatePlan(Dictionary<string, object> result)
        {
            var currentUserToken = WebsiteUtility.CurrentUserToken;
            var dataObj = PageHelper.GetFormValue("data");
            try
            {
                var data = JsonConvert.DeserializeObject<EDoc2CronPlan>(dataObj.ToString());
                int result1 = WebsiteUtility.Instance.CronTaskManagement.UpdateCronPlan(currentUserToken, data);
                result.Add("result", result1);
                return;
            }
            catch (Exception)
            {
                result.Add("result", 7);
            }
        }

        /// <summary>
        /// [RemovePlan]计划删除
        /// </summary>
        /// <param name="result"></param>
        protected void RemovePlan(Dictionary<string, object> result)
        {
            var currentUserToken = WebsiteUtility.CurrentUserToken;
            // A missing planId reads as 0 and is passed to the service unchecked.
            var planId = PageHelper.GetFormValue("planId", 0);
            try
            {
                int result1 = WebsiteUtility.Instance.CronTaskManagement.RemoveCronPlan(currentUserToken, planId);
                result.Add("result", result1);
                return;
            }
            catch (Exception)
            {
                result.Add("result", 7);
            }
        }

        protected void GetPageList(Dictionary<string, object> result = null)
        {
            try
            {
                var pageNum = PageHelper.GetFormValue("pageNum", 0);
                var pageSize = PageHelper.GetFormValue("pageSize", 0);
                int toalcount = 0;
                // res holds the code returned by the service call.
                int res = 0;
                res = WebsiteUtility.Instance.CronTaskManagement.GetPageList(pageNum, pageSize, out toalcount, out var list);

                result.Add("result", res);
                if (res == 0)
                {
                    // An empty list is returned as is, with no fire times to compute.
                    if (list.Count < 1)
                    {
                        result.Add("plans", list);
                        result.Add("totalCount", toalcount);
                    }
                    else
                    {
                        // Each plan gets its first upcoming fire time formatted "yyyy-MM-dd
                        // HH:mm", or an empty string when its cron is empty or rejected.
                        foreach (var model in list)
                        {
                            string fireTime = string.Empty;
                            if (!String.IsNullOrEmpty(model.JobCron))
                            {
                                // The return code is ignored; a rejected expression leaves times
                                // empty, which yields "".
                                GetTaskFireTimeBase(model.JobCron, 1, out var times, "yyyy-MM-dd HH:mm");
                                fireTime = times.Count > 0 ? times[0] : "";
                            }
                            model.NextFireTime = fireTime;
                        }
                        result.Add("plans", list);
                        result.Add("totalCount", toalcount);
                    }
                }
            }
            catch (Exception)
            {
                // The indexer is used instead of Add because "result" may already have been added
                // before the exception; Add would throw on the duplicate key.
                result["result"] = 7;
            }
        }


        #region 定时任务相关

        /// <summary>
        /// [AddTask]添加任务
        /// </summary>
        /// <param name="result"></param>
        protected void AddTask(Dictionary<string, object> result)
        {
            string currentUserToken = WebsiteUtility.CurrentUserToken;

            var dataStr = PageHelper.GetFormValue("data");

            try
            {
                // The parsed task is passed to the service as is; the new task id comes back
                // through an out parameter.
                var task = JsonConvert.DeserializeObject<EDoc2CronTask>(dataStr.ToString());
                int result1 = WebsiteUtility.Instance.CronTaskManagement.AddCronTask(currentUserToken, task, out int id);
                result.Add("result", result1);
                result.Add("taskId", id);
                return;
            }
            catch (Exception)
            {
                result.Add("result", 7);
                return;
            }
        }

        /// <summary>
        /// [Update]修改计划信息
        /// </summary>
        /// <param name="result"></param>
        protected void UpdateTask(Dictionary<string, object> result)
        {
            string currentUserToken = WebsiteUtility.CurrentUserToken;
            // The task JSON is read from the form field "data" (or "dara"). A task id of 0 is
            // rejected with 7. Exceptions here return 1 with a message, unlike the other handlers,
            // which return 7.
            var dataStr = PageHelper.GetFormValue("data") ?? PageHelper.GetFormValue("dara");

            try
            {
                EDoc2CronTask task = JsonConvert.DeserializeObject<EDoc2CronTask>(dataStr.ToString());
                if (task.TaskId == 0)
                {
                    result["result"] = 7;
                    return;
                }
                int result1 = WebsiteUtility.Instance.CronTaskManagement.UpdateCronTask(currentUserToken, task);

                result.Add("result", result1);
                return;
            }
            catch (Exception ex)
            {
                result.Add("msg", ex.Message);
                result.Add("result", 1);
                return;
            }
        }

        /// <summary>
        /// 根据任务计划Id获取任务集合
        /// </summary>
        /// <param name="result"></param>
        protected void GetListByPlanId(Dictionary<string, object> result)
        {
            var planId = PageHelper.GetFormValue("planId", 0);
            // A planId of 0, including a missing field, is rejected with 7 before any service
            // call.
            if (planId == 0)
            {
                result["result"] = 7;
                return;
            }
            var pageNum = PageHelper.GetFormValue("pageNum", 0);
            // pageSize defaults to 15 when the field is missing.
            var pageSize = PageHelper.GetFormValue("pageSize", 15);
            int planRes = WebsiteUtility.Instance.CronTaskManagement.GetListByPlanId(planId, pageNum, pageSize, out int count, out var taskList);

            result["result"] = planRes;
            result["totalCount"] = count;
            // When the service returns no list, the "data" key is left out and only the code and
            // count are sent.
            if (taskList != null)
            {

                result["data"] = taskList;
            }
        }

        /// <summary>
        /// 根据任务Id获取任务实体
        /// </summary>
        /// <param name="result"></param>
        protected void GetTaskById(Dictionary<string, object> result)
        {
            var taskId = PageHelper.GetFormValue("taskId", 0);
            // A taskId of 0 is rejected with 7; otherwise "task" is set only when a model comes
            // back.
            if (taskId == 0)
            {
                result["result"] = 7;
                return;
            }

            var res = WebsiteUtility.Instance.CronTaskManagement.GetCronTask(taskId, out var model);
            result["result"] = res;
            if (model != null)
            {
                result["task"] = model;
            }

        }


        #endregion

        #region 触发器相关

        /// <summary>
        /// [EnabledScheduler]启用触发器
        /// </summary>
        /// <param name="result"></param>
        protected void EnabledScheduler(Dictionary<string, object> result)
        {
            string currentUserToken = WebsiteUtility.CurrentUserToken;
            var jobId = PageHelper.GetFormValue("jobId", 0);
            // isEnabled defaults to true, so a missing field enables the job.
            var isEnabled = PageHelper.GetFormValue("isEnabled", true);


            try
            {
                var result1 = WebsiteUtility.Instance.SchedulerManagement.EnabledScheduler(jobId, isEnabled, currentUserToken);
                result.Add("result", result1);
                return;
            }
            catch (Exception)
            {
                result.Add("result", 7);
                return;
            }
        }

        /// <summary>
        /// [UpdateScheduler]更新触发器
        /// </summary>
        /// <param name="result"></param>
        protected void UpdateScheduler(Dictionary<string, object> result)
        {
            string currentUserToken = WebsiteUtility.CurrentUserToken;
            var jobId = PageHelper.GetFormValue("jobId", 0);
            var jonCron = PageHelper.GetFormValue("jobCron", "");

            // An empty cron skips every check and is passed to the service as an empty string.
            if (!string.IsNullOrEmpty(jonCron))
            {

                // Validity is checked before trimming, and the checks below run on the trimmed
                // text.
                if (!CronExpression.IsValidExpression(jonCron))
                {
                    result.Add("result", 4602);
                    return;
                }

                //修复新建时候可以保存成功，编辑时无法保存的bug。增加参数校验走出bug触发前端不能编辑，设置error cron表达式
                jonCron = jonCron.Trim();
                // Expressions that fire every second are rejected with the same code as invalid
                // ones.
                if (jonCron.Equals("* * * * * ? *") || jonCron.Equals("* * * * * ?"))
                {
                    result.Add("result", 4602);
                    return;
                }

                // A "*" seconds field becomes "0", e.g. "* 0/5 * * * ?" becomes "0 0/5 * * * ?",
                // so the job fires once per matching minute instead of every second. Unlike
                // GetTaskFireTimeBase, this handler does not reject expressions whose minute and
                // hour are both "*".
                if (jonCron.Split(" ")[0] == "*")
                {
                    jonCron = "0" + jonCron.Substring(1);
                }

            }
            try
            {
                var result1 = WebsiteUtility.Instance.SchedulerManagement.UpdateScheduler(currentUserToken, jobId, jonCron);
                result.Add("result", result1);
                return;
            }
            catch (Exception ex)
            {
                // The exception text goes to the console and the client gets 7.
                System.Console.WriteLine(ex.Message);
                result.Add("result", 7);
            }
        }

        /// <summary>
        /// [StopScheduler]即时停止任务及启动任务
        /// </summary>
        /// <param name="result"></param>
        public void InstantOperation(Dictionary<string, object> result)
        {
            int tempResult = 0;

            string currentUserToken = WebsiteUtility.CurrentUserToken;
            var jobId = PageHelper.GetFormValue("jobId", 0);
            // isRun defaults to true, so a missing field starts the job rather than stopping it.
            var isRun = PageHelper.GetFormValue("isRun", true);


            try
            {
                if (isRun) //如果为真 则调用启动任务接口 否则调用停止定时器任务接口
                {
                    tempResult = WebsiteUtility.Instance.SchedulerManagement.TriggerScheduler(jobId, currentUserToken, "");
                }
                else
                {
                    tempResult = WebsiteUtility.Instance.SchedulerManagement.StopScheduler(jobId, currentUserToken);
                }


                result.Add("result", tempResult);
                return;
            }
            catch (Exception)
            {
                result.Add("result", 7);
                return;
            }
        }

        #endregion

        // [GetTaskFireTimeBase]获取定时任务触发时间

        /// <summary>
        /// 获取定时任务触发时间
        /// </summary>
        /// <param name="cronStr"></param>
        /// <param name="numTimes"></param>
        /// <param name="list"></param>
        /// <param name="format"></param>
        /// <returns></returns>
        public int GetTaskFireTimeBase(string cronStr, int numTimes, out List<string> list, string format = "")
        {
            // list is assigned first so that callers get an empty list on every 4602 return.
            list = new List<string>();

            // A negative count throws; 0 is accepted and yields an empty list.
            if (numTimes < 0)
            {
                throw new Exception("参数numTimes值大于等于0");
            }

            if (string.IsNullOrEmpty(cronStr))
            {
                return 4602;
            }

            if (!CronExpression.IsValidExpression(cronStr))
            {
                return 4602;
            }

            //修复新建时候可以保存成功，编辑时无法保存的bug。增加参数校验走出bug触发前端不能编辑，设置error cron表达式
            cronStr = cronStr.Trim();
            if (cronStr.Equals("* * * * * ? *") || cronStr.Equals("* * * * * ?"))
            {
                return 4602;
            }
            var arr = cronStr.Split(" ");
            // After the validity check there are at least six fields; a "*" minute with a "*" hour
            // fires every minute of every hour and is rejected.
            if (arr[1] == "*" && arr[2] == "*")
            {
                return 4602;
            }
            // A "*" seconds field is replaced by "0" in the same way as in UpdateScheduler.
            if (arr[0] == "*")
            {
                cronStr = "0" + cronStr.Substring(1);
            }

            // A trigger built from the expression, with no calendar, gives the next numTimes fire
            // times; e.g. numTimes 1 gives only the next one.
            CronTriggerImpl trigger = new CronTriggerImpl();
            trigger.CronExpression = new CronExpression(cronStr);
            foreach (var date in TriggerUtils.ComputeFireTimes(trigger, null, numTimes))
            {
                // Each time's DateTime is treated as UTC and converted to the server's local zone,
                // then formatted with the given format, or "yyyy-MM-dd HH:mm:ss" when none is
                // given.
                list.Add(TimeZoneInfo.ConvertTimeFromUtc(date.DateTime, TimeZoneInfo.Local).ToString(string.IsNullOrEmpty(format) ? "yyyy-MM-dd HH:mm:ss" : format));
            }
            return 0;
        }
    }
}
