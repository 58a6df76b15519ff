/*
 * Runs asynchronous jobs through one shared queue drained by a bounded set of workers. Run wraps
 * the caller's job so its outcome lands on a TaskCompletionSource, queues it, and Enqueue wakes
 * the first idle worker; a worker already draining picks up any job no idle worker claimed. Each
 * worker runs its jobs one after another, so no more jobs run at once than there are workers.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace Solo.Renderer.Toolbox
{
    public sealed class ParallelTaskWorker
    {
        private readonly ConcurrentQueue<Func<Task>> _queue = new ConcurrentQueue<Func<Task>>();
        private readonly Worker[]                    _workers;

        public ParallelTaskWorker(int count)
        {
            if (count <= 0)
            {
                throw new ArgumentException(nameof(count));
            }
            // Requests above the processor count are cut down: asking for 16 on an 8-processor
            // machine gives 8 workers.
            if (count > Environment.ProcessorCount)
            {
                count = Environment.ProcessorCount;
            }
            _workers = new Worker[count];
            for (var i = 0; i < count; i++)
            {
                _workers[i] = new Worker(_queue);
            }
        }

        /// <summary>
        /// Counts only jobs still waiting, since running ones are already dequeued; 4 waiting with
        /// 4 workers gives true.
        /// </summary>
        public bool Busy => _queue.Count >= _workers.Length;
        public int Count => _queue.Count;

        public Task<T> Run<T>(Func<Task<T>> taskFactory, CancellationToken ct)
        {
            var tcs = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            async Task Run()
            {
                try
                {
                    // Cancellation is checked only when a worker reaches the job; once the factory
                    // has been invoked, the token is not consulted again here.
                    ct.ThrowIfCancellationRequested();
                    var res = await taskFactory.Invoke().ConfigureAwait(false);
                    tcs.SetResult(res);
                }
                catch (OperationCanceledException)
                {
                    // Any OperationCanceledException from the job, whichever token raised it,
                    // cancels the returned task.
                    tcs.SetCanceled();
                }
                catch (Exception ex)
                {
                    // Failures go to the returned task, so the worker's await never throws and its
                    // loop keeps draining.
                    tcs.SetException(ex);
                }
            }
            Enqueue(Run);
            return tcs.Task;
        }

        public Task Run(Func<Task> taskFactory, CancellationToken ct)
        {
            var tcs = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            async Task Run()
            {
                try
                {
                    ct.ThrowIfCancellationRequested();
                    await taskFactory.Invoke().ConfigureAwait(false);
                    tcs.SetResult(true);
                }
                catch (OperationCanceledException)
                {
                    tcs.SetCanceled();
                }
                catch (Exception ex)
                {
                    tcs.SetException(ex);
                }
            }
            Enqueue(Run);
            return tcs.Task;
        }

        private void Enqueue(Func<Task> getTask)
        {
            _queue.Enqueue(getTask);
            // Only one idle worker is started per job; if every worker is busy, the job stays
            // queued for a running loop.
            foreach (var worker in _workers)
            {
                if (worker.TryStart())
                {
                    break;
                }
            }
        }

        private class Worker
        {
            private readonly ConcurrentQueue<Func<Task>> _queue;
            /// <summary>
            /// 1 while a drain loop owns this worker, 0 when idle; changed only through Interlocked
            /// so TryStart and the loop agree.
            /// </summary>
            private          int                         _processing;

            public Worker(ConcurrentQueue<Func<Task>> queue)
            {
                _queue = queue;
            }

            public bool TryStart()
            {
                // The flag is claimed here, so the next job queued moves on to another idle worker.
                if (Interlocked.CompareExchange(ref _processing, 1, 0) == 0)
                {
                    DoWork();
                    return true;
                }
                return false;
            }

            private void DoWork()
            {
                Task.Factory.StartNew(async () =>
                {
                    // The flag is held from TryStart. The queue is checked again after releasing
                    // it, so a job queued just as draining finished still gets picked up.
                    do
                    {
                        while (_queue.TryDequeue(out var task))
                        {
                            await task().ConfigureAwait(false);
                        }
                        // The flag is released before the emptiness check repeats, which lets a
                        // later TryStart start a new loop; if one already has, this loop exits and
                        // leaves the work to it.
                        Interlocked.Exchange(ref _processing, 0);
                    }
                    while (!_queue.IsEmpty && Interlocked.CompareExchange(ref _processing, 1, 0) == 0);
                }, TaskCreationOptions.RunContinuationsAsynchronously);
            }
        }
    }
}
