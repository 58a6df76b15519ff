/*
 * Holds a value that threads read and replace under a lock, and lets callers await the next
 * replacement. Each Set swaps in a fresh TaskCompletionSource and completes the old one with the
 * new value, so every source completes exactly once.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Solo.Renderer.Toolbox.StateHolders
{
    public class StateHolder<T>
    {
        private readonly object                    @lock = new object();
        private          TaskCompletionSource<T>   _next = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        private          T                         _current;

        /// <summary>
        /// Protected, so only derived holders create instances.
        /// </summary>
        protected StateHolder(T initState)
        {
            _current = initState;
        }

        public T Get()
        {
            lock (@lock)
            {
                return _current;
            }
        }

        public void Set(T state)
        {
            TaskCompletionSource<T> prev;
            lock (@lock)
            {
                _current = state;
                prev = _next;
                _next = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            }
            // Completed outside the lock; tasks from Observe taken before this Set receive the new
            // value, so Set(5) completes them with 5.
            prev.SetResult(state);
        }

        public Task<T> Observe()
        {
            lock (@lock)
            {
                return _next.Task;
            }
        }

        public async Task ObserveBefore(T state)
        {
            // The next change is taken before the value is checked, so a Set between the two still
            // completes the awaited task.
            for (var next = Observe(); !EqualityComparer<T>.Default.Equals(Get(), state); next = Observe())
            {
                await next.ConfigureAwait(false);
            }
        }
    }
}
