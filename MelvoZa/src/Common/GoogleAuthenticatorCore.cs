using System.Collections.Generic;
using System.Text;
using OtpNet;

namespace MelvoZa.Common
{
    /// <summary>
    /// The time-based one-time passwords of an authenticator app (RFC 6238, through Otp.NET): the app is set up
    /// from the user's secret key, and the six digits it shows are checked against the same key.
    /// </summary>
    public static class GoogleAuthenticatorCore
    {
        /// <summary>
        /// Whether the code is the one the key gives now (or one step before or after).
        /// </summary>
        public static bool ValidateTwoFactorPIN(string secretKey, string code)
        {
            if (string.IsNullOrEmpty(secretKey) || string.IsNullOrWhiteSpace(code))
            {
                return false;
            }
            long timeStep;
            return new Totp(Encoding.UTF8.GetBytes(secretKey)).VerifyTotp(code.Trim(), out timeStep, VerificationWindow.RfcSpecifiedNetworkDelay);
        }

        /// <summary>
        /// What an authenticator app is set up from: the otpauth address its QR code holds, and the key to
        /// type in by hand.
        /// </summary>
        public static Dictionary<string, string> QrCodeSetupImageUrl(string issuer, string secretKey, string account)
        {
            string key = Base32Encoding.ToString(Encoding.UTF8.GetBytes(secretKey));
            return new Dictionary<string, string>
            {
                { "QrCodeSetupImageUrl", new OtpUri(OtpType.Totp, key, account, issuer).ToString() },
                { "ManualEntryKey", key }
            };
        }
    }
}
