using System;
using System.ComponentModel;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Talbevia.Infrastructure
{
    /// <summary>
    /// Represents a connected client
    /// This class triggers an async DNS look up on the provided IP address
    /// to get the DNS hostname for UI display purposes. Clients are equal when their addresses
    /// are; they travel to the notifier as they are.
    /// </summary>
    [Serializable]
    public class HostClient:INotifyPropertyChanged
    {
        private IPAddress _address;
        private string _hostName;

        public IPAddress Address
        {
            get => _address;
            set
            {
                // Static Equals compares by value and accepts null on either side, so assigning an
                // equal address raises no notification.
                if (Equals(_address, value))
                {
                    return;
                }

                _address = value;
                OnPropertyChanged();
            }
        }

        public string HostName
        {
            get => _hostName;
            set
            {
                if (Equals(_hostName, value))
                {
                    return;
                }

                _hostName = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Creates a new instance of this class with a client IP address specified
        /// </summary>
        /// <param name="address"></param>
        public HostClient(IPAddress address)
        {
            Address = address;
            // Placeholder shown until the background lookup replaces it. That later set raises
            // PropertyChanged on a thread-pool thread, not the UI thread.
            HostName = "...";

            //perform an async DNS lookup for the client hostname to display to the user
            Task.Run(() => HostName = Dns.GetHostEntry(Address).HostName);
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public override bool Equals(object obj)
        {
            return obj is HostClient other && Equals(Address, other.Address);
        }

        public override int GetHashCode()
        {
            return Address?.GetHashCode() ?? 0;
        }

        public override string ToString()
        {
            return $"{HostName} ({Address})";
        }

        /// <summary>
        /// CallerMemberName fills in the calling property's name.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
