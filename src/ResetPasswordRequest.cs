/*
 * Request body naming the application and user for a password reset.
 */
using System;
namespace Mellavio
{
    public class ResetPasswordRequest
    {
        public String Application { get; set; }
        public String User { get; set; }
    }
}
