/*
 * Backs a security-level dropdown: SecLevel holds the chosen value, and SecLevelNames rebuilds its
 * items from the document service on each read.
 */
using MelvoZa.WebApiServer.Helper;
using MelvoZa.Website;
using Microsoft.AspNetCore.Mvc.Rendering;
using System.Collections.Generic;

namespace MelvoZa.WebApiServer.Models {
    public class UserSecLevelViewModel
    {
        public string SecLevel { get; set; }
        public List<SelectListItem> SecLevelNames
        {
            get {
                List<SelectListItem> secLevelNames = new List<SelectListItem>();
                List<Document.SecLevel> secList = null;
                int result = WebsiteUtility.Instance.DocumentManagement.GetSecLevelList(ref secList);
                foreach (var item in secList)
                {
                    // Each item shows the level name as its text and carries the level id, as a
                    // string, as its value.
                    secLevelNames.Add(new SelectListItem() { Text = item.SecLevelName, Value = item.SecLevelId.ToString() });
                }
                return secLevelNames;

            }
        }
    }
}
