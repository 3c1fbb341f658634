using System;
using System.Threading.Tasks;

namespace DALRITRO.App2.Helpers
{
    /// <summary>
    /// Runs an async method to its end from synchronous code. The task runs on the thread pool,
    /// so waiting for it cannot deadlock on the calling thread's synchronization context.
    /// </summary>
    public static class AsyncHelpers
    {
        public static void RunSync(Func<Task> task)
        {
            Task.Run(task).GetAwaiter().GetResult();
        }

        public static T RunSync<T>(Func<Task<T>> task)
        {
            return Task.Run(task).GetAwaiter().GetResult();
        }
    }
}
