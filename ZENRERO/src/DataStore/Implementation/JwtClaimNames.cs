/*
 * Standard JWT claim keys for expiration, given name, family name and subject, so token lookups
 * share one spelling. Under the JWT standard, exp holds seconds since the Unix epoch.
 */
using Microsoft.WindowsAzure.MobileServices;
using ZENRERO.DataStore.Abstraction;
using System.Security.Claims;

namespace ZENRERO.DataStore.Implementation
{
    public static class JwtClaimNames
    {
        public const string Expiration = "exp";
        public const string GivenName = "given_name";
        public const string FamilyName = "family_name";
        public const string Subject = "sub";
    }
}
