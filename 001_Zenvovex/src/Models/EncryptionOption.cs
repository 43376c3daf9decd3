/*
 * A value-type pair naming an encryption setting and its encryption type, both as strings.
 */
namespace Zenvovex.Models
{
    public struct EncryptionOption
    {
        public string Encryption { get; set; }
        public string EncryptionType { get; set; }
    }
}
