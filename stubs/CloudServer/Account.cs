using System;
using System.Collections.Generic;

namespace CloudStub
{
    /// <summary>
    /// One signed-in user of the server: the tokens issued to it, its space and the agreement
    /// versions it has signed.
    /// </summary>
    public class Account
    {
        public string UserId { get; set; }

        public string AccessToken { get; set; }

        public DateTime AccessTokenExpires { get; set; }

        public string RefreshToken { get; set; }

        /// <summary>
        /// The user's file HMAC key, served as G_HMAC_MK1_KEY in the client properties.
        /// </summary>
        public string HmacKey { get; } = Guid.NewGuid().ToString("N");

        /// <summary>
        /// Total space in bytes.
        /// </summary>
        public long Quota { get; set; } = 5L * 1024 * 1024 * 1024;

        public long UsedSpace { get; set; }

        /// <summary>
        /// Agreement type to the version the user signed (absent: never signed).
        /// </summary>
        public Dictionary<int, int> SignedAgreements { get; } = new Dictionary<int, int>();

        /// <summary>
        /// The user's contacts: name to phone number.
        /// </summary>
        public Dictionary<string, string> Contacts { get; } = new Dictionary<string, string>();
    }
}
