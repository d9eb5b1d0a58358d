using System;
using System.Threading;
using System.Threading.Tasks;

namespace Allevex.Mobile.Infrastructure
{
    public class SemaphoreLocker
    {
        /// <summary>
        /// One slot, so workers run one at a time. This is not reentrant: a worker that calls
        /// LockAsync on the same instance waits forever.
        /// </summary>
        private readonly SemaphoreSlim _locker = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Execute the specified worker within a semaphore slim block to ensure no two threads are executing at the same time
        /// </summary>
        public async Task LockAsync(Func<Task> worker)
        {
            await _locker.WaitAsync();
            try
            {
                await worker();
            }
            finally
            {
                // Released in finally so a throwing worker does not block later callers. The
                // worker's exception still reaches the caller.
                _locker.Release();
            }
        }

        /// <summary>
        /// Execute the specified worker within a semaphore slim block to ensure no two threads are executing at the same time
        /// </summary>
        public async Task<T> LockAsync<T>(Func<Task<T>> worker)
        {
            await _locker.WaitAsync();
            try
            {
                return await worker();
            }
            finally
            {
                _locker.Release();
            }
        }
    }
}
