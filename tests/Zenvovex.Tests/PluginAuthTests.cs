/*
 * Checks PluginAuth through SignIn.Restart, which each test calls to get a fresh instance with a
 * chosen key or none. Login needs a stored key and a PCC and sign-on that are both configured.
 * Once signed in, the page and admin URL builders use the session's token. Clearing the key ends
 * the session and also survives a restart.
 */
using System;
using System.IO;
using System.Reflection;
using Travelport.Smartpoint.Helpers.UI;
using Xunit;
using Zenvovex.Common;

namespace Zenvovex.Tests
{
    [Collection("host")]
    public class PluginAuthTests
    {
        [Fact]
        public void Login_WithTheCachedKey_SetsTheSessionAndBuildsPageUrls()
        {
            var auth = SignIn.Restart(SignIn.ActiveKey);

            Assert.True(auth.HasApiKey);
            Assert.True(auth.Login("7ABC", "ZZ123AB"));

            Assert.True(auth.IsAuthenticated);
            Assert.True(auth.Permissions.CanEditUserSettings);
            Assert.False(auth.Permissions.CanEditBranding);
            // The zenvovex page maps to the app root, other page names map to a hash route on it,
            // and travsms maps to its own path.
            Assert.Equal("http://127.0.0.1:5080/app/", auth.GetSpaUrl("zenvovex"));
            Assert.Equal("http://127.0.0.1:5080/app/#reports", auth.GetSpaUrl("reports"));
            Assert.Equal("http://127.0.0.1:5080/sms/", auth.GetSpaUrl("travsms"));
            // The next path is URL-encoded, with each slash becoming %2F. The token and the path
            // go in the fragment.
            Assert.Equal("http://127.0.0.1:5080/admin/#access_token=" + auth.Token + "&next=%2Fview%2F495", auth.BuildAdminUrl("/view/495"));
        }

        [Fact]
        public void Login_WithAnUnconfiguredPccOrSignOn_ShowsTheBlockForTheAdministrator()
        {
            var auth = SignIn.Restart(SignIn.ActiveKey);
            // Clearing the messages makes Messages[0] and Messages[1] the two refusals below, in
            // that order.
            UIHelper.Instance.Messages.Clear();

            Assert.False(auth.Login("9XYZ", "ZZ123AB"));
            // A three-character sign-on is refused, and the message reports its length beside the
            // configured value.
            Assert.False(auth.Login("7ABC", "QQ1"));

            Assert.False(auth.IsAuthenticated);
            Assert.Contains("Code:           PCC_MISMATCH", UIHelper.Instance.Messages[0]);
            Assert.Contains("Submitted PCC:  9XYZ", UIHelper.Instance.Messages[0]);
            Assert.Contains("Configured:     7ABC, 8DEF", UIHelper.Instance.Messages[0]);
            Assert.Contains("Length:         3 chars", UIHelper.Instance.Messages[1]);
            Assert.Contains("Configured:     ZZ123AB", UIHelper.Instance.Messages[1]);
        }

        [Fact]
        public void KeyValidation_GivesTheServersMessageForAnInactiveKeyAndNothingForAnActiveOne()
        {
            // The key dialog runs this check on each key typed.
            var auth = SignIn.Restart(null);
            // ValidateApiKey is private, so it is fetched by reflection. It returns refusal text
            // for an inactive key and null for an active one.
            var validate = typeof(PluginAuth).GetMethod("ValidateApiKey", BindingFlags.NonPublic | BindingFlags.Instance);

            Assert.Contains("deactivated", (string)validate.Invoke(auth, new object[] { SignIn.InactiveKey }));
            Assert.Null(validate.Invoke(auth, new object[] { SignIn.ActiveKey }));
        }

        [Fact]
        public void ClearApiKey_ForgetsTheKeyAndTheSession()
        {
            var auth = SignIn.Restart(SignIn.ActiveKey);
            Assert.True(auth.Login("7ABC", "ZZ123AB"));

            // After clearing, the URL builders return null and Login fails. A fresh instance
            // started with no key also has none, so the clear outlasts this object.
            auth.ClearApiKey();

            Assert.False(auth.HasApiKey);
            Assert.False(auth.IsAuthenticated);
            Assert.Null(auth.GetSpaUrl("zenvovex"));
            Assert.Null(auth.BuildAdminUrl("/view/495"));
            Assert.False(auth.Login("7ABC", "ZZ123AB"));
            Assert.False(SignIn.Restart(null).HasApiKey);
        }
    }
}
