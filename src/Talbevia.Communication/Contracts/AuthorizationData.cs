/*
 * Serializable message carrying the password a peer offers when it asks for authorization.
 */
using System;
using Talbevia.Common.Security;

namespace Talbevia.Communication.Contracts
{
    [Serializable]
    public class AuthorizationData
    {
        public AuthorizationData()
        {
        }

        public AuthorizationData(Password password)
        {
            Password = password;
        }

        public Password Password { get; set; }
    }
}
