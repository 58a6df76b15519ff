/*
 * Unit tests for the toolbox. They cover ParallelTaskWorker's ordering, concurrency, failure and
 * cancellation behaviour, StateHolder's Observe and ObserveBefore waits, and AddStartupTasksFrom's
 * assembly scan. They also cover the string, dictionary, collection and stream extension methods.
 * Each test builds its own objects, so none shares state with another.
 */
using Microsoft.Extensions.DependencyInjection;
using Solo.Renderer.Toolbox;
using Solo.Renderer.Toolbox.Extensions;
using Solo.Renderer.Toolbox.Startup;
using Solo.Renderer.Toolbox.Startup.Extensions;
using Solo.Renderer.Toolbox.StateHolders;

namespace Solo.Renderer.Tests
{
    public class ParallelTaskWorkerTests
    {
        [Fact]
        public async Task Run_GivesEachJobsResult()
        {
            var worker = new ParallelTaskWorker(2);

            // Task.WhenAll keeps the order of the tasks passed in, so the squares come back as 1,
            // 4, 9, 16, 25 whatever order the two workers finish them in.
            var results = await Task.WhenAll(Enumerable.Range(1, 5)
                .Select(i => worker.Run(async () => { await Task.Yield(); return i * i; }, CancellationToken.None)));

            Assert.Equal(new[] { 1, 4, 9, 16, 25 }, results);
        }

        [Fact]
        public async Task Run_JobsQueuedTogether_RunOnSeparateWorkers()
        {
            var worker = new ParallelTaskWorker(2);
            // Asynchronous continuations keep SetResult from running the other job's wait inline
            // on this job's thread.
            var bothStarted = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            var started = 0;

            async Task<bool> Job()
            {
                // The second job to start completes the signal, and each job then waits up to 5 s
                // for it. Both return true only if the two ran at the same time; on one worker the
                // first job would time out and return false.
                if (Interlocked.Increment(ref started) == 2)
                {
                    bothStarted.SetResult();
                }
                await Task.WhenAny(bothStarted.Task, Task.Delay(TimeSpan.FromSeconds(5)));
                return bothStarted.Task.IsCompleted;
            }

            Assert.Equal(new[] { true, true }, await Task.WhenAll(worker.Run(Job, CancellationToken.None), worker.Run(Job, CancellationToken.None)));
        }

        [Fact]
        public async Task Run_FailingJobReachesItsCaller_AndTheWorkerGoesOn()
        {
            var worker = new ParallelTaskWorker(1);

            // With one worker, next is queued behind the failing job. The exception must reach
            // failing alone, and next must still give 42.
            var failing = worker.Run(() => Task.FromException(new InvalidOperationException("boom")), CancellationToken.None);
            var next = worker.Run(() => Task.FromResult(42), CancellationToken.None);

            Assert.Equal("boom", (await Assert.ThrowsAsync<InvalidOperationException>(() => failing)).Message);
            Assert.Equal(42, await next);
        }

