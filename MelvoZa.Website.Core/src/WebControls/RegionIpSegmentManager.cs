/*
 * Form-driven handlers that create, update, delete and read IP segments tied to a region. Each
 * handler pulls its arguments from the posted form through PageHelper and forwards them to
 * WebsiteUtility.Instance.RegionIpSegmentManagement. It then writes the returned status code under
 * the "result" key of the caller's dictionary, adding any created id or fetched records beside it.
 * The three write handlers pass the current user's token; the two read handlers call without one.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using MelvoZa.Region;

namespace MelvoZa.Website.WebControls
{
    public class RegionIpSegmentManager : RichClientControl
    {
        public void CreateRegionIpSegment(Dictionary<string, object> result)
        {
            string userToken = WebsiteUtility.CurrentUserToken;

            int regionId = PageHelper.GetFormValue("regionId", 0);
            string ipSegment = PageHelper.GetFormValue("ipSegment");

            // A missing or zero regionId and an empty segment both stop here with a parameter
            // error before anything reaches the management layer.
            if (regionId == 0 || string.IsNullOrEmpty(ipSegment))
            {
                result["result"] = EDoc2ErrorCode.RequestParamsError;
                return;
            }

            // The segment text is trimmed, so surrounding whitespace in the form value is not
            // stored.
            MelvoZa.Region.EDoc2RegionIpSegment regionIpSegment = new MelvoZa.Region.EDoc2RegionIpSegment
            {
                RegionId = regionId,
                IPSegment = ipSegment.Trim()
            };
            int rint, ipsId;
            rint = WebsiteUtility.Instance.RegionIpSegmentManagement.CreateRegionIpSegment(userToken, regionIpSegment, out ipsId);
            result["result"] = rint;
            // ipsId is written whatever rint is, so callers should check result["result"] before
            // trusting it.
            result["ipsId"] = ipsId;

        }

        public void UpdateRegionIpSegmentById(Dictionary<string, object> result)
        {
            string userToken = WebsiteUtility.CurrentUserToken;

            int regionId = PageHelper.GetFormValue("regionId", 0);
            string ipSegment = PageHelper.GetFormValue("ipSegment");
            int ipsId = PageHelper.GetFormValue("ipsId", 0);


            // All three values are required; an ipsId of 0 is what GetFormValue returns here when
            // the form has none.
            if (regionId == 0 || string.IsNullOrEmpty(ipSegment) || ipsId == 0)
            {
                result["result"] = EDoc2ErrorCode.RequestParamsError;
                return;
            }

            MelvoZa.Region.EDoc2RegionIpSegment regionIpSegment = new MelvoZa.Region.EDoc2RegionIpSegment
            {
                RegionId = regionId,
                IPSegment = ipSegment.Trim(),
                IPSId = ipsId
            };
            int rint;
            rint = WebsiteUtility.Instance.RegionIpSegmentManagement.UpdateRegionIpSegmentById(userToken, regionIpSegment);
            result["result"] = rint;
        }

        public void DeleteRegionIpSegmentById(Dictionary<string, object> result)
        {
            string userToken = WebsiteUtility.CurrentUserToken;

            // Unlike update, a missing ipsId is not rejected here; it reaches the delete call as 0
            // and the returned status code is reported as is.
            int ipsId = PageHelper.GetFormValue("ipsId", 0);
            int rint;
            rint = WebsiteUtility.Instance.RegionIpSegmentManagement.DeleteRegionIpSegmentById(userToken, ipsId);
            result["result"] = rint;
        }

        public void GetRegionIpSegmentById(Dictionary<string, object> result)
        {
            int ipsId = PageHelper.GetFormValue("ipsId", 0);
            int rint;
            MelvoZa.Region.EDoc2RegionIpSegment regionIpSegment;
            rint = WebsiteUtility.Instance.RegionIpSegmentManagement.GetRegionIpSegmentById(ipsId, out regionIpSegment);
            result["result"] = rint;
            // The segment key is only added when a record came back, so a missing key means the
            // lookup found nothing or failed.
            if (regionIpSegment != null)
            {
                result["regionIpSegment"] = regionIpSegment;
            }

        }

        public void GetRegionIpSegmentByRegionId(Dictionary<string, object> result)
        {
            int regionId = PageHelper.GetFormValue("regionId", 0);
            int rint;
            IList<EDoc2RegionIpSegment> regionIpSegmentList;
            rint = WebsiteUtility.Instance.RegionIpSegmentManagement.GetRegionIpSegmentByRegionId(regionId, out regionIpSegmentList);
            result["result"] = rint;
            if (regionIpSegmentList != null)
            {
                result["regionIpSegmentList"] = regionIpSegmentList;
            }
            else
            {
                // A null list is replaced by the literal string "[]" so the key is always present;
                // note the value is a string, not an empty list object.
                result["regionIpSegmentList"] = "[]";
            }
        }

    }
}
