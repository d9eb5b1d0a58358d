/*
 * Loosely checks an email: true when an @ has at least one character on each side; null is treated
 * as empty and fails.
 */
using System;
using System.Text.RegularExpressions;

namespace Allevex.Mobile.Infrastructure
{
    public static class EmailHelper
    {
        public static bool IsValid(string email)
        {
            return Regex.IsMatch(email ?? String.Empty, @"^.+@.+$");
        }
    }
}
