/*
 * Packages one stored file for sending outside the system, using whichever encryption engine is
 * configured, and returns a JSON result. Index reads every option from the query string and
 * resolves the file's version and storage location. It then runs at most one of three branches
 * chosen by the engine name. The Drm branch posts the file as multipart form data to the engine's
 * /api/package endpoint. The Dse branch writes a GUID-named copy to disk and converts and secures
 * it through the native DSE calls, and the VtExt branch builds a JSON config for the native pack
 * call. After the branch, the publish operation is recorded as an instance message whether or not
 * packaging succeeded.
 */
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.IO;
using MelvoZa.Api.Encryption;
using MelvoZa.Api.Region;
using MelvoZa.Dto.Org;
using MelvoZa.FileAgent;
using MelvoZa.Encryption;
using MelvoZa.FDFS;
using MelvoZa.Message;
using MelvoZa.MessageContent;
using MelvoZa.Package.ElasticSearch;
using MelvoZa.Package.Log;
using MelvoZa.RuleStorageService;
using MelvoZa.Region;
using MelvoZa.Website;
using Jalravo;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.InteropServices;
using HttpClient = System.Net.Http.HttpClient;
using System.Text;

namespace MelvoZa.WebApiServer.Controllers
{
    /// <summary>
    /// Exposes one action, Index, together with the native entry points that the Dse and VtExt
    /// branches call directly.
    /// </summary>
    public class PublishController : BaseController
    {
        /// <summary>
        /// The Dse branch calls the DSE library in a fixed order: initialize the key, convert the
        /// plain file into an outside file, then set its security options. A return of 0 is treated
        /// as success for the conversion and for the security call.
        /// </summary>
        [DllImport("libDSECryptLibSo.so", EntryPoint = "dse_init_aes_key")]
        public extern static int dse_init_aes_key(String pszFileName);

        [DllImport("libDSECryptLibSo.so", EntryPoint = "DSEConvertNonEncryptFileToOutSideFileV6")]
        public extern static int DSEConvertNonEncryptFileToOutSideFileV6(String pStrSrcFileName, String pStrDestFileName);

        /// <summary>
        /// The last five string parameters are marshalled as wide-character strings. The password
        /// or key and the file name use the default string marshalling.
        /// </summary>
        [DllImport("libDSECryptLibSo.so", EntryPoint = "DSESetOutFileSecV6")]
        public extern static int DSESetOutFileSecV6(String pStrSrcFileName,
            int iUseTimeCounts,
            int iUseSeconds,
            long tmEnd,
            int Security,
            int iKeyType,
            String lpPwdOrKey,
            [MarshalAs(UnmanagedType.LPWStr)] string szCompanyName,
            [MarshalAs(UnmanagedType.LPWStr)] string szContactPersonName,
            [MarshalAs(UnmanagedType.LPWStr)] string szComputerName,
            [MarshalAs(UnmanagedType.LPWStr)] string szWarterMarkInfo,
            [MarshalAs(UnmanagedType.LPWStr)] string szInfo);

        /// <summary>
        /// Receives the whole JSON config and its length in UTF-8 bytes, not in characters. A
        /// return of 0 is treated as success.
        /// </summary>
        [DllImport("libVtExtAPI.so", EntryPoint = "VtExtOutsidePack")]
        public extern static int VtExtOutsidePack(string config,int len);

        /// <summary>
        /// Turns a value into JSON-escaped text with no surrounding quotes, so it can be placed
        /// inside a quoted placeholder of the VtExt template. For example, a"b becomes "a\"b" from
        /// JsonConvert.ToString, and the outer quotes are then cut to give a\"b. Null becomes an
        /// empty string.
        /// </summary>
        private static string JsonEscape(string value)
        {
            string quoted = JsonConvert.ToString(value ?? string.Empty);
            return quoted.Substring(1, quoted.Length - 2);
        }

