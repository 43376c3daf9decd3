/*
 * A value-type pair of a type identifier and its display name.
 */
namespace Zenvovex.Models
{
    public struct DocumentType
    {
        public string TypeID { get; set; }
        public string TypeName { get; set; }
    }
}
