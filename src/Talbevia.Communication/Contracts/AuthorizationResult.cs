/*
 * Empty serializable reply written back once a peer's password is accepted.
 */
using System;

namespace Talbevia.Communication.Contracts
{
    [Serializable]
    public class AuthorizationResult
    {
        public AuthorizationResult()
        {
        }
    }
}
