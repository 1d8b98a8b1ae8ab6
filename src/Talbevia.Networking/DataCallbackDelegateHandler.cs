/*
 * Adapts a single function to IDataCallback<T>, so a DataCallbackHandler can be built from a
 * lambda; a null function is refused when the handler is constructed.
 */
using System;
using System.Threading.Tasks;
using DotNetty.Transport.Channels;

namespace Talbevia.Networking
{
    public class DataCallbackDelegateHandler<T> : DataCallbackHandler<T> where T : class
    {
        private class DataCallback : IDataCallback<T>
        {
            private readonly Func<IChannelHandlerContext, T, Task> _func;

            public DataCallback(Func<IChannelHandlerContext, T, Task> func)
            {
                if (func == null) throw new ArgumentNullException(nameof(func));

                _func = func;
            }

            public Task OnChannelDataReceiveAsync(IChannelHandlerContext context, T data)
            {
                return _func(context, data);
            }
        }

        public DataCallbackDelegateHandler(Func<IChannelHandlerContext, T, Task> func) : base(new DataCallback(func))
        {
        }
    }
}
