/*
 * Plain data holder describing a region: identifiers, name, port, server and type, all held as
 * strings, plus a list of StrorageServer entries attached to it.
 */
using System.Collections.Generic;
using MelvoZa;
using System.Drawing;
using MelvoZa.Region;


namespace MelvoZa.Website.WebControls
{
    public class Region
    {
        public string RegionId { get; set; }

        public string InstanceId { get; set; }

        public string RegionName { get; set; }

        public string RegionPort { get; set; }

        public string RegionServer { get; set; }

        public string RegionType { get; set; }

        /// <summary>
        /// Each entry in this list is one StrorageServer attached to the region; nothing in this
        /// class fills or checks it.
        /// </summary>
        public List<StrorageServer> Storages { get; set; }


    }
}
