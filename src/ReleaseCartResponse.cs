/*
 * Response model carrying only whether releasing the cart succeeded.
 */
namespace Mellavio
{
    public class ReleaseCartResponse
    {
        public bool Success { get; set; }
    }
}
