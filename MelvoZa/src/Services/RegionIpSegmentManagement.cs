using System.Collections.Generic;
using System.Linq;
using System.Net;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.Region;

namespace MelvoZa.Services
{
    public class RegionIpSegmentManagement : EDoc2ServiceBase, IRegionIpSegmentManagement, IBaseManagement
    {
        public int CreateRegionIpSegment(string token, EDoc2RegionIpSegment regionIpSegment, out int ipsId)
        {
            ipsId = 0;
            int check = Check(regionIpSegment);
            if (check != (int)EDoc2ErrorCode.Sucess)
            {
                return check;
            }
            var entity = new RegionIpSegmentDataEntity { RegionId = regionIpSegment.RegionId, IPSegment = regionIpSegment.IPSegment };
            _instance.DataProviderManager.RegionIpSegmentDataProvider.Insert(entity);
            ipsId = entity.IPSId;
            return (int)EDoc2ErrorCode.Sucess;
        }

        public int UpdateRegionIpSegmentById(string token, EDoc2RegionIpSegment regionIpSegment)
        {
            var provider = _instance.DataProviderManager.RegionIpSegmentDataProvider;
            RegionIpSegmentDataEntity entity = provider.SelectByPrimaryKeys(regionIpSegment.IPSId);
            if (entity == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            int check = Check(regionIpSegment);
            if (check != (int)EDoc2ErrorCode.Sucess)
            {
                return check;
            }
            entity.RegionId = regionIpSegment.RegionId;
            entity.IPSegment = regionIpSegment.IPSegment;
            provider.Update(entity);
            return (int)EDoc2ErrorCode.Sucess;
        }

        public int DeleteRegionIpSegmentById(string token, int ipsId)
        {
            return _instance.DataProviderManager.RegionIpSegmentDataProvider.DeleteByPrimaryKeys(ipsId) == 0 ? (int)EDocErrorCode.Unsuccessful : (int)EDoc2ErrorCode.Sucess;
        }

        public int GetRegionIpSegmentById(int ipsId, out EDoc2RegionIpSegment regionIpSegment)
        {
            RegionIpSegmentDataEntity entity = _instance.DataProviderManager.RegionIpSegmentDataProvider.SelectByPrimaryKeys(ipsId);
            regionIpSegment = entity == null ? null : ToSegment(entity);
            return entity == null ? (int)EDocErrorCode.Unsuccessful : (int)EDoc2ErrorCode.Sucess;
        }

        public int GetRegionIpSegmentByRegionId(int regionId, out IList<EDoc2RegionIpSegment> regionIpSegments)
        {
            regionIpSegments = _instance.DataProviderManager.RegionIpSegmentDataProvider.Query(s => s.RegionId == regionId)
                .OrderBy(s => s.IPSId)
                .Select(ToSegment)
                .ToList();
            return (int)EDoc2ErrorCode.Sucess;
        }

        public int GetRegionIdByIp(string ip)
        {
            long address;
            if (!TryParse(ip, out address))
            {
                return 0;
            }
            RegionIpSegmentDataEntity segment = _instance.DataProviderManager.RegionIpSegmentDataProvider.Select()
                .OrderBy(s => s.IPSId)
                .FirstOrDefault(s =>
                {
                    long first, last;
                    return TryParseSegment(s.IPSegment, out first, out last) && address >= first && address <= last;
                });
            return segment == null ? 0 : segment.RegionId;
        }

        /// <summary>
        /// A segment needs its region and a well-formed address, range or block.
        /// </summary>
        private int Check(EDoc2RegionIpSegment regionIpSegment)
        {
            if (_instance.DataProviderManager.RegionDataProvider.SelectByPrimaryKeys(regionIpSegment.RegionId) == null)
            {
                return (int)EDoc2ErrorCode.NoRegion;
            }
            long first, last;
            return TryParseSegment(regionIpSegment.IPSegment, out first, out last) ? (int)EDoc2ErrorCode.Sucess : (int)EDoc2ErrorCode.RequestParamsError;
        }

        /// <summary>
        /// The first and last address of "a.b.c.d", "a.b.c.d-e.f.g.h" or "a.b.c.d/bits".
        /// </summary>
        internal static bool TryParseSegment(string segment, out long first, out long last)
        {
            first = last = 0;
            string[] range = (segment ?? string.Empty).Split('-');
            string[] block = range[0].Split('/');
            int bits = 32;
            if (range.Length > 2 || block.Length > 2 || (block.Length == 2 && (range.Length == 2 || !int.TryParse(block[1], out bits) || bits < 0 || bits > 32)))
            {
                return false;
            }
            if (!TryParse(block[0], out first))
            {
                return false;
            }
            if (range.Length == 2)
            {
                return TryParse(range[1], out last) && last >= first;
            }
            long size = 1L << (32 - bits);
            first -= first % size;
            last = first + size - 1;
            return true;
        }

        internal static bool TryParse(string ip, out long address)
        {
            address = 0;
            IPAddress parsed;
            if (string.IsNullOrEmpty(ip) || !IPAddress.TryParse(ip.Trim(), out parsed))
            {
                return false;
            }
            if (parsed.IsIPv4MappedToIPv6)
            {
                parsed = parsed.MapToIPv4();
            }
            byte[] bytes = parsed.GetAddressBytes();
            if (bytes.Length != 4)
            {
                return false;
            }
            address = ((long)bytes[0] << 24) | ((long)bytes[1] << 16) | ((long)bytes[2] << 8) | bytes[3];
            return true;
        }

        private static EDoc2RegionIpSegment ToSegment(RegionIpSegmentDataEntity entity)
        {
            return new EDoc2RegionIpSegment { IPSId = entity.IPSId, RegionId = entity.RegionId, IPSegment = entity.IPSegment };
        }
    }
}
