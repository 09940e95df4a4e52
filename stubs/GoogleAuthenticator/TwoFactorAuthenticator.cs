// Stands for the Google.Authenticator library (TOTP setup codes and PIN checks for an
// authenticator app). Not served here; the work is handed on to Otp.NET (TOTP) and QRCoder (PNG).
// Key scheme of the callers (App/ConfigMFA.cs, App/CheckMFA.cs): the stored secret is plain text,
// its UTF-8 bytes are the key, the app receives the key in Base32 (no padding); SHA1, 6 digits,
// 30 s steps, codes up to 5 minutes early or late are accepted.
using System;
using System.Text;
using OtpNet;
using QRCoder;

namespace Google.Authenticator
{
    /// <summary>
    /// What the authenticator app needs to enrol: the key to type in and a QR image of the otpauth URI.
    /// </summary>
    public class SetupCode
    {
        public string ManualEntryKey { get; internal set; }

        /// <summary>
        /// A data URL: "data:image/png;base64," followed by the PNG of the QR code.
        /// </summary>
        public string QrCodeSetupImageUrl { get; internal set; }
    }

    public class TwoFactorAuthenticator
    {
        // 10 steps of 30 s either side: 5 minutes of clock drift
        private const int mDriftSteps = 10;

        public SetupCode GenerateSetupCode(string inIssuer, string inAccount, string inSecret, bool inSecretIsBase32, int inQRPixelsPerModule)
        {
            byte[] key = KeyOf(inSecret, inSecretIsBase32);
            string sKey = Base32Encoding.ToString(key).TrimEnd('=');

            string sUri = "otpauth://totp/" + Uri.EscapeDataString(inIssuer) + ":" + Uri.EscapeDataString(inAccount)
                + "?secret=" + sKey + "&issuer=" + Uri.EscapeDataString(inIssuer);

            byte[] png;
            using (QRCodeGenerator gen = new QRCodeGenerator())
            using (QRCodeData data = gen.CreateQrCode(sUri, QRCodeGenerator.ECCLevel.M))
            {
                png = new PngByteQRCode(data).GetGraphic(Math.Max(1, inQRPixelsPerModule));
            }

            return new SetupCode
            {
                ManualEntryKey = sKey,
                QrCodeSetupImageUrl = "data:image/png;base64," + Convert.ToBase64String(png)
            };
        }

        /// <summary>
        /// Checks a PIN against a plain-text secret (the callers' scheme).
        /// </summary>
        public bool ValidateTwoFactorPIN(string inSecret, string inPin)
        {
            if (string.IsNullOrEmpty(inSecret) || string.IsNullOrWhiteSpace(inPin))
                return false;

            Totp totp = new Totp(KeyOf(inSecret, false), 30, OtpHashMode.Sha1, 6);
            return totp.VerifyTotp(inPin.Trim().Replace(" ", ""), out long step, new VerificationWindow(mDriftSteps, mDriftSteps));
        }

        private static byte[] KeyOf(string inSecret, bool inSecretIsBase32)
        {
            return inSecretIsBase32 ? Base32Encoding.ToBytes(inSecret) : Encoding.UTF8.GetBytes(inSecret);
        }
    }
}
