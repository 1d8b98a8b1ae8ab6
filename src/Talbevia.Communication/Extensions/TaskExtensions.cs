/*
 * Continue completes once the parent ends, whatever its outcome; it does not wait for the second
 * task.
 */
using System.Threading.Tasks;

namespace Talbevia.Communication.Extensions
{
    public static class TaskExtensions
    {
        public static Task Continue(this Task parent, Task task)
        {
            return parent.ContinueWith(t => task);
        }
    }
}
