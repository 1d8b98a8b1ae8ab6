// Stand-in for the application framework (Calnolin.Security.Principal): the account a Windows service runs as.
namespace Calnolin.Security.Principal
{
    public class SystemCredentials
    {
        private SystemCredentials(string account)
        {
            Account = account;
        }

        public static SystemCredentials LocalSystem { get; } = new SystemCredentials("LocalSystem");

        public string Account { get; }

        public override string ToString() => Account;
    }
}
