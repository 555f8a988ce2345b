/*
 * Static wrappers that push local departments and users into the WeChat Work address book through
 * Senparc's MailListApi, each returning only the API's errcode. Department and user data come from
 * the application's DepartmentInfo and UserInfo objects. Ids are converted to long, and user
 * fields are mapped onto Senparc's member create and update requests. The caller supplies the
 * access token on every call.
 */
using Senparc.Weixin;
using Senparc.Weixin.Work.AdvancedAPIs;
using System;
using MelvoZa.Dto.Org;
using Senparc.Weixin.Work.AdvancedAPIs.MailList.Member;

namespace MelvoZa.WebApiServer.Controllers
{
    public class WechatApi
    {
        /// <summary>
        /// 创建微信部门
        /// </summary>
        /// <param name="accessToken">微信操作需要的accessToken</param>
        /// <param name="order">顺序号(默认为100000000) 数量指越大排序越靠后</param>
        /// <param name="wechatDept"></param>
        /// <returns></returns>
        public static ReturnCode_Work CreateDepartment(string accessToken, int order, DepartmentInfo wechatDept)
        {
            //创建微信部门
            var result = MailListApi.CreateDepartment(accessToken, wechatDept.Name, Convert.ToInt64(wechatDept.ParentIdentityId), order, Convert.ToInt64(wechatDept.IdentityId));

            // IdentityId and ParentIdentityId go through Convert.ToInt64 and are sent as the
            // department id and the parent id, so WeChat uses the local id.
            return result.errcode;
        }
        /// <summary>
        /// 修改微信部门
        /// </summary>
        /// <param name="accessToken">微信操作需要的accessToken</param>
        /// <param name="order">顺序号(默认为100000000) 数量指越大排序越靠后</param>
        /// <param name="wechatDept"></param>
        /// <returns></returns>
        public static ReturnCode_Work UpdateDepartment(string accessToken, int order, DepartmentInfo wechatDept)
        {
            //修改微信部门
            var result = MailListApi.UpdateDepartment(accessToken, Convert.ToInt64(wechatDept.IdentityId), wechatDept.Name, (Convert.ToInt64(wechatDept.ParentIdentityId)), order);
            // Argument order differs from CreateDepartment: here the id comes before the name.
            return result.errcode;
        }

        /// <summary>
        /// 删除微信部门
        /// </summary>
        /// <param name="accessToken"></param>
        /// <param name="depId"></param>
        /// <returns></returns>
        public static ReturnCode_Work DeleteDepartment(string accessToken, long depId)
        {
            // depId is the WeChat department id, which CreateDepartment sets from IdentityId.
            var result = MailListApi.DeleteDepartment(accessToken, depId);
            return result.errcode;
        }

        /// <summary>
        /// 创建微信用户
        /// </summary>
        /// <param name="accessToken">微信操作需要的accessToken</param>
        /// <param name="wechatUser"></param> 
        /// <param name="department"></param>
        /// <returns></returns>
        public static ReturnCode_Work CreateUser(string accessToken, UserInfo wechatUser, long[] department)
        {
            // A null or empty Mobile becomes an empty string, and the mobile field is then left
            // unset.
            string mobile = !string.IsNullOrEmpty(wechatUser.Mobile) ? wechatUser.Mobile : "";

            MemberCreateRequest member = new MemberCreateRequest();
            member.userid = wechatUser.Account;
            member.name = wechatUser.Name;
            member.department = department;
            // Any gender other than Male is sent as "2".
            member.gender = wechatUser.Gender == Gender.Male ? "1" : "2";
            member.enable = 1;
            // Optional fields are set only when non-empty, so blank local values are not sent.
            if (!string.IsNullOrEmpty(wechatUser.MainPositionName))
            {
                member.position = wechatUser.MainPositionName;
            }
            if (!string.IsNullOrEmpty(wechatUser.Email))
            {
                member.email = wechatUser.Email;
            }
            if (!string.IsNullOrEmpty(wechatUser.Telephone))
            {
                member.telephone = wechatUser.Telephone;
            }
            if (!string.IsNullOrEmpty(mobile))
            {
                member.mobile = mobile;
            }

            var result = MailListApi.CreateMember(accessToken, member);
            return result.errcode;
        }
        /// <summary>
        /// 编辑微信用户
        /// </summary>
        /// <param name="accessToken">微信操作需要的accessToken</param>
        /// <param name="wechatUser"></param> 
        /// <param name="department"></param>
        /// <returns></returns>
        public static ReturnCode_Work UpdateUser(string accessToken, UserInfo wechatUser, long[] department)
        {
            //用户不存在的不能进行修改。修改前先判断一次（getmember）是否存在用户。
            var user = MailListApi.GetMember(accessToken, wechatUser.Account);
            // A null result from GetMember skips the update and reports the success code.
            if (user != null)
            {
                string mobile = !string.IsNullOrEmpty(wechatUser.Mobile) ? wechatUser.Mobile : "";
                // A mobile already stored in WeChat takes precedence over the local one. For
                // example, local 111 with WeChat 222 sends 222, while an empty WeChat mobile sends
                // 111.
                mobile = !string.IsNullOrEmpty(user.mobile) ? user.mobile : mobile;

                MemberUpdateRequest member = new MemberUpdateRequest();
                member.userid = wechatUser.Account;
                member.name = wechatUser.Name;
                member.department = department;
                // Gender and enable are mapped the same way as in CreateUser.
                member.gender = wechatUser.Gender == Gender.Male ? "1" : "2";
                member.enable = 1;
                if (!string.IsNullOrEmpty(wechatUser.MainPositionName))
                {
                    member.position = wechatUser.MainPositionName;
                }
                if (!string.IsNullOrEmpty(wechatUser.Email))
                {
                    member.email = wechatUser.Email;
                }
                if (!string.IsNullOrEmpty(wechatUser.Telephone))
                {
                    member.telephone = wechatUser.Telephone;
                }
                if (!string.IsNullOrEmpty(mobile))
                {
                    member.mobile = mobile;
                }
                var result = MailListApi.UpdateMember(accessToken, member);
                return result.errcode;
            }
            else
            {
                return ReturnCode_Work.请求成功;
            }
        }

        /// <summary>
        /// 删除微信用户
        /// </summary>
        /// <param name="accessToken"></param>
        /// <param name="userId"></param>
        /// <returns></returns>
        public static ReturnCode_Work DeleteUser(string accessToken, string userId)
        {
            var result = MailListApi.DeleteMember(accessToken, userId);
            return result.errcode;
        }
    }


}
