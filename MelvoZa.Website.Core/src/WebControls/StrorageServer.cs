/*
 * Data holder for one storage server and, in the second group of properties, one of its virtual
 * directories. It has no behaviour and no checks, so any values are carried exactly as set.
 */
using System.Security.Cryptography;
using MelvoZa;
using MelvoZa.Document;

using Newtonsoft.Json;
using System.Data.Common;
using MelvoZa.Dto.Org;

namespace MelvoZa.Website.WebControls
{
    public class StrorageServer
    {
        public int ServerId
        {
            get;
            set;
        }

        public string ServerName
        {
            get;
            set;
        }

        public bool IsEnabled
        {
            get;
            set;
        }

        public string ServerAddress
        {
            get;
            set;
        }

        public int RegionId
        {
            get;
            set;
        }

        public string ServerUsername
        {
            get;
            set;
        }

        public string ServerPassword
        {
            get;
            set;
        }

        public string StorageServerType
        {
            get;
            set;
        }

  
        #region 虚拟目录属性
        public string RealAddress { get; set; }

        public int DirId
        {
            get;
            set;
        }
        
        public long LastModifyTime
        {
            get;
            set;
        }
        
        public string StorageType
        {
            get;
            set;
        }
        
        /// <summary>
        /// The three directory sizes are independent longs. Nothing here derives DirAvailableSize
        /// from DirMaxSize and DirUsedSize, so whoever fills them must keep them consistent.
        /// </summary>
        public long DirMaxSize
        {
            get;
            set;
        }
        
        public long DirUsedSize
        {
            get;
            set;
        }
        
        public long DirAvailableSize
        {
            get;
            set;
        }
        #endregion
    }
}
