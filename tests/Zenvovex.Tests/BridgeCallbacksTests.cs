/*
 * Exercises the bridge callbacks through their JSON string interface: each call takes JSON text
 * and returns JSON text, which the tests parse with JObject. Save builds the document array the
 * save callback expects. The email test also uses Save to get a real file on disk to attach. The
 * "host" collection keeps these tests from running in parallel with the other host tests, because
 * they share host state such as the open booking and the sign-in.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;
using Zenvovex.Bridge;

namespace Zenvovex.Tests
{
    [Collection("host")]
    public class BridgeCallbacksTests
    {
        /// <summary>
        /// Takes name/text pairs, so the argument count must be even; an odd count throws
        /// IndexOutOfRangeException on nameAndText[i + 1]. Each text is UTF-8 encoded and base64'd
        /// as the document's data, and every entry is sent as pdf. For example, Save("A", "a", "B",
        /// "b") sends two documents.
        /// </summary>
        static JObject Save(params object[] nameAndText)
        {
            var docs = new JArray();
            for (int i = 0; i < nameAndText.Length; i += 2)
                docs.Add(new JObject { ["document_name"] = (string)nameAndText[i], ["format"] = "pdf", ["data"] = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes((string)nameAndText[i + 1])) });
            return JObject.Parse(new BridgeCallbacks().SaveAndOpenDocuments(docs.ToString()));
        }

        [Fact]
        public void SaveAndOpenDocuments_SavesEachAndRefusesANameOutsideTheFolder()
        {
            // The third name climbs out of the folder. The call still succeeds overall: it saves
            // the first two documents and lists only the third in errors.
            var result = Save("Itinerary_ABC123", "itinerary", "Invoice_ABC123", "invoice", "../../escaped", "x");

            var files = result["saved_files"].Select(f => (string)f).ToList();
            Assert.True((bool)result["success"]);
            Assert.Equal(new[] { "Itinerary_ABC123.pdf", "Invoice_ABC123.pdf" }, files.Select(Path.GetFileName));
            Assert.Equal("invoice", File.ReadAllText(files[1]));
            Assert.Equal("Invalid document name: ../../escaped", (string)result["errors"].Single());
            // Confirms the escaping name produced no file two levels above the folder.
            Assert.False(File.Exists(Path.Combine((string)result["folder_path"], "../../escaped.pdf")));

            // A non-pdf format is refused by name. Because this is the only document, success is
            // false and no file is written.
            var program = new JArray(new JObject { ["document_name"] = "Itinerary_ABC123", ["format"] = "exe", ["data"] = "eA==" });
            var refused = JObject.Parse(new BridgeCallbacks().SaveAndOpenDocuments(program.ToString()));
            Assert.False((bool)refused["success"]);
            Assert.Equal("Unsupported document format: exe", (string)refused["errors"].Single());
            Assert.False(File.Exists(Path.Combine((string)result["folder_path"], "Itinerary_ABC123.exe")));
        }

        [Fact]
        public void CreateAndOpenEmailDraft_WritesAnUnsentDraftWithTheDocuments()
        {
            // Saves a document first so the draft has a file to attach. It then clears earlier
            // drafts in that folder so the Single() lookup below finds only this run's draft.
            var file = (string)Save("Itinerary_ABC123", "itinerary")["saved_files"][0];
            var folder = Path.GetDirectoryName(file);
            foreach (var old in Directory.GetFiles(folder, "ZenvovexEmail_*.eml"))
                File.Delete(old);
            var bridge = new BridgeCallbacks();

            // Mono has no shell to open the draft with, so only the draft written is checked.
            bridge.CreateAndOpenEmailDraft(new JArray(file).ToString(), "[\"anna@example.com\", \" \", \"peter@example.com\"]", "Your trip");

            var message = MimeKit.MimeMessage.Load(Directory.GetFiles(folder, "ZenvovexEmail_*.eml").Single());
            // The blank entry in the recipient list is dropped, leaving two addresses in their
            // given order.
            Assert.Equal(new[] { "anna@example.com", "peter@example.com" }, message.To.Mailboxes.Select(m => m.Address));
            Assert.Equal("Your trip", message.Subject);
            // The X-Unsent header set to "1" is what marks the .eml as an unsent draft.
            Assert.Equal("1", message.Headers["X-Unsent"]);
            Assert.Equal("Itinerary_ABC123.pdf", message.Attachments.Single().ContentDisposition.FileName);

            // An empty document list and an empty recipient list are each rejected with their own
            // error text; a null subject is accepted.
            Assert.Equal("No documents to attach", (string)JObject.Parse(bridge.CreateAndOpenEmailDraft("[]", "[\"anna@example.com\"]", null))["error"]);
            Assert.Equal("No recipients specified", (string)JObject.Parse(bridge.CreateAndOpenEmailDraft(new JArray(file).ToString(), "[]", null))["error"]);
        }

        [Fact]
        public void OpenWhatsAppWithMessage_WithNoNumberIsRefused()
        {
            var result = JObject.Parse(new BridgeCallbacks().OpenWhatsAppWithMessage("", "Your trip"));

            Assert.False((bool)result["success"]);
            Assert.Equal("No phone number provided", (string)result["error"]);
        }

        [Fact]
        public void GetAuthInfo_AfterLoginGivesTheSession()
        {
            // Login must succeed first. GetAuthInfo then reports the same token plus the local API
            // address and the app page under it.
            var auth = SignIn.Restart(SignIn.ActiveKey);
            Assert.True(auth.Login("7ABC", "ZZ123AB"));

            var info = JObject.Parse(new BridgeCallbacks().GetAuthInfo());

            Assert.True((bool)info["is_authenticated"]);
            Assert.Equal(auth.Token, (string)info["token"]);
            Assert.Equal("http://127.0.0.1:5080", (string)info["api_url"]);
            Assert.Equal("http://127.0.0.1:5080/app/", (string)info["spa_url"]);
        }
    }
}
