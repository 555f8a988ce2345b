using System;
using System.Collections.Generic;

namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// Result codes of the client-upgrade calls.
    /// </summary>
    public enum CommonRetCode
    {
        OK = 0,
        UNKNOWNERROR = 1
    }

    /// <summary>
    /// How an upgrading strategy is pushed: to everyone, or to the users and departments it names.
    /// </summary>
    public enum PushType
    {
        Custome = 1
    }

    public static class CommonConst
    {
        /// <summary>
        /// The separator of the id lists of an upgrading strategy's content.
        /// </summary>
        public static readonly string[] COMMPA_STRING = { "," };
    }

    /// <summary>
    /// A released client version with its image (of the kind whose package is an image, as the QR code).
    /// </summary>
    public class EDoc2UpdatedVersionInfo : EDoc2UpdatedVersion
    {
    }

    /// <summary>
    /// A client's installation of an upgrade.
    /// </summary>
    public class EDoc2Installationlog
    {
        public string Installid { get; set; }

        public string Strategyid { get; set; }

        public string Version { get; set; }

        public int ProductType { get; set; }

        public string User_account { get; set; }

        public string IpAddress { get; set; }

        public DateTime UpdateTime { get; set; }

        public int UpdateState { get; set; }

        public string Remarks { get; set; }
    }
}
