/*
 * Converts login strategy settings between LoginStrategyInfo and a flat web form. The constructor
 * joins AD server domains and names into comma-separated strings, and IP ranges into
 * semicolon-separated strings. Map splits them again, accepting full-width commas and semicolons,
 * and builds a new LoginStrategyInfo. Domains and names pair up by position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Dto.Org;

namespace MelvoZa.WebApiServer.Models
{
    public class LoginStrategyModel
    {
        public LoginStrategyModel()
        { }

        public LoginStrategyModel(LoginStrategyInfo strategy) {
            // When ADServers is null, both AD strings stay null, and Map then creates an empty
            // server list.
            if (strategy.ADServers != null) {
                adServerAddress = "";
                adServerName = "";
                foreach (var aDServerInfo in strategy.ADServers) {
                    // Side effect: each server of the passed-in strategy gets the strategy's
                    // ADServerType written onto it.
                    aDServerInfo.ADServerType = strategy.ADServerType;
                    adServerAddress += aDServerInfo.Domain + ",";
                    // Empty names are left out of the joined list, so the names string can hold
                    // fewer entries than the domains string.
                    if (!string.IsNullOrEmpty(aDServerInfo.Name)) {
                        adServerName += aDServerInfo.Name + ",";
                    }
                }
                // Each entry was followed by a comma, and trimming drops the last one. For
                // example, domains a and b give "a,b".
                adServerAddress= adServerAddress.TrimEnd(',');
                adServerName = adServerName.TrimEnd(',');
            }
            adServerType = strategy.ADServerType;
            if (strategy.AllowIpRanges!=null) {
                allowIpRange= string.Join(";", strategy.AllowIpRanges.ToArray());
            }
            authenticationWay = strategy.AuthenticationWay;
            if (strategy.DenyIpRanges!=null) {
                denyIpRange= string.Join(";", strategy.DenyIpRanges.ToArray());
            }
            enableIpFilter = strategy.EnableIpFilter;
            enableAutoLogin = strategy.EnableAutoLogin;
            enableValidateCode = strategy.EnableValidateCode;
            enableValidateTwoFactor = strategy.EnableValidateTwoFactor;
            enableValidateInteg = strategy.EnableValidateInteg;
            enableValidateTwoFactorType = strategy.EnableValidateTwoFactorType;
            sessionDuration = Convert.ToInt32(strategy.SessionDuration);
            repeatStrgtegy = strategy.RepeatStrgtegy;
        }

        public SignInRepeatStrgtegy repeatStrgtegy { get; set; }
        public AuthenticationWay authenticationWay { get; set; }
        public ADServerType adServerType { get; set; }
        public string adServerAddress { get; set; }
        public string adServerName { get; set; }
        public bool enableAutoLogin { get; set; }
        public bool enableValidateCode { get; set; }
        public bool enableValidateTwoFactor { get; set; }
        public bool enableValidateInteg { get; set; }
        public EnableValidateTwoFactorEnum enableValidateTwoFactorType { get; set; }
        public bool enableIpFilter { get; set; }
        public string allowIpRange { get; set; }
        public string denyIpRange { get; set; }
        public int sessionDuration { get; set; }

        public LoginStrategyInfo Map() {
            var ADServers = new List<ADServerInfo>();
            string[] address = null;
            if (!string.IsNullOrEmpty(adServerAddress)){
                // Full-width commas are replaced on this instance's own property before splitting,
                // so calling Map changes the model.
                adServerAddress=adServerAddress.Replace("，", ",");
                address = adServerAddress.Split(',');
            }
            string[] arrayName=null;
            if (!string.IsNullOrEmpty(adServerName)) {
                adServerName=adServerName.Replace("，", ",");
                arrayName = adServerName.Split(',');
            }
           
            if (address != null) {
                for (int i = 0; i < address.Length; i++) {
                    // Names are matched by index, and a domain with no name at its position gets
                    // "". For example, "a.com,b.com" with "A" gives the servers (a.com, A) and
                    // (b.com, "").
                    ADServers.Add(new ADServerInfo() { Domain = address[i], Name = arrayName != null && arrayName.Length > i ? arrayName[i] : "" });
                }
            }

            List<string> AllowIpRanges = null, DenyIpRanges = null;
            // A null range stays null in the result. An empty string gives a list with one empty
            // entry, because Split always returns at least one element.
            if (allowIpRange != null) {
                allowIpRange = allowIpRange.Replace('；', ';');
                AllowIpRanges = allowIpRange.Split(';').ToList();
            }
            if (denyIpRange != null) {
                denyIpRange = denyIpRange.Replace('；', ';');
                DenyIpRanges = denyIpRange.Split(';').ToList();
            }
            return new LoginStrategyInfo() {
                ADServers = ADServers,
                ADServerType = adServerType,
                EnableAutoLogin = enableAutoLogin,
                AllowIpRanges = AllowIpRanges,
                AuthenticationWay = authenticationWay,
                DenyIpRanges = DenyIpRanges,
                EnableIpFilter = enableIpFilter,
                EnableValidateCode = enableValidateCode,
                EnableValidateInteg = enableValidateInteg,
                EnableValidateTwoFactor = enableValidateTwoFactor,
                EnableValidateTwoFactorType = enableValidateTwoFactorType,
                RepeatStrgtegy = repeatStrgtegy,
                SessionDuration = sessionDuration
            };
        }
    }
}
