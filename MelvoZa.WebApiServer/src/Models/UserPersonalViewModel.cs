/*
 * Holds the data for a user personal-space view: a select list, security level name options, and
 * share and outgoing flags kept as strings.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace MelvoZa.WebApiServer.Models
{
   public  class UserPersonalViewModel
    {
        public SelectList list;
        public List<SelectListItem> SecLevelNames { get; set; }
        /// <summary>
        /// 是否开启共享
        /// </summary>
        public string share { get; set; }
        /// <summary>
        /// 是否开启外发
        /// </summary>
        public string outgoing { get; set; }
    }
}
