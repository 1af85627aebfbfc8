/*
 * Response model holding only a success flag.
 */
namespace Mellavio
{
    public class SuccessResponse
    {
        public bool Success { get; set; }
    }
}
