namespace Talbevia.Common
{
    /// <summary>
    /// What ProcessRunner starts and how: the session, UI access and privileges are Windows
    /// notions that are kept here for the platforms that have them.
    /// </summary>
    public class ProcessRunnerSettings
    {
        public string Filename { get; set; }

        public string Arguments { get; set; }

        public uint SessionId { get; set; }

        public bool UIAccess { get; set; }

        public ProcessPrivileges Privileges { get; set; }
    }
}
