using MelvoZa.Dto;

namespace MelvoZa.WebApiServer.Areas.Api.Models.Document
{
    /// <summary>
    /// Version record for one file. Its fields match EDocFileInfo, but it has no current
    /// operator name, creator or modifier name, or security level fields, so display names come
    /// only from CreateUserName and ModifyUserName. The times are plain strings rather than
    /// DateTime, unlike EDocFolderInfo, so their format is whatever the code that fills them
    /// writes. FileCurrentOperatorId and FileState use the same codes as EDocFileInfo: operator
    /// 0 means not checked out, and state 0, 1 or 2 means normal, checked out or deleted. Callers
    /// that compare the two types must treat these codes the same way.
    /// </summary>
    public class EDocFileVerInfo
    {
        /// <summary>
        /// 源文件ID
        /// </summary>
        public int FileId { get; set; }
        /// <summary>
        /// 源文件名称
        /// </summary>
        public string FileName { get; set; }
        /// <summary>
        /// 源文件后缀名，比如cs、pdf、ppt、doc等
        /// </summary>
        public string FileExtName { get; set; }
        /// <summary>
        /// 当前版本号，如“1.2.3”
        /// </summary>
        public string FileCurVerNumStr { get; set; }
        /// <summary>
        /// 当前版本ID
        /// </summary>
        public int FileCurVerId { get; set; }
        /// <summary>
        /// 当前版本大小,单位字节
        /// </summary>
        public long FileCurSize { get; set; }
        /// <summary>
        /// 当前版本MD5码
        /// </summary>
        public string FileCurCode { get; set; }
        /// <summary>
        /// 当前版本描述
        /// </summary>
        public string FileCurRemark { get; set; }
        /// <summary>
        /// 父文件夹ID
        /// </summary>
        public int ParentFolderId { get; set; }
        /// <summary>
        /// 条目当前签出人的账户ID，0表示未签出
        /// </summary>
        public int FileCurrentOperatorId { get; set; }
        /// <summary>
        /// 文件创建时间
        /// </summary>
        public string FileCreateTime { get; set; }
        /// <summary>
        /// 文件创建人的账户ID
        /// </summary>
        public int FileCreateOperator { get; set; }
        /// <summary>
        /// 文件创建方式，值为 1 或 2 或 3，1表示使用网页客户端、2表示使用网管客户端、3表示使用Web客户端
        /// </summary>
        public int FileCreateType { get; set; }
        /// <summary>
        /// 文件归档时间
        /// </summary>
        public string FileArchiveTime { get; set; }
        /// <summary>
        /// 文件归档人
        /// </summary>
        public int FileArchiveOperator { get; set; }
        /// <summary>
        /// 文件上一次的MD5代码
        /// </summary>
        public string FileLastCode { get; set; }
        /// <summary>
        /// 文件归档时的版本说明信息
        /// </summary>
        public string FileLastRemark { get; set; }
        /// <summary>
        /// 文件归档后，文件的大小，单位字节
        /// </summary>
        public long FileLastSize { get; set; }
        /// <summary>
        /// 归档后的文件扩展名
        /// </summary>
        public string FileLastVerExtName { get; set; }
        /// <summary>
        /// 最近版本UnitId
        /// </summary>
        public int FileLastVerId { get; set; }
        /// <summary>
        /// 最近版本条目的名称
        /// </summary>
        public string FileLastVerName { get; set; }
        /// <summary>
        /// 文件归档后的版本号码，如“1.2.3”
        /// </summary>
        public string FileLastVerNumStr { get; set; }
        /// <summary>
        /// 文件修改人
        /// </summary>
        public int FileModifyOperator { get; set; }
        /// <summary>
        /// 文件修改时间,是最近一次的文件属性修改时间
        /// </summary>
        public string FileModifyTime { get; set; }
        /// <summary>
        /// 文件状态,0表示正常，1表示文件已签出，2表示文件被删除，
        /// </summary>
        public int FileState { get; set; }
        /// <summary>
        /// 文件的总大小，单位字节，是文件本身的大小与文件版本数据大小的总计,比如文件大小为1024，版本文件共有11个，那么总大小为11264
        /// </summary>
        public long FileTotalSize { get; set; }
        /// <summary>
        /// 文件的类型，是一个整数值：TextFile = 1;OfficeExcelFile = 2;OfficePowerPointFile = 3;
        /// OfficeWordFile = 4;PDFFile = 5;XMLFile = 6;JPEGImageFile = 7;BMPImageFile = 8;
        /// GIFImageFile = 9;MXLFile = 10; TIFFFile = 11;WPSWordFile = 12;WPSExcelFile = 13;
        /// WPSPowerPointFile = 14; ImageFile = 15;OfdFile = 16;PNGImageFile = 17;SVGImageFile = 18
        /// </summary>
        public int FileType { get; set; }

        /// <summary>
        /// 创建者姓名
        /// </summary>
        public string CreateUserName { get; set; }

        /// <summary>
        /// 修改者
        /// </summary>
        public string ModifyUserName { get; set; }

        /// <summary>
        /// 现在Or新建
        /// </summary>
        public string NowOrNewVersions { get; set; }

        /// <summary>
        /// 日期格式化
        /// </summary>
        public string ModifyDateTime { get; set; }

        /// <summary>
        /// 文件大小
        /// </summary>
        public string ShowFileSize { get; set; }

        /// <summary>
        /// File path, shown the same way as EDocFileInfo.FileNamePath. It stays null unless the
        /// code building the record sets it, so callers must allow for a missing value.
        /// </summary>
        public string FileNamePath { get; set; }
    }
}
