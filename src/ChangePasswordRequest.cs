/*
 * Carries the application, user, and old and new passwords for a password change.
 */
namespace Mellavio
{
    public class ChangePasswordRequest
    {
        public string Application { get; set; }
        public string User { get; set; }
        public string OldPass { get; set; }
        public string NewPass { get; set; }
    }
}
