/*
 * Builds a CheckFileInfo reply with a fixed owner of "administrator", printing and browser editing
 * disabled, and the file marked read-only. Name and version fall back to empty strings and size to
 * 0 when no EDocFileInfo is available.
 */
using MelvoZa.WebApiServer.Areas.Api.Models.Document;
using Microsoft.AspNetCore.Mvc;
using System;

namespace MelvoZa.WebApiServer.Areas.Api.Controllers.Document.File
{
    [Area("Api")]
    public class FilesController : Controller
    {
        public CheckFileInfo GetFileInfo(int objId, int objType, string access_token)
        {
            EDocFileInfo fileInfo = null;
            string fileHash = string.Empty;
            long fileSize = 0;
            return new CheckFileInfo
            {
                BaseFileName = fileInfo == null ? string.Empty : fileInfo.FileName,                //获取文件的名字
                OwnerId = "administrator",//操作者
                Size = fileSize,             //文件大小
                SHA256 = fileHash,           //文件加密
                Version = fileInfo == null ? string.Empty : fileInfo.FileLastVerId.ToString(),         //文件的版本号
                DisablePrint = true,         //是否可以打印 true 不可以打印
                WebEditingDisabled = true,   //是否可以WebEditing 可在浏览器编辑文档
                ReadOnly = true,             //是否只读
            };
        }
    }
}
