/*
 * Holds one passenger's number with the name both as a full string and split into first and last
 * parts.
 */
namespace Zenvovex.Models
{
    public class DgridPassenger
    {
        public int DgridPassNumber { get; set; }
        public string DgridFullName { get; set; }
        public string DgridFirstName { get; set; }
        public string DgridLasttName { get; set; }

    }
}
