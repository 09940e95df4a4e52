/*
 * Tests the second factor. SaveMfa writes a user_mfa row, HasMFA says whether a row applies to
 * this user on this device, and Verify drives the CheckMFA dialog's private code box and click
 * handler by reflection. Totp computes the expected code separately so the dialog's check can be
 * compared with it. Each test deletes its rows in finally so the shared admin user carries no
 * second factor into other tests.
 */
using System;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using HQ.App;
using Xunit;

namespace HQ.Tests.Core
{
    /// <summary>
    /// The second factor after login: whether the user has one here (CheckMFA.HasMFA) and the
    /// code check of the CheckMFA dialog against the secret ConfigMFA stores.
    /// </summary>
    [Collection(TestDatabase.kCollection)]
    public class MfaTests
    {
        private readonly TestDatabase mDb;

        public MfaTests(TestDatabase inDb)
        {
            mDb = inDb;
        }

        /// <summary>
        /// The code an authenticator app shows (RFC 6238: HMAC-SHA1, 30 s, 6 digits) for a key
        /// that is the secret's UTF-8 bytes.
        /// </summary>
        private static string Totp(string inSecret, DateTime inUtc)
        {
            // Counts 30-second steps since 1970-01-01, so 90 seconds past it gives step 3. The
            // subtraction ignores DateTime.Kind, so inUtc must already be UTC.
            long step = (long)(inUtc - new DateTime(1970, 1, 1)).TotalSeconds / 30;
            byte[] counter = BitConverter.GetBytes(step);
            // The step is hashed as 8 big-endian bytes, so the little-endian bytes from
            // BitConverter are reversed.
            Array.Reverse(counter);
            byte[] hash = new HMACSHA1(Encoding.UTF8.GetBytes(inSecret)).ComputeHash(counter);
            // The low four bits of the last hash byte pick where four bytes are read. Masking the
            // top bit keeps the value non-negative, and the remainder by a million, zero-padded,
            // gives six digits.
            int offset = hash[hash.Length - 1] & 0x0f;
            int code = ((hash[offset] & 0x7f) << 24) | (hash[offset + 1] << 16) | (hash[offset + 2] << 8) | hash[offset + 3];
            return (code % 1000000).ToString("D6");
        }

        private static void SaveMfa(ConnMgr inConnMgr, string inSecret, string inDevice)
        {
            // as ConfigMFA.b_Save_Click stores a new setting
            NonQuery q = new NonQuery(inConnMgr, "INSERT user_mfa SET FK_Users=@FK_Users, Code=@Code, Service=@Service, Device=@Device, DeviceName=@DeviceName");
            q.AddInputParameter("@FK_Users", inConnMgr.UserKey);
            q.AddInputParameter("@Code", inSecret);
            q.AddInputParameter("@Service", (int)CheckMFA.MFAService.GoogleAuthenticator);
            // The tests show that a null device makes HasMFA true, while a set device must equal
            // CurrentDevice() to count.
            q.AddInputParameter("@Device", inDevice);
            q.AddInputParameter("@DeviceName", Environment.MachineName);
            q.Run();
            q.Close();
        }

        private static void ClearMfa(ConnMgr inConnMgr)
        {
            NonQuery q = new NonQuery(inConnMgr, "DELETE FROM user_mfa WHERE FK_Users=@FK_Users");
            q.AddInputParameter("@FK_Users", inConnMgr.UserKey);
            q.Run();
            q.Close();
        }

        private static DialogResult Verify(ConnMgr inConnMgr, string inCode)
        {
            using (CheckMFA dialog = new CheckMFA(inConnMgr, inConnMgr.UserKey))
            {
                ((TextBox)typeof(CheckMFA).GetField("t_Code", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog)).Text = inCode;
                // The handler is invoked directly with a null sender, and the DialogResult it sets
                // is read before the dialog is disposed.
                typeof(CheckMFA).GetMethod("b_Verify_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(dialog, new object[] { null, EventArgs.Empty });
                return dialog.DialogResult;
            }
        }

        [Fact]
        public async Task CodeFromTheAuthenticatorPassesAndAnOldOneDoesNot()
        {
            ConnMgr connMgr = mDb.AdminSession();
            string secret = Guid.NewGuid().ToString().Replace("-", "");
            try
            {
                SaveMfa(connMgr, secret, null);
                Assert.True(await CheckMFA.HasMFA(connMgr, connMgr.UserKey));

                Assert.Equal(DialogResult.OK, Verify(connMgr, Totp(secret, DateTime.UtcNow)));
                // A code from an hour earlier lies 120 steps back and must not yield OK.
                Assert.NotEqual(DialogResult.OK, Verify(connMgr, Totp(secret, DateTime.UtcNow.AddHours(-1))));
            }
            finally
            {
                ClearMfa(connMgr);
            }
        }

        [Fact]
        public async Task SettingBoundToAnotherAccountIsNotAskedForHere()
        {
            ConnMgr connMgr = mDb.AdminSession();
            try
            {
                Assert.False(await CheckMFA.HasMFA(connMgr, connMgr.UserKey));
                // A row bound to some other device string leaves HasMFA false, and only the row
                // for CurrentDevice() turns it on.
                SaveMfa(connMgr, "another-secret", "S-1-5-21-0-0-0-1001");
                Assert.False(await CheckMFA.HasMFA(connMgr, connMgr.UserKey));
                SaveMfa(connMgr, "this-secret", CheckMFA.CurrentDevice());
                Assert.True(await CheckMFA.HasMFA(connMgr, connMgr.UserKey));
            }
            finally
            {
                ClearMfa(connMgr);
            }
        }
    }
}
