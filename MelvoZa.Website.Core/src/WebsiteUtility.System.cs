namespace MelvoZa.Website
{
    public static partial class WebsiteUtility
    {
        /// <summary>
        /// The workflow type of the system settings (setting WokflowType); 0 when none is set.
        /// </summary>
        public static int GetWfType()
        {
            int wfType;
            return int.TryParse(InstanceConfig.WokflowType, out wfType) ? wfType : 0;
        }

        /// <summary>
        /// The day a clearing that runs every week (0), month (1), quarter (2) or year (3) runs next.
        /// </summary>
        public static string GetNextHandleTime(int clearcycle)
        {
            string strCron = "";
            switch (clearcycle)
            {
                case 0:
                    strCron = "0 0 1 ? 1-12 2 *";//按周
                    break;
                case 1:
                    strCron = "0 0 1 1 * ? *"; //按月
                    break;
                case 2:
                    strCron = "0 0 1 1 1,4,7,10 ? *"; //季度
                    break;
                case 3:
                    strCron = "0 0 1 1 1 ? *"; //按年
                    break;
            }
            return new Quartz.CronExpression(strCron).GetNextValidTimeAfter(System.DateTime.Now)?.AddHours(8).DateTime.ToString("yyyy-MM-dd") ?? "";
        }

        /// <summary>
        /// The login page's background image (setting LoginBackground_), as the publication pages show it.
        /// </summary>
        public static string GetLoginBackground(string lang)
        {
            return Instance.SystemManagement.GetInstanceCfgImage("LoginBackground_");
        }
    }
}
