/*
 * Carries one row of per-file operation counts for reporting: the file's id and name, eight
 * decimal tallies (update, preview, download, collect, share, output, comment and tag) and an
 * operation time. SetPropertyValues overrides the Entity base to fill every property from the
 * current IDataReader row by column name. Each property is a plain get/set wrapper over its
 * private field, so values can also be assigned directly without a reader.
 */
using MelvoZa.Data.DataProviders;
using System;
using System.Data;

namespace MelvoZa.Core.Managers.Report
{
    public class FileOperationCountEntity: Entity
    {
        #region 成员变量
        private int file_id;
        private string file_name;
        private decimal rpt_updatecount;
        private decimal rpt_previewcount;
        private decimal rpt_downloadcount;
        private decimal rpt_collectcount;
        private decimal rpt_sharecount;
        private decimal rpt_outputcount;
        private decimal rpt_commentcount;
        private decimal rpt_tagcount;
        private DateTime rpt_operationtime;
        #endregion

        /// <summary>
        /// Each column is first turned into a string and then parsed. A DBNull column gives an
        /// empty string, which makes Convert.ToInt32, ToDecimal or ToDateTime throw
        /// FormatException.
        /// </summary>
        public override void SetPropertyValues(IDataReader reader)
        {
            this.FileId = Convert.ToInt32(reader["file_id"].ToString());
            this.FileName = reader["file_name"].ToString();
            // The names passed to the reader must match columns returned by the query. Their
            // casing, such as rpt_updateCount, differs from the lower-case field names.
            this.RptUpdateCount = Convert.ToDecimal(reader["rpt_updateCount"].ToString());
            this.RptPreviewCount = Convert.ToDecimal(reader["rpt_previewCount"].ToString());
            this.RptDownloadCount = Convert.ToDecimal(reader["rpt_downloadCount"].ToString());
            this.RptCollectCount = Convert.ToDecimal(reader["rpt_collectCount"].ToString());
            this.RptShareCount = Convert.ToDecimal(reader["rpt_shareCount"].ToString());
            this.RptOutputCount = Convert.ToDecimal(reader["rpt_outputCount"].ToString());
            this.RptCommentCount = Convert.ToDecimal(reader["rpt_commentCount"].ToString());
            this.RptTagCount = Convert.ToDecimal(reader["rpt_tagCount"].ToString());      
            // The date goes through its text form and is parsed by Convert.ToDateTime with the
            // current culture. A value read on one culture and written on another may therefore
            // parse differently or fail.
            this.RptOperationTime = Convert.ToDateTime(reader["rpt_OperationTime"].ToString());
        }

        #region 属性
        public int FileId
        {
            set { this.file_id = value; }
            get { return this.file_id; }
        }
        public string FileName
        {
            set { this.file_name = value; }
            get { return this.file_name; }
        }
        public decimal RptUpdateCount
        {
            set { this.rpt_updatecount = value; }
            get { return this.rpt_updatecount; }
        }
        public decimal RptPreviewCount
        {
            set { this.rpt_previewcount = value; }
            get { return this.rpt_previewcount; }
        }
        public decimal RptDownloadCount
        {
            set { this.rpt_downloadcount = value; }
            get { return this.rpt_downloadcount; }
        }
        public decimal RptCollectCount
        {
            set { this.rpt_collectcount = value; }
            get { return this.rpt_collectcount; }
        }
        public decimal RptShareCount
        {
            set { this.rpt_sharecount = value; }
            get { return this.rpt_sharecount; }
        }
        public decimal RptOutputCount
        {
            set { this.rpt_outputcount = value; }
            get { return this.rpt_outputcount; }
        }
        public decimal RptCommentCount
        {
            set { this.rpt_commentcount = value; }
            get { return this.rpt_commentcount; }
        }
        public decimal RptTagCount
        {
            set { this.rpt_tagcount = value; }
            get { return this.rpt_tagcount; }
        }
        public DateTime RptOperationTime
        {
            set { this.rpt_operationtime = value; }
            get { return this.rpt_operationtime; }
        }
        #endregion
    }
}
