// Stand-in for the native WebRTC library (WebRTC.Link.Interop): a peer's id at the signaling server.
namespace WebRTC.Link.Interop
{
    public class Id
    {
        public Id(string name, string token)
        {
            Name = name;
            Token = token;
        }

        public string Name { get; }

        public string Token { get; }
    }
}
