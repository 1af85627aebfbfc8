/*
 * Plain address record with an id and up to three address lines.
 */
namespace Mellavio.Model
{
    public class Address
    {
        public int Id { get; set; }

        public string AddressLine1 { get; set; }

        public string AddressLine2 { get; set; }

        public string AddressLine3 { get; set; }
    }
}