        /// <summary>
        /// Success is shown only by the presence of "result" = 0 and "data". When the file, version
        /// or storage info is not found, or a branch fails, the action returns an empty JSON
        /// object. The one exception is the Dse branch with no key, which returns an empty result
        /// instead.
        /// </summary>
        public ActionResult Index()
        {
            // Filled only by a branch that succeeds, and serialized as the response at the end.
            var jsonResult = new Dictionary<string, object>();
            var fileIdList = PageHelper.GetQueryStringValue("fileIdList", "");
            var password = PageHelper.GetQueryStringValue("password", "");
            var isOpenLimit = PageHelper.GetQueryStringValue("isOpenLimit", false);
            var openLimit = PageHelper.GetQueryStringValue("openLimit", string.Empty);
            var isExpiredAt = PageHelper.GetQueryStringValue("isExpiredAt", false);
            var expiredAt = PageHelper.GetQueryStringValue("expiredAt", string.Empty);
            var isExpiredDays = PageHelper.GetQueryStringValue("isExpiredDays", false);
            var expiredDays = PageHelper.GetQueryStringValue("expiredDays", string.Empty);
            var isAllowModify = PageHelper.GetQueryStringValue("isAllowModify", false);
            var isAllowPrint = PageHelper.GetQueryStringValue("isAllowPrint", false);
            var isSelfDelete = PageHelper.GetQueryStringValue("isSelfDelete", false);
            var watermarkEnable = PageHelper.GetQueryStringValue("watermarkEnable", false);
            var text = PageHelper.GetQueryStringValue("text", "");
            var textColor = PageHelper.GetQueryStringValue("textColor", "");
            var fontSize = PageHelper.GetQueryStringValue("fontSize", "");
            var gapX = PageHelper.GetQueryStringValue("gapX", "");
            var gapY = PageHelper.GetQueryStringValue("gapY", "");
            var angle = PageHelper.GetQueryStringValue("angle", "");
            var alpha = PageHelper.GetQueryStringValue("alpha", "");
            // In the VtExt branch this sets the print watermark flag, independently of
            // watermarkEnable. The other branches do not read it.
            var parmPrintMark = PageHelper.GetQueryStringValue("parmPrintMark", false);
            // Only a single integer is accepted here. An empty or non-numeric value throws before
            // any lookup is done.
            var fileId = int.Parse(fileIdList);
            // EncryptInfo.Name selects the branch below. The three name checks are independent
            // ifs, so a name that matches none of them skips packaging but still records the
            // publish message.
            EncryptedEngine engine = new EncryptedEngine();
            int fileVerId = 0;

            // Uses the current version id and falls back to the last version id when the current
            // one is zero or negative. If the file is missing or both ids are 0, fileVerId stays 0
            // and the empty result is returned.
            var doc2File = RegionApi.GetFileById(fileId);
            if (doc2File != null)
            {
                if (doc2File.FileCurVerId <= 0)
                {
                    fileVerId = doc2File.FileLastVerId;
                }
                else
                {
                    fileVerId = doc2File.FileCurVerId;
                }
            }   

            if (fileVerId > 0)
            {
                // Looks up where this version is stored for the current region. That location goes
                // into the FAInput from which every branch reads the content.
                var fileStorageInfo = RegionApi.GetFileStorageInfo(fileVerId, RegionConfig.CurrentRegion.RegionId);
                if (fileStorageInfo != null)
                {
                    IFileAgent agent = RegionApi.CreateFileAgent();
                    // The agent reads the content through this input. Each branch opens its own
                    // read stream from it.
                    FAInput info = new FAInput(fileVerId, MelvoZa.FDFS.FileStorageType.Generate, new RuleStorageResult() { RegionId = RegionConfig.CurrentRegion.RegionId, RegionType = RegionConfig.CurrentRegion.RegionType, RegionUrl = RegionConfig.CurrentRegion.TSAP, StoragePlatform = fileStorageInfo.StoragePlatform, StorageId = fileStorageInfo.StorageId }, doc2File.FileName);

                    if (engine.EncryptInfo.Name == "Drm")
                    {
                        //DRM
                        Stream stream = agent.OpenReadAsync(info).Result;
                        // Loads the whole file into memory so it can be written as the body of the
                        // "file" part. Stream.Length needs a stream that supports it.
                        byte[] binary = new byte[stream.Length];
                        stream.Read(binary, 0, Convert.ToInt32(stream.Length));
                        stream.Close();
                        // Header of the file part, with the document name as the filename. The raw
                        // file bytes follow this header directly.
                        string entityForm = "--WebKitFormBoundaryj2V1AufCTSWNfwGM\r\nContent-Type:application/octet-stream\r\nContent-Disposition: form-data; name=\"file\"; filename=\"" + doc2File.FileName + "\"\r\n\r\n";

                        byte[] binaryForm = System.Text.Encoding.UTF8.GetBytes(entityForm);

                        // Text that is written after the file bytes: a field for each option, each
                        // starting with the boundary line, and then the closing boundary.
                        string extendsParam = "\r\n--WebKitFormBoundaryj2V1AufCTSWNfwGM\r\nContent-Disposition: form-data; name=\"package.credential.password\"\r\n\r\n" + password;
                        extendsParam += "\r\n--WebKitFormBoundaryj2V1AufCTSWNfwGM\r\nContent-Disposition: form-data; name=\"package.creator\"\r\n\r\nadmin";

                        // When no option is enabled, permission 1 is sent. Otherwise each enabled
                        // permission, 2 for modify and 4 for print, is sent as its own repeated
                        // permission field.
                        if (!isOpenLimit && !isAllowModify && !isExpiredDays && !isExpiredAt && !isAllowPrint && !isSelfDelete && !watermarkEnable)
                        {
                            extendsParam += "\r\n--WebKitFormBoundaryj2V1AufCTSWNfwGM\r\nContent-Disposition: form-data; name=\"package.accessControl.permission\"\r\n\r\n1";
                        }

                        if (isOpenLimit)
                        {
                            extendsParam = extendsParam + "\r\n--WebKitFormBoundaryj2V1AufCTSWNfwGM\r\nContent-Disposition: form-data; name=\"package.accessControl.openLimit\"\r\n\r\n" + openLimit;
                        }

                        if (isExpiredAt)
                        {
                            extendsParam = extendsParam + "\r\n--WebKitFormBoundaryj2V1AufCTSWNfwGM\r\nContent-Disposition: form-data; name=\"package.accessControl.expiredAt\"\r\n\r\n" + expiredAt;
                        }

                        if (isExpiredDays)
                        {
                            extendsParam = extendsParam + "\r\n--WebKitFormBoundaryj2V1AufCTSWNfwGM\r\nContent-Disposition: form-data; name=\"package.accessControl.expiredDays\"\r\n\r\n" + expiredDays;
                        }

                        if (isAllowModify)
                        {
                            extendsParam += "\r\n--WebKitFormBoundaryj2V1AufCTSWNfwGM\r\nContent-Disposition: form-data; name=\"package.accessControl.permission\"\r\n\r\n2";
                        }
                        if (isAllowPrint)
                        {
                            extendsParam += "\r\n--WebKitFormBoundaryj2V1AufCTSWNfwGM\r\nContent-Disposition: form-data; name=\"package.accessControl.permission\"\r\n\r\n4";
                        }
                        if (isSelfDelete)
                        {
                            // isSelfDelete is always true inside this block, so the field value is
                            // the string "True". The watermark enable field below works the same
                            // way.
                            extendsParam = extendsParam + "\r\n--WebKitFormBoundaryj2V1AufCTSWNfwGM\r\nContent-Disposition: form-data; name=\"package.accessControl.autoDestory\"\r\n\r\n" + isSelfDelete.ToString();
                        }
                        if (watermarkEnable)
                        {
                            extendsParam = extendsParam + "\r\n--WebKitFormBoundaryj2V1AufCTSWNfwGM\r\nContent-Disposition: form-data; name=\"package.watermark.enable\"\r\n\r\n" + watermarkEnable.ToString();
                            extendsParam = extendsParam + "\r\n--WebKitFormBoundaryj2V1AufCTSWNfwGM\r\nContent-Disposition: form-data; name=\"package.watermark.text\"\r\n\r\n" + text;
                            extendsParam = extendsParam + "\r\n--WebKitFormBoundaryj2V1AufCTSWNfwGM\r\nContent-Disposition: form-data; name=\"package.watermark.textColor\"\r\n\r\n" + textColor;
                            // The font name is sent as an empty value. The other watermark fields
                            // pass the query string values through unchanged.
                            extendsParam = extendsParam + "\r\n--WebKitFormBoundaryj2V1AufCTSWNfwGM\r\nContent-Disposition: form-data; name=\"package.watermark.fontName\"\r\n\r\n" +String.Empty;
                            extendsParam = extendsParam + "\r\n--WebKitFormBoundaryj2V1AufCTSWNfwGM\r\nContent-Disposition: form-data; name=\"package.watermark.fontSize\"\r\n\r\n" + fontSize;
                            extendsParam = extendsParam + "\r\n--WebKitFormBoundaryj2V1AufCTSWNfwGM\r\nContent-Disposition: form-data; name=\"package.watermark.gapX\"\r\n\r\n" + gapX;
                            extendsParam = extendsParam + "\r\n--WebKitFormBoundaryj2V1AufCTSWNfwGM\r\nContent-Disposition: form-data; name=\"package.watermark.gapY\"\r\n\r\n" + gapY;
                            extendsParam = extendsParam + "\r\n--WebKitFormBoundaryj2V1AufCTSWNfwGM\r\nContent-Disposition: form-data; name=\"package.watermark.angle\"\r\n\r\n" + angle;
                            extendsParam = extendsParam + "\r\n--WebKitFormBoundaryj2V1AufCTSWNfwGM\r\nContent-Disposition: form-data; name=\"package.watermark.alpha\"\r\n\r\n" + alpha;
                        }
                        // The closing boundary ends with two dashes to mark the end of the
                        // multipart body.
                        extendsParam += "\r\n--WebKitFormBoundaryj2V1AufCTSWNfwGM--";

                        byte[] traitBlock = System.Text.Encoding.UTF8.GetBytes(extendsParam);

                        string result = string.Empty;

                        try
                        {
                            // The engine's Uri comes from its configuration. The username and
                            // password headers are read from environment variables at request
                            // time.
                            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(engine.EncryptInfo.Uri + "/api/package");
                            req.Method = "POST";
                            // The boundary is declared here without the leading dashes that each
                            // part line adds.
                            req.ContentType = "multipart/form-data;boundary=WebKitFormBoundaryj2V1AufCTSWNfwGM";
                            req.Headers.Add("username", Environment.GetEnvironmentVariable("DRMUSERNAME"));
                            req.Headers.Add("password", Environment.GetEnvironmentVariable("DRMPASSWORD"));

                            // The order of the three writes makes up the body: file part header,
                            // then file bytes, then the option fields with the closing boundary.
                            Stream reqStream = req.GetRequestStream();
                            reqStream.Write(binaryForm, 0, binaryForm.Length);
                            reqStream.Write(binary, 0, binary.Length);

                            reqStream.Write(traitBlock, 0, traitBlock.Length);

                            HttpWebResponse res = (HttpWebResponse)req.GetResponse();
                            Stream resStream = res.GetResponseStream();
                            StreamReader reader = new StreamReader(resStream, Encoding.GetEncoding("utf-8"));
                            result = reader.ReadToEnd();
                            reader.Close();
                            resStream.Close();

                            jsonResult["result"] = 0;
                            // The remote response text and the original file name are joined with
                            // ^ into one string.
                            jsonResult["data"] = result + "^" + doc2File.FileName;
                        }
                        catch (Exception ex)
                        {
                            // Any failure in building, sending or reading the request is only
                            // logged. The response then has no "result" key.
                            LogManager.Error("加密外发失败", ex.Message, null);
                        }
                    }
                    if (engine.EncryptInfo.Name == "Dse")
                    {
                        //SBA
                        string stringTemp = password;
                        // Company, user, computer and address values are passed to the native call
                        // as empty strings. Only the password and watermark text carry request
                        // data.
                        string userNameTemp = "";
                        string compantNameTemp = "";
                        string computeNameTemp = "";
                        string ipAddrTemp = "";
                        string waterMarkStrTemp = text;
                        // The time-of-use count passed to the native call stays 0.
                        int iUserTimeTemp = 0;
                        int iOpenTimeTemp = 0;
                        // The open count is parsed only when the limit is enabled and a value is
                        // given. Otherwise 0 is passed.
                        if (isOpenLimit && !string.IsNullOrEmpty(openLimit))
                        {
                            iOpenTimeTemp = int.Parse(openLimit);
                        }
                        long tmEndFileTemp = 0;
                        if (isExpiredAt)
                        {
                            // Only the date part of expiredAt is kept. The result is seconds since
                            // 1970-01-01, from ticks divided by 10,000,000, minus 28800 seconds
                            // (eight hours). For example, the day after the epoch gives 86400 −
                            // 28800 = 57600.
                            DateTime endTime = Convert.ToDateTime(expiredAt);
                            DateTime nowTime = new DateTime(endTime.Year, endTime.Month, endTime.Day);
                            DateTime startTime1970 = new DateTime(1970, 1, 1, 0, 0, 0);
                            tmEndFileTemp = (nowTime - startTime1970).Ticks / 10000000-28800;
                        }

                        int iKeyType = 1;
                        // A bitmask that each enabled option ORs into. For example, open limit
                        // plus print gives 2|16 = 18. Watermark plus print gives 16|32|4096|64 =
                        // 4208.
                        int Security = 0;
                        if (isOpenLimit)
                        {
                            Security = Security | 2;
                        }
                        if (isAllowModify)
                        {
                            Security = Security | 4;
                        }
                        if (isSelfDelete)
                        {
                            Security = Security | 8;
                        }
                        if (isAllowPrint)
                        {
                            Security = Security | 16;
                        }
                        if (watermarkEnable)
                        {
                            Security = Security | 32 | 4096;
                        }
                        if (isExpiredAt)
                        {
                            Security = Security | 128;
                        }
                        // The non-short-circuit & on two bools gives the same result as &&. Bit 64
                        // is added only when both options are set.
                        if (watermarkEnable & isAllowPrint)
                        {
                            Security = Security | 64;
                        }

                        // The GUID names both the plain copy and the packaged file, so requests do
                        // not overwrite each other. The GUID is also returned as "data".
                        var id = System.Guid.NewGuid();
                        string fileExtension = Path.GetExtension(doc2File.FileName);
                        var filename = $"{id}{Path.GetExtension(doc2File.FileName)}";
                        //创建文件
                        var basedir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "wwwroot", "external", "SecFile");
                        // The plain copy keeps the original extension, for example <guid>.docx.
                        var filepath = Path.Combine(basedir, filename);
                        var directory = Path.GetDirectoryName(filepath);
                        if (!Directory.Exists(directory))
                            Directory.CreateDirectory(directory);
                        using (Stream fileStream = new FileStream(filepath, FileMode.Create))
                        {
                            using (var stream = agent.OpenReadAsync(info).Result)
                            {
                                // Rewinds the stream before the copy, which needs a seekable
                                // stream.
                                stream.Position = 0;
                                //计算byte[]读取中的接传的length
                                long readStreamLength = stream.Length;
                                // The block size comes from WebsiteUtility. Each loop pass after
                                // the first reads the smaller of a full block and the bytes left.
                                // For example, a length of 10 with blocks of 4 copies 4, 4 and 2,
                                // and the loop stops when 0 bytes are left.
                                long blockLength = WebsiteUtility.GetPushBlockLength(readStreamLength);
                                long readStreamLengthTemp = 0;
                                //循环写入文件
                                for (long blockIndexTemp = blockLength; blockIndexTemp > 0;
                                    blockIndexTemp = (readStreamLength - readStreamLengthTemp) >= blockLength ? blockLength : (readStreamLength - readStreamLengthTemp))
                                {
                                    // A new buffer is allocated for each block and written out in
                                    // full.
                                    Byte[] data = new Byte[blockIndexTemp];
                                    stream.Read(data, 0, (int)blockIndexTemp);
                                    fileStream.Write(data, 0, data.Length);
                                    readStreamLengthTemp += blockIndexTemp;
                                }
                            }
                        }

                        // The packaged file sits next to the plain copy as <guid><ext>.DLPOut.
                        var dstExtension = ".DLPOut";
                        var dstFilename = $"{id}{fileExtension}{dstExtension}";
                        var dstFilepath = Path.Combine(basedir, dstFilename);
                        string key = EncryptionConfig.DseSecKey;
                        // With no DSE key configured, the request ends with an empty result. It
                        // returns no JSON and records no publish message.
                        if (string.IsNullOrEmpty(key))
                            return new EmptyResult();
                        // The key must be loaded before the conversion. Only the conversion's
                        // return code is tested afterwards.
                        int result = dse_init_aes_key(key);
                        result = DSEConvertNonEncryptFileToOutSideFileV6(filepath, dstFilepath);
                        if (result == 0)
                        {
                            // Applies the open count, a use time of 0, the expiry seconds, the
                            // bitmask, the key type and the password to the converted file. The
                            // four empty strings and the watermark text are passed in the
                            // parameter order of the native call.
                            result = DSESetOutFileSecV6(dstFilepath, iOpenTimeTemp, iUserTimeTemp, tmEndFileTemp, Security, iKeyType, stringTemp, compantNameTemp, userNameTemp, computeNameTemp, waterMarkStrTemp, ipAddrTemp);
                            if (result == 0)
                            {
                                // The plain copy is deleted only when both native calls succeed.
                                // The client gets the GUID and the original name with .DLPOut
                                // appended, not the on-disk name.
                                if (System.IO.File.Exists(filepath))
                                    System.IO.File.Delete(filepath);
                                jsonResult["result"] = 0;
                                jsonResult["data"] = $"{id}";
                                jsonResult["secFileName"] = $"{doc2File.FileName}{dstExtension}";
                            }
                            else
                                LogManager.Error($"生成加密外发失败", $"DSESetOutFileSecV6>>>>>>failure>>>>result={result}", null);
                        }
                        else
                            LogManager.Error($"生成加密外发转换文件失败", $"DSEConvertNonEncryptFileToOutSideFileV6>>>>>>failure>>>>result={result}", null);
                    }
                    if (engine.EncryptInfo.Name == "VtExt")
                    {
                        // Called before any VtExt paths or config are prepared.
                        engine.CreateInstance();
                        // The allow flags from the request are inverted into the limit flags the
                        // config expects.
                        bool limitReadOnly = !isAllowModify;
                        bool limitPrint = !isAllowPrint;
                        // An enabled open limit with an empty or non-numeric value throws here.
                        int limitCount = (isOpenLimit ? Convert.ToInt32(openLimit) : 0);
                        bool limitTime = isExpiredAt;
                        // Used as the end time when no expiry is requested. Otherwise expiredAt is
                        // passed on as given.
                        string timeEnd = "9999-0-0";

                        if (limitTime)
                            timeEnd = expiredAt;

                        var id = System.Guid.NewGuid();
                        // Everything this request uses is placed under a GUID subfolder of tmp,
                        // src and dst. The policy file and res folder are shared by all requests.
                        var basedir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "wwwroot", "external", "secfile");
                        string policyPath = Path.Combine(basedir, "cfg", "policy.xml");
                        string resDir = Path.Combine(basedir, "res");
                        string tmpDir = Path.Combine(basedir, "tmp", id.ToString());
                        if (!Directory.Exists(tmpDir))
                            Directory.CreateDirectory(tmpDir);
                        string srcDir = Path.Combine(basedir, "src", id.ToString());
                        //原文件
                        var filename = Path.Combine(srcDir, doc2File.FileName);
                        var filepath = Path.GetDirectoryName(filename);
                        if (!Directory.Exists(filepath))
                            Directory.CreateDirectory(filepath);
                        using (Stream fileStream = new FileStream(filename, FileMode.Create))
                        {
                            using (var stream = agent.OpenReadAsync(info).Result)
                            {
                                stream.Position = 0;
                                //计算byte[]读取中的接传的length
                                long readStreamLength = stream.Length;
                                long blockLength = WebsiteUtility.GetPushBlockLength(readStreamLength);
                                long readStreamLengthTemp = 0;
                                //循环写入文件
                                for (long blockIndexTemp = blockLength; blockIndexTemp > 0;
                                    blockIndexTemp = (readStreamLength - readStreamLengthTemp) >= blockLength ? blockLength : (readStreamLength - readStreamLengthTemp))
                                {
                                    Byte[] data = new Byte[blockIndexTemp];
                                    stream.Read(data, 0, (int)blockIndexTemp);
                                    fileStream.Write(data, 0, data.Length);
                                    readStreamLengthTemp += blockIndexTemp;
                                }
                            }
                        }
                        //新文件目录
                        string dstDir = Path.Combine(basedir,"dst", id.ToString());
                        if (!Directory.Exists(dstDir))
                            Directory.CreateDirectory(dstDir);
                        // The pack result is expected at <guid>.zip. The client is given the GUID
                        // plus the original name with .zip appended.
                        string dstZipPath = Path.Combine(basedir, id.ToString() + ".zip");
                        // Placeholders in this template are replaced by plain text substitution
                        // below. The password and watermark text are escaped, while booleans are
                        // lowercased to JSON true or false.
                        string config = "{\"version\":\"1.0\",\"password\":\"parmPassWord\",\"packToRes\":true,\"limitReadOnly\":parmLimitReadOnly,\"limitPrint\":parmLimitPrint,\"limitOpen\":{\"limitCount\":parmCount,\"limitTime\":parmLimitTime,\"timeStart\":\"0-0-0\",\"timeEnd\":\"parmTimeEnd\"},\"policyPath\":\"parmPolicyPath\",\"resDir\":\"parmResDir\",\"tmpDir\":\"parmTmpDir\",\"srcDir\":\"parmSrcDir\",\"dstDir\":\"parmDstDir\",\"dstZipPath\":\"parmDstZipPath\",\"binding\":{},\"waterMark\":{\"screen\":parmScreenMark,\"screenWindow\":1,\"screenTextStyle\":{\"mode\":2,\"color\":\"11908533\",\"font\":\"宋体\",\"incline\":1,\"linenum\":9,\"size\":28,\"transparent\":127,\"word\":[{\"type\":0,\"location\":1,\"word\":\"parmWaterMark\"}]},\"print\":parmPrintMark,\"printTextStyle\":{\"mode\":2,\"color\":\"11908533\",\"font\":\"宋体\",\"incline\":1,\"linenum\":9,\"size\":52,\"transparent\":127,\"word\":[{\"type\":0,\"location\":1,\"word\":\"parmWaterMark\"}]},\"info\":{\"user\":\" \"}}}";

                        // Paths, the end time and the count go in unescaped. parmWaterMark appears
                        // twice, once for the screen watermark and once for the print watermark,
                        // and Replace fills both.
                        config = config.Replace("parmPassWord", JsonEscape(password)).Replace("parmLimitReadOnly", limitReadOnly.ToString().ToLower())
                            .Replace("parmLimitPrint", limitPrint.ToString().ToLower()).Replace("parmCount", limitCount.ToString().ToLower())
                            .Replace("parmLimitTime", limitTime.ToString().ToLower()).Replace("parmTimeEnd", timeEnd)
                            .Replace("parmPolicyPath", policyPath).Replace("parmResDir", resDir).Replace("parmTmpDir", tmpDir).Replace("parmSrcDir", srcDir)
                            .Replace("parmDstDir", dstDir).Replace("parmDstZipPath", dstZipPath).Replace("parmScreenMark", watermarkEnable.ToString().ToLower()).Replace("parmWaterMark", JsonEscape(text))
                            .Replace("parmPrintMark", parmPrintMark.ToString().ToLower());

                        // The length passed to the native call is the UTF-8 byte count. It exceeds
                        // config.Length when the template holds non-ASCII text, which is why both
                        // counts are written to the console.
                        byte[] temp = System.Text.Encoding.UTF8.GetBytes(config);
                        config = System.Text.Encoding.UTF8.GetString(temp);

                        Console.WriteLine($"VtExtOutsidePack>>>>>>>>>>>config.Length:{config.Length},temp.Length:{temp.Length}");

                        int VtExtLSRet = VtExtOutsidePack(config, temp.Length);
                        // The result keys are set only when the native pack returns 0. Any other
                        // code is logged.
                        if (VtExtLSRet == 0)
                        {
                            jsonResult["result"] = 0;
                            jsonResult["data"] = $"{id}";
                            jsonResult["secFileName"] = $"{doc2File.FileName}{".zip"}";
                        }
                        else
                            LogManager.Error($"生成加密外发失败", $"VtExtOutsidePack>>>>>>failure>>>>result={VtExtLSRet}", null);

                        Console.WriteLine($"VtExtOutsidePack>>>>>>>>>>>result:{VtExtLSRet}");
                        Console.WriteLine("VtExtOutsidePack end!");
                    }
                    
                    //加密外发记录
                    var userInfo = WebsiteUtility.Instance.EDoc2Managers.SignedInUserManager.GetSignedInUser(WebsiteUtility.CurrentUserToken);
                    // Assumes a signed-in user is found for the current token.
                    var userId = userInfo.IdentityId;
                    var userName = userInfo.Name;
                    // Records the file's size, owner and creation time along with the operator and
                    // client type. This happens whichever branch ran and whether it succeeded.
                    PublishMessageContent messageContent = new PublishMessageContent()
                    {
                        Size = doc2File.FileCurSize,
                        ObjectId = doc2File.FileId,
                        ObjectName = doc2File.FileName,
                        CreateOperatorId = doc2File.FileCreateOperator,
                        CreateOperatorName = doc2File.FileCreateOperatorName,
                        ObjectCreateTime = doc2File.FileCreateTime,
                        OperateTime = DateTime.Now,
                        OperateType = Private.FileOperateType.OperateType_Encrypt2,
                        ObjectType = Private.FileOperateObjectType.File,
                        PublishAuthType = Private.PublishAuthType.AuthType_SecondarySend,
                        OperatorId = userId,
                        OperatorName = userName,
                        Download = true,
                        ClientType = OrgServiceFactory.AuthenticationService.GetClientType(WebsiteUtility.CurrentUserToken).ToString(),
                    };

                    // The stored expiry is the end of the chosen day. The date is formatted with
                    // 23:59:59 and parsed back into a DateTime.
                    if (isExpiredAt)
                    {
                        var dateTime = Convert.ToDateTime(expiredAt).ToString("yyyy-MM-dd 23:59:59");
                        messageContent.ExpiredTime = Convert.ToDateTime(dateTime);
                    }

                    // Logs the option flags and values in one line, the watermark text included.
                    LogManager.Info("加密外发信息", $"过期时间：{isExpiredAt},有效期至：{expiredAt},使用次数:{isOpenLimit},{openLimit},允许修改:{isAllowModify},允许自删除:{isSelfDelete},允许打印:{isAllowPrint},允许设置水印内容:{watermarkEnable},水印内容：{text}");

                    // Dates are serialized as yyyy-MM-dd HH:mm:ss so the message keeps a fixed
                    // format.
                    var serialdata = JsonConvert.SerializeObject(messageContent, new IsoDateTimeConverter() { DateTimeFormat = "yyyy-MM-dd HH:mm:ss" });

                    // The serialized content is wrapped with the token, file id and signed-in user
                    // id. It is then published as a publish-operation instance message through the
                    // application.
                    var publishOperationMessage = new PublishOperationMessage(WebsiteUtility.CurrentUserToken, fileId, WebsiteUtility.Instance.EDoc2Managers.SignedInUserManager.GetSignedInUserId(WebsiteUtility.CurrentUserToken), serialdata);
                    EDoc2InstanceMessageData messageData = new EDoc2InstanceMessageData(WebsiteUtility.Instance, InstanceMessageEventTypes.EDoc2InstanceMessageData_PublishOperation, publishOperationMessage);
                    EDoc2Application.UniqueApplication.NotifyEDoc2InstanceMessage(messageData);
                }
            }

            // Contains only the keys set by a successful branch. Otherwise it is serialized as an
            // empty object.
            return Json(jsonResult);
        }
    }

}
