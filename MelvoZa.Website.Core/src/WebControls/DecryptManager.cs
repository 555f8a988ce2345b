using System;
using System.Collections.Generic;
using MelvoZa.Region;
using MelvoZa.Website.Core;
using Newtonsoft.Json;

namespace MelvoZa.Website.WebControls
{
    /// <summary>
    /// The decryption records of file versions as a branch site asks the main site for them (RegionApi's
    /// "DecryptManager" calls): each answer is in "data".
    /// </summary>
    public class DecryptManager : RichClientControl
    {
        protected void IsEnableDecryption(Dictionary<string, object> result)
        {
            result["data"] = WebsiteUtility.Instance.FileDecryptManagement.IsEnableDecryption().ToString();
            result["result"] = 0;
        }

        protected void UpdateDecryptStatus(Dictionary<string, object> result)
        {
            result["data"] = WebsiteUtility.Instance.FileDecryptManagement.UpdateDecryptStatus(PageHelper.GetFormValue("fileVerId", 0),
                PageHelper.GetFormValue("decryptIP"), PageHelper.GetFormValue("status", 0), PageHelper.GetFormValue("storagePath"), PageHelper.GetFormValue("decError"));
            result["result"] = 0;
        }

        protected void GetDecryptStatus(Dictionary<string, object> result)
        {
            result["data"] = WebsiteUtility.Instance.FileDecryptManagement.GetDecryptStatus(PageHelper.GetFormValue("fileVerId", 0));
            result["result"] = 0;
        }

        protected void GetDecryptFile(Dictionary<string, object> result)
        {
            var info = WebsiteUtility.Instance.FileDecryptManagement.GetDecryptFile(PageHelper.GetFormValue("fileVerId", 0));
            result["data"] = info == null ? null : JsonConvert.SerializeObject(info);
            result["result"] = 0;
        }

        protected void VerifyFileEncrypted(Dictionary<string, object> result)
        {
            Enum.TryParse(PageHelper.GetFormValue("regionType"), out RegionTypes regionType);
            result["data"] = WebsiteUtility.Instance.FileDecryptManagement.VerifyFileEncrypted(PageHelper.GetFormValue("fileVerId", 0),
                PageHelper.GetFormValue("fileId", 0), PageHelper.GetFormValue("fileName"), PageHelper.GetFormValue("regionId", 0), regionType).ToString();
            result["result"] = 0;
        }
    }
}
