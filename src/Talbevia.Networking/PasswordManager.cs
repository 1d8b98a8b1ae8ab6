using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Talbevia.Common.Security;

namespace Talbevia.Networking
{
    /// <summary>
    /// The passwords a node accepts, and the common one that encrypts a connection's traffic. A
    /// node with a single password uses it in common from the start; a node with several learns
    /// the common one from its peer (MessageReceiver) or from authorization.
    /// </summary>
    public class PasswordManager : IEnumerable<Password>, ICloneable
    {
        private readonly List<Password> _passwords;
        private Password? _commonPassword;

        public PasswordManager(Password password) : this(new[] { password })
        {
        }

        public PasswordManager(IEnumerable<Password> passwords)
        {
            if (passwords == null)
            {
                throw new ArgumentNullException(nameof(passwords));
            }

            _passwords = passwords.Distinct().ToList();
        }

        public Password? CommonPassword => _commonPassword ?? (_passwords.Count == 1 ? _passwords[0] : (Password?)null);

        public bool Contains(Password password)
        {
            return _passwords.Contains(password);
        }

        public void SetCommonPassword(Password password)
        {
            if (!Contains(password))
            {
                throw new ArgumentException("The password is not accepted", nameof(password));
            }

            _commonPassword = password;
        }

        public object Clone()
        {
            return new PasswordManager(_passwords) { _commonPassword = _commonPassword };
        }

        public IEnumerator<Password> GetEnumerator()
        {
            return _passwords.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
