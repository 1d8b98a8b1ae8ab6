using System;

namespace Talbevia.Contracts
{
    /// <summary>
    /// Serializable activity flag for a client.
    /// </summary>
    [Serializable]
    public class ClientState
    {
        public ClientState(bool active)
        {
            IsActive = active;
        }

        public bool IsActive { get; set; }
    }
}