        [Fact]
        public async Task Run_TokenCancelledBeforeTheJobRuns_GivesACancelledTask()
        {
            var worker = new ParallelTaskWorker(1);
            var ran = false;

            // Both overloads, with and without a result, get an already cancelled token. The tasks
            // must end cancelled, and neither job may run.
            var job = worker.Run(() => { ran = true; return Task.CompletedTask; }, new CancellationToken(true));
            var jobWithResult = worker.Run(() => { ran = true; return Task.FromResult(1); }, new CancellationToken(true));

            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => job);
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => jobWithResult);
            Assert.True(job.IsCanceled && jobWithResult.IsCanceled);
            Assert.False(ran);
        }

        [Fact]
        public void Constructor_RefusesACountOfZero()
        {
            // Assert.Throws wants this exact type, so a subclass of ArgumentException would not
            // pass.
            Assert.Throws<ArgumentException>(() => new ParallelTaskWorker(0));
        }
    }

    public class StateHolderTests
    {
        private sealed class TextState : StateHolder<string>
        {
            /// <summary>
            /// The subclass only passes the initial value on to StateHolder's constructor.
            /// </summary>
            public TextState(string initState) : base(initState)
            {
            }
        }

        [Fact]
        public async Task Observe_CompletesWithTheValueSet()
        {
            var state = new TextState("idle");
            var observed = state.Observe();

            // Observe waits for the next Set, not the current value, so it is still pending while
            // the state is idle.
            Assert.False(observed.IsCompleted);
            state.Set("busy");

            Assert.Equal("busy", await observed);
            Assert.Equal("busy", state.Get());
        }

        [Fact]
        public async Task ObserveBefore_ReturnsAtOnceOnAMatch_AndWaitsOtherwise()
        {
            var state = new TextState("idle");

            Assert.True(state.ObserveBefore("idle").IsCompleted);

            // Other values such as busy must not complete it; the 50 ms pause gives a wrong
            // completion time to show.
            var done = state.ObserveBefore("done");
            state.Set("busy");
            await Task.Delay(50);
            Assert.False(done.IsCompleted);

            state.Set("done");
            // WaitAsync bounds the wait at 5 s, so a missed Set fails the test with a timeout
            // instead of hanging it.
            await done.WaitAsync(TimeSpan.FromSeconds(5));
        }

        /// <summary>
        /// Equals runs the OnCompare hook before comparing by name, which lets a test change the
        /// state in the middle of ObserveBefore's check.
        /// </summary>
        private sealed class Probe
        {
            public Probe(string name) => Name = name;
            public string Name { get; }
            public Action OnCompare { get; set; }
            public override bool Equals(object obj)
            {
                OnCompare?.Invoke();
                return obj is Probe other && other.Name == Name;
            }
            public override int GetHashCode() => Name.GetHashCode();
        }

        private sealed class ProbeState : StateHolder<Probe>
        {
            public ProbeState(Probe initState) : base(initState)
            {
            }
        }

        [Fact]
        public async Task ObserveBefore_SeesASetMadeWhileItChecks()
        {
            var idle = new Probe("idle");
            var done = new Probe("done");
            var state = new ProbeState(idle);
            // The first call to idle's Equals sets done, as another thread could during the check,
            // and the hook clears itself first so it fires once. ObserveBefore(done) must still
            // complete after that.
            idle.OnCompare = () => { idle.OnCompare = null; state.Set(done); };

            await state.ObserveBefore(done).WaitAsync(TimeSpan.FromSeconds(5));
        }
    }

    public class StartupTaskTests
    {
        public sealed class ConcreteStartupTask : IStartupTask
        {
            public Task Run(CancellationToken ct) => Task.CompletedTask;
        }

        public abstract class AbstractStartupTask : IStartupTask
        {
            public abstract Task Run(CancellationToken ct);
        }

        [Fact]
        public void AddStartupTasksFrom_RegistersConcreteTasks_AndSkipsAbstractOnes()
        {
            var services = new ServiceCollection();

            services.AddStartupTasksFrom(typeof(StartupTaskTests).Assembly);

            // Assert.Single means exactly one IStartupTask may be found. The abstract one must be
            // skipped, and any other concrete IStartupTask added to this test assembly would break
            // the test.
            var task = Assert.Single(services.BuildServiceProvider().GetServices<IStartupTask>());
            Assert.IsType<ConcreteStartupTask>(task);
        }
    }

    public class ToolboxExtensionsTests
    {
        [Fact]
        public void ExtensionChecks_IgnoreCase_AndTakeAnExtension()
        {
            // These checks take an extension with its dot, in any case; a whole file name such as
            // notes.txt gives false.
            Assert.True(".TXT".IsTxt());
            Assert.True(".Png".IsImage());
            Assert.True(".Tiff".IsTiff());
            Assert.True(".DOCM".IsWordDocument());
            Assert.True(".Ods".IsExcelDocument());
            Assert.True(".XML".IsXml());
            Assert.False("notes.txt".IsTxt());
        }

        [Fact]
        public void IsPdfDocument_TakesAFileName()
        {
            // IsPdfDocument, by contrast, takes a name or path and checks its last extension:
            // a.tar.pdf passes, while report.pdf.txt and pdf without a dot do not.
            Assert.True("report.PDF".IsPdfDocument());
            Assert.True("/tmp/a.tar.pdf".IsPdfDocument());
            Assert.True(".pdf".IsPdfDocument());
            Assert.False("report.pdf.txt".IsPdfDocument());
            Assert.False("pdf".IsPdfDocument());
        }

        [Fact]
        public void GetDateTime_ThrowsOnABadValue_WhileGetGuidOrDefaultGivesNull()
        {
            var values = new Dictionary<string, string>
            {
                ["date"] = "2024-05-06",
                ["bad"] = "not a value"
            };

            // GetDateTime gives null for a missing key but throws on an unparsable value, while
            // GetGuidOrDefault gives null in both cases.
            Assert.Equal(new DateTime(2024, 5, 6), values.GetDateTime("date"));
            Assert.Null(values.GetDateTime("missing"));
            Assert.Throws<FormatException>(() => values.GetDateTime("bad"));
            Assert.Null(values.GetGuidOrDefault("bad"));
            Assert.Null(values.GetGuidOrDefault("missing"));
        }

        [Fact]
        public void MergeAdd_AndSetOrAdd_AddUp()
        {
            var counts = new Dictionary<string, int> { ["a"] = 3, ["b"] = 1 };
            // Shared keys add up: a becomes 3 + 2 = 5, b stays 1, and c comes in as 4.
            counts.MergeAdd(new Dictionary<string, int> { ["a"] = 2, ["c"] = 4 });
            Assert.Equal(new Dictionary<string, int> { ["a"] = 5, ["b"] = 1, ["c"] = 4 }, counts);

            var durations = new Dictionary<string, TimeSpan>();
            durations.SetOrAdd("render", TimeSpan.FromSeconds(2));
            // A second SetOrAdd adds to the stored value, 2 s + 3 s = 5 s, rather than replacing
            // it.
            durations.SetOrAdd("render", TimeSpan.FromSeconds(3));
            Assert.Equal(TimeSpan.FromSeconds(5), durations["render"]);
        }

        [Fact]
        public void AddRange_FollowsTheCollectionsAddRules_AndRemoveRangeSkipsAbsentItems()
        {
            var set = new HashSet<int>();
            // The HashSet drops the second 2, as its own Add would.
            set.AddRange(1, 2, 2);
            Assert.Equal(new[] { 1, 2 }, set.OrderBy(x => x));

            var list = new List<int> { 1, 2, 2 };
            // Only one 2 is removed, and 7, which is absent, is skipped without error.
            list.RemoveRange(new[] { 2, 7 });
            Assert.Equal(new[] { 1, 2 }, list);
        }

        [Fact]
        public void ForEach_RunsInOrder_ForListsAndOtherSequences()
        {
            var seen = new List<int>();

            // Called as the extension: List's own ForEach would hide its List branch.
            EnumerableExtensions.ForEach(new List<int> { 1, 2 }, seen.Add);
            // A plain sequence, not a List, takes the other branch.
            Enumerable.Range(3, 2).ForEach(seen.Add);

            Assert.Equal(new[] { 1, 2, 3, 4 }, seen);
        }

        [Fact]
        public void ReadFully_ReadsFromTheCurrentPosition_ToTheEnd()
        {
            // Reading starts at position 1, giving 2, 3, 4, and leaves the stream at its end,
            // position 4.
            var stream = new MemoryStream(new byte[] { 1, 2, 3, 4 }) { Position = 1 };

            Assert.Equal(new byte[] { 2, 3, 4 }, stream.ReadFully());
            Assert.Equal(4, stream.Position);
        }
    }
}
