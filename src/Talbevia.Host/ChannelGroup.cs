/*
 * Tracks connected channels by channel id and broadcasts operations to all of them. The dictionary
 * members pass straight through to an inner Dictionary. The close, deregister, disconnect and
 * write methods send one call to every stored context and combine the per-channel tasks with
 * Task.WhenAll, so the result completes only after every channel's task does. A write reaches a
 * channel only when the channel is authorized or the message reports IsEncryptionIgnored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Talbevia.Common.Extensions;
using Talbevia.Networking.Extensions;
using DotNetty.Transport.Channels;

namespace Talbevia
{
    internal class ChannelGroup : IDictionary<IChannelId, ChannelDescription>
    {
        /// <summary>
        /// Every dictionary member of this class delegates here, so Add with a duplicate key throws
        /// and the indexer getter throws KeyNotFoundException for a missing key, just as Dictionary
        /// does.
        /// </summary>
        private readonly IDictionary<IChannelId, ChannelDescription> _collection;

        public ChannelGroup()
        {
            _collection = new Dictionary<IChannelId, ChannelDescription>();
        }

        public int Count => _collection.Count;

        public bool IsReadOnly => _collection.IsReadOnly;

        public ChannelDescription this[IChannelId key]
        {
            get => _collection[key];
            set => _collection[key] = value;
        }

        public ICollection<IChannelId> Keys => _collection.Keys;

        public ICollection<ChannelDescription> Values => _collection.Values;

        public IEnumerator<KeyValuePair<IChannelId, ChannelDescription>> GetEnumerator()
        {
            return _collection.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return ((System.Collections.IEnumerable) _collection).GetEnumerator();
        }

        public void Add(KeyValuePair<IChannelId, ChannelDescription> item)
        {
            _collection.Add(item);
        }

        public void Clear()
        {
            _collection.Clear();
        }

        public bool Contains(KeyValuePair<IChannelId, ChannelDescription> item)
        {
            return _collection.Contains(item);
        }

        public void CopyTo(KeyValuePair<IChannelId, ChannelDescription>[] array, int arrayIndex)
        {
            _collection.CopyTo(array, arrayIndex);
        }

        public bool Remove(KeyValuePair<IChannelId, ChannelDescription> item)
        {
            return _collection.Remove(item);
        }

        public bool ContainsKey(IChannelId key)
        {
            return _collection.ContainsKey(key);
        }

        public void Add(IChannelId key, ChannelDescription value)
        {
            _collection.Add(key, value);
        }

        public bool Remove(IChannelId key)
        {
            return _collection.Remove(key);
        }

        public bool TryGetValue(IChannelId key, out ChannelDescription value)
        {
            return _collection.TryGetValue(key, out value);
        }

        public Task CloseAsync()
        {
            // Each channel's close starts as soon as WhenAll enumerates the Select, and an empty
            // group yields an already completed task.
            return Task.WhenAll(_collection.Values.Select(v => v.Context.CloseAsync()));
        }

        public Task DeregisterAsync()
        {
            return Task.WhenAll(_collection.Values.Select(v => v.Context.DeregisterAsync()));
        }

        public Task DisconnectAsync()
        {
            return Task.WhenAll(_collection.Values.Select(v => v.Context.DisconnectAsync()));
        }

        public ChannelGroup Flush()
        {
            // Unlike the other broadcasts, this collects no tasks; it flushes each context in turn
            // and returns the group so calls can be chained.
            foreach (var description in _collection.Values) description.Context.Flush();
            return this;
        }

        public Task WriteAndFlushAsync(object message)
        {
            // Example: with three channels, one of them unauthorized, and a message that does not
            // ignore encryption, two writes start and the third slot is Task.CompletedTask, so
            // WhenAll waits only on the two real writes.
            return Task.WhenAll(_collection.Values.Select(v => message.IsEncryptionIgnored() || v.IsAuthorized? v.Context.WriteAndFlushAsync(message) : Task.CompletedTask ));
        }

        public Task WriteAndFlushSafeAsync(object message)
        {
            return Task.WhenAll(_collection.Values.Select(v => message.IsEncryptionIgnored() || v.IsAuthorized ? v.Context.WriteAndFlushSafeAsync(message) : Task.CompletedTask));
        }

        public Task WriteAsync(object message)
        {
            return Task.WhenAll(_collection.Values.Select(v => message.IsEncryptionIgnored() || v.IsAuthorized ? v.Context.WriteAsync(message) : Task.CompletedTask));
        }
    }
}
