/*
 * Accepts a string only when it has at least one character before and after an @ sign.
 */
using System.Text.RegularExpressions;

namespace Allevex.Mobile.Helpers
{
    public static class EmailAddressHelper
    {
        public static bool Validate(string emailAddress)
        {
            if (string.IsNullOrEmpty(emailAddress)) return false;
            return Regex.IsMatch(emailAddress, "^.+@.+$");
        }
    }
}
