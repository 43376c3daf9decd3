namespace Zenvovex.Models
{
    /// <summary>
    /// Email user addresses.
    /// </summary>
    public class EmailAddress
    {
        /// <summary>
        /// Name of the recepient.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Email address of a recepient.
        /// </summary>
        public string Address { get; set; }
    }
}
