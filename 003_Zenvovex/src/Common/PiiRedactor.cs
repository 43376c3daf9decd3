using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace Zenvovex.Common
{
    /// <summary>
    /// Masks personal data before it leaves the agent's machine in a debug report.
    /// </summary>
    public static class PiiRedactor
    {
        private const string Mask = "***";

        /// <summary>
        /// Keys whose values name a person or hold their contact or identity data, compared in lower
        /// case with '_' and '-' removed.
        /// </summary>
        private static readonly HashSet<string> PersonalKeys = new HashSet<string>
        {
            "name", "firstname", "lastname", "fullname", "surname", "givenname", "middlename",
            "passengername", "passengerfullname", "travellername",
            "email", "emails", "emailaddress", "emailaddresses",
            "phone", "phonenumber", "mobile", "telephone",
            "address", "streetaddress",
            "documentnumber", "passport", "passportnumber",
            "dateofbirth", "birthdate", "dob"
        };

        private static readonly Regex Email = new Regex(@"[A-Za-z0-9._%+\-]+@[A-Za-z0-9.\-]+\.[A-Za-z]{2,}", RegexOptions.Compiled);
        private static readonly Regex Phone = new Regex(@"\+\d[\d \-().]{6,}\d", RegexOptions.Compiled);
        private static readonly Regex LongDigits = new Regex(@"\d{9,}", RegexOptions.Compiled);

        /// <summary>
        /// Returns a copy of the object: values under personal keys are masked, and every other text
        /// value goes through RedactText. The input is not changed.
        /// </summary>
        public static JObject RedactJson(JObject source)
        {
            var copy = (JObject)source.DeepClone();
            Redact(copy);
            return copy;
        }

        /// <summary>Masks e-mail addresses, phone numbers and long digit runs in free text, XML or JSON text.</summary>
        public static string RedactText(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            text = Email.Replace(text, "[email]");
            text = Phone.Replace(text, "[phone]");
            return LongDigits.Replace(text, "[number]");
        }

        private static void Redact(JToken token)
        {
            if (token is JObject obj)
            {
                foreach (var property in obj.Properties().ToList())
                {
                    if (PersonalKeys.Contains(property.Name.ToLowerInvariant().Replace("_", "").Replace("-", "")))
                        property.Value = Mask;
                    else
                        Redact(property.Value);
                }
            }
            else if (token is JArray array)
            {
                foreach (var item in array)
                    Redact(item);
            }
            else if (token.Type == JTokenType.String)
            {
                ((JValue)token).Value = RedactText((string)token);
            }
        }
    }
}
