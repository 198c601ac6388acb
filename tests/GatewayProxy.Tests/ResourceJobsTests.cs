using System.Collections.Generic;
using System.IO;
using System.Threading;
using GatewayProxy.Interface;
using Model;
using Xunit;

namespace GatewayProxy.Tests
{
    [Collection("gateway")]
    public class ResourceJobsTests
    {
        private readonly GatewayFixture f;
        public ResourceJobsTests(GatewayFixture fixture) { f = fixture; }

        /// <summary>
        /// Each upload gets a fresh PNG thumbnail and a data file whose random bytes are seeded by
        /// size, so files of equal size have equal content. The index is returned so a test can
        /// change and resend it.
        /// </summary>
        internal static ResourceIndex Upload(GatewayFixture f, string id, string book, int size, ResourceType type = ResourceType.Image)
        {
            var index = new ResourceIndex { ID = id, Title = "Lesson " + id, BookCode = book, ResourceType = type, Thumbnail = f.NewImage(id + ".png") };
            Assert.True(f.Control.UploadResource(index, f.NewFile(id + ".dat", size)));
            return index;
        }

        [Fact]
        public void UploadSearchDescribeDownloadDelete()
        {
            Assert.True(f.Control.IsGatewayProxyAvailable());
            Upload(f, "res-1", "book-a", 10000);
            Upload(f, "res-2", "book-b", 300);

            int total, count;
            // Only res-1 lies in book-a, so page 1 of size 10 holds one result with a total of 1.
            List<ResourceIndex> found = f.Control.SearchByPage(new ResourceQueryParams { Book = "book-a" }, 1, 10, out total, out count);
            Assert.Equal(new[] { "res-1" }, found.ConvertAll(r => r.ID));
            Assert.Equal(1, total);
            Assert.Equal(10000, f.Control.GetResourceDescriptor("res-1").Length);
            Assert.Equal("Lesson res-1", f.Control.GetMetaFields("res-1", "general.title")["general.title"]);

            string file = f.Control.DownloadResource("res-1");
            // The downloaded copy must match the uploaded file byte for byte.
            Assert.Equal(File.ReadAllBytes(Path.Combine(f.Dir, "res-1.dat")), File.ReadAllBytes(file));
            Assert.True(File.Exists(f.Control.DownloadResourceThumbnail("res-1", 120, 90)));
            // Asking for ResultType.Resource gives a URL with the resource ID under /files/.
            Assert.Contains("/files/res-1/", f.Control.GetResDownloadUrl("res-1", ResultType.Resource));

            Assert.True(f.Control.DeleteResource("res-1"));
            // A second delete of the same ID reports false.
            Assert.False(f.Control.DeleteResource("res-1"));
        }

        [Fact]
        public void OtherSearchesAndDescriptorUpdate()
        {
            ResourceIndex index = Upload(f, "res-3", "book-c", 500);
            int total, count;
            var query = new ResourceQueryParams { Book = "book-c" };
            // Page 0 with size 0 still returns the match in this search.
            Assert.Contains("/files/res-3/", f.Control.SearchByPageFromMivetro(query, 0, 0, out total, out count)[0].File_url);
            Assert.Equal("res-3", f.Control.SearchByPageFromYun(query, 1, 5, out total, out count)[0].ID);
            Assert.Equal("res-3", f.Control.SearchByPage(new ResourceQueryParams { Keyword = "res-3" }, 1, 5, out total, out count)[0].ID);
            Assert.Equal(1, total);
            // Other has no server type code (every code is skipped), so no type condition is sent.
            var other = new ResourceQueryParams { Book = "book-c", ResourceType = new List<ResourceType> { ResourceType.Other } };
            Assert.Equal("res-3", f.Control.SearchByPage(other, 1, 5, out total, out count)[0].ID);

            index.Title = "Renamed";
            // The changed title is resent and then read back through the general.title meta field.
            Assert.True(f.Control.UpdateResourceDescriptor(index));
            Assert.Equal("Renamed", f.Control.GetMetaFields("res-3", "general.title")["general.title"]);
            var local = new ResourceIndex { ID = "old-3", BookCode = "book-c", ResourceType = ResourceType.Image };
            // The reply is raw JSON, and the test expects its total to be 1, the one resource
            // uploaded to book-c.
            Assert.StartsWith("{\"total\":1,", f.Control.SearchResourceUpdate(new List<ResourceIndex> { local }));
        }

        [Fact]
        public void SearchValueWithAmpersandReachesTheServerWhole()
        {
            // amp-2 shares the book and the "Lesson " start with amp-1. A title cut at the
            // ampersand could then match both, and the single-result assertion would fail.
            Upload(f, "amp-2", "book-q", 100);
            var index = new ResourceIndex { ID = "amp-1", Title = "Lesson & co", BookCode = "book-q", ResourceType = ResourceType.Image, Thumbnail = f.NewImage("amp-1.png") };
            Assert.True(f.Control.UploadResource(index, f.NewFile("amp-1.dat", 100)));
            int total, count;
            var query = new ResourceQueryParams { Book = "book-q", Title = "Lesson & co" };
            Assert.Equal(new[] { "amp-1" }, f.Control.SearchByPage(query, 1, 10, out total, out count).ConvertAll(r => r.ID));
        }

        [Fact]
        public void SearchesFollowTheRequestedOrder()
        {
            // The upload order uses sizes 300, 100, 200, which matches neither sorted order.
            // Ascending must give ord-2, ord-3, ord-1, and descending the reverse.
            Upload(f, "ord-1", "book-o", 300);
            Upload(f, "ord-2", "book-o", 100);
            Upload(f, "ord-3", "book-o", 200);
            int total, count;
            var up = new ResourceQueryParams { Book = "book-o", OrderField = "size", OrderBy = "asc" };
            var down = new ResourceQueryParams { Book = "book-o", OrderField = "size", OrderBy = "desc" };
            Assert.Equal(new[] { "ord-2", "ord-3", "ord-1" }, f.Control.SearchByPage(up, 1, 10, out total, out count).ConvertAll(r => r.ID));
            Assert.Equal(new[] { "ord-1", "ord-3", "ord-2" }, f.Control.SearchByPage(down, 1, 10, out total, out count).ConvertAll(r => r.ID));
            // The Yun search must honor OrderField and OrderBy the same way as SearchByPage.
            Assert.Equal(new[] { "ord-2", "ord-3", "ord-1" }, f.Control.SearchByPageFromYun(up, 1, 10, out total, out count).ConvertAll(r => r.ID));
            Assert.Equal(new[] { "ord-1", "ord-3", "ord-2" }, f.Control.SearchByPageFromYun(down, 1, 10, out total, out count).ConvertAll(r => r.ID));
        }

        [Fact]
        public void FileHeldOpenForReadingUploads()
        {
            string path = f.NewFile("held-1.dat", 100);
            var index = new ResourceIndex { ID = "held-1", Title = "Lesson held-1", BookCode = "book-r", ResourceType = ResourceType.Image, Thumbnail = f.NewImage("held-1.png") };
            // This handle allows other readers but no writers, so the upload only succeeds if it
            // opens the file for reading alone.
            using (new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                Assert.True(f.Control.UploadResource(index, path));
        }

        [Fact]
        public void MissingFilesAndIdsFail()
        {
            // A missing file makes the upload fail; unknown IDs give "", null and false from the
            // other calls.
            Assert.False(f.Control.UploadResource(new ResourceIndex { ID = "x" }, Path.Combine(f.Dir, "none.dat")));
            Assert.Equal("", f.Control.DownloadResource("no-such-id"));
            Assert.Null(f.Control.GetResourceDescriptor("no-such-id"));
            Assert.False(f.Control.UpdateResourceAuditStatus("no-such-id", "2"));
        }

        [Fact]
        public void CancelMidDownloadReportsProgressThenCancel()
        {
            // 200000 bytes at 40000 bytes a second take about 5 s, long enough to see progress and
            // cancel midway.
            Upload(f, "big", "book-d", 200000);
            var reports = new List<int[]>();
            // The callback runs on another thread, so adds are locked. Each report keeps action,
            // percent and status.
            f.Control.AddOnProcessCallBackId("big", 2, (id, action, percent, status, data) => { lock (reports) reports.Add(new[] { action, percent, status }); }, null);
            f.Server.BytesPerSecond = 40000;
            string result = null;
            var download = new Thread(() => result = f.Control.DownloadResource("big"));
            download.Start();
            WaitFor(() => reports.Exists(r => r[1] > 0));
            // The cancel uses the same ID and action 2 that registered the callback.
            Assert.True(f.Control.CancelTaskById("big", 2));
            // The download thread must end within 20 s. The throttle is reset before the result is
            // checked, so later tests run at full speed.
            Assert.True(download.Join(20000));
            f.Server.BytesPerSecond = 0;
            Assert.Equal("", result);
            // At least one report with action 2, some progress and status 1 must have arrived
            // before the cancel.
            Assert.Contains(reports, r => r[0] == 2 && r[1] > 0 && r[2] == 1);
            // The canceled report follows the release of the waiting caller.
            WaitFor(() => reports.Exists(r => r[2] == 3));
        }

        [Fact]
        public void CancelReachesTheRunningDownloadAfterAnEarlierOneOfTheSameIdEnds()
        {
            // The first download of 8000 bytes at 4000 bytes a second lasts about 2 s. The sleep
            // lets it start before dup is uploaded again at 200000 bytes, which would take about
            // 50 s.
            Upload(f, "dup", "book-e", 8000);
            f.Server.BytesPerSecond = 4000;
            string second = null;
            var first = new Thread(() => f.Control.DownloadResource("dup"));
            first.Start();
            Thread.Sleep(500);
            Upload(f, "dup", "book-e", 200000);
            var download = new Thread(() => second = f.Control.DownloadResource("dup"));
            download.Start();
            // The first download has ended before the cancel, so the cancel must reach the second,
            // still-running one. If it only found the finished entry, the second would outlast the
            // 20 s join.
            Assert.True(first.Join(20000));
            Assert.True(f.Control.CancelTaskById("dup", 2));
            bool ended = download.Join(20000);
            f.Server.BytesPerSecond = 0;
            Assert.True(ended);
            Assert.Equal("", second);
        }

        [Fact]
        public void QueriesFromSeveralThreadsAreAllAnswered()
        {
            // Four threads each run five searches, so all 20 must find the one resource.
            // Exceptions are swallowed, so a failing query lowers the count instead of ending a
            // thread.
            Upload(f, "par-1", "book-p", 100);
            int answered = 0;
            var threads = new List<Thread>();
            for (int i = 0; i < 4; i++)
                threads.Add(new Thread(() =>
                {
                    for (int n = 0; n < 5; n++)
                    {
                        int total, count;
                        try
                        {
                            if (f.Control.SearchByPage(new ResourceQueryParams { Book = "book-p" }, 1, 10, out total, out count).Count == 1)
                                Interlocked.Increment(ref answered);
                        }
                        catch (System.Exception) { }
                    }
                }));
            threads.ForEach(t => t.Start());
            threads.ForEach(t => t.Join());
            Assert.Equal(20, answered);
        }

        [Fact]
        public void AQueuedDownloadFreedByTwoRemovalsAtOnceStartsOnce()
        {
            // With two slots, a and b start and w waits.
            var manager = NewTaskManager(2);
            var a = new QueuedTask(); var b = new QueuedTask(); var w = new QueuedTask { Gate = new ManualResetEvent(false) };
            manager.AddTask(a); manager.AddTask(b); manager.AddTask(w);
            Assert.Equal(0, w.Starts);
            // One removal starts w and is held inside its Start while the other removal runs.
            var remover = new Thread(() => manager.RemoveTask(a));
            remover.Start();
            // Entered is set only inside w's first Start, so this wait proves that the removal of
            // a has started w and is held there.
            Assert.True(w.Entered.WaitOne(5000));
            // This removal frees another slot while w is still inside its first Start; w must not
            // be started again.
            manager.RemoveTask(b);
            w.Gate.Set();
            remover.Join();
            // Starts is incremented before the gate, so a second Start would show as 2 even while
            // the first was held.
            Assert.Equal(1, w.Starts);
        }

        [Fact]
        public void ATaskRunningWhenTheListIsClearedNoLongerHoldsItsSlot()
        {
            // With one slot, the first task takes it, and then Clear empties the list.
            var manager = NewTaskManager(1);
            manager.AddTask(new QueuedTask());
            manager.Clear();
            var b = new QueuedTask(); var c = new QueuedTask();
            // b takes the slot freed by Clear and c waits. If the cleared task still held the
            // slot, b would be queued too, removing it would free nothing, and c would never
            // start.
            manager.AddTask(b); manager.AddTask(c);
            manager.RemoveTask(b);
            Assert.Equal(1, c.Starts);
        }

        [Fact]
        public void ARuleFileKeepsItsBytesThroughBase64()
        {
            string rule = Path.Combine(f.Dir, "rule.xml"), copy = Path.Combine(f.Dir, "rule-copy.xml");
            // The UTF-8 file has a byte-order mark and non-ASCII text. The copy written back from
            // Base64 must match every byte, the mark included.
            File.WriteAllText(rule, "<rule name=\"语文\"/>", new System.Text.UTF8Encoding(true));
            Assert.True(UADHelper.Base64ToXML(copy, UADHelper.ReadBase64Text(rule)));
            Assert.Equal(File.ReadAllBytes(rule), File.ReadAllBytes(copy));
        }

        internal static ITaskManager NewTaskManager(int maxExecTasks)
        {
            // TaskManager is not public, so it is looked up by name, and CreateInstance with true
            // allows its non-public constructor.
            var type = typeof(UADControl).Assembly.GetType("GatewayProxy.TaskManager");
            var manager = (ITaskManager)System.Activator.CreateInstance(type, true);
            manager.MaxExecTasks = maxExecTasks;
            return manager;
        }

        /// <summary>A download that only counts its starts; with a Gate its first Start waits on it before leaving Waited.</summary>
        internal class QueuedTask : Task, ITaskControl
        {
            /// <summary>
            /// Starts is counted with Interlocked from any thread. Gate is optional, and Entered is
            /// signaled when the first Start reaches the gate.
            /// </summary>
            public int Starts;
            public ManualResetEvent Gate;
            public readonly ManualResetEvent Entered = new ManualResetEvent(false);
            /// <summary>
            /// The base takes an empty Hashtable, and the task is typed as a resource download.
            /// </summary>
            public QueuedTask() : base(new System.Collections.Hashtable()) { taskType = TaskType.DownloadResource; }
            /// <summary>
            /// The event accessors discard handlers, so the manager's subscriptions have no effect.
            /// </summary>
            public override event TaskCompletedDelegate OnTaskCompletedEvent { add { } remove { } }
            public override event TaskStatusChanagedDelegate OnTaskStatusChanagedEvent { add { } remove { } }
            public override event TaskFailedDelegate OnTaskFailedEvent { add { } remove { } }
            public override event TaskCanceledDelegate OnTaskCanceledEvent { add { } remove { } }
            public override TaskInfos GetTaskInfos() { return null; }
            /// <summary>
            /// Init leaves the task waiting, with an OK pretreatment code.
            /// </summary>
            public override void Init() { errorCode = TaskErrorCode.Pretreatment_Ok; taskStatus = TaskStatus.Waited; }
            public void Start()
            {
                // Only the first Start with a Gate signals Entered and blocks; later starts just
                // add to the count.
                if (Interlocked.Increment(ref Starts) == 1 && Gate != null) { Entered.Set(); Gate.WaitOne(); }
                taskStatus = TaskStatus.Started;
            }
            public void Cancel() { }
            public void Suspend() { }
            public void Resume() { }
        }

        private static void WaitFor(System.Func<bool> done)
        {
            // Polls up to 100 times at 100 ms, about 10 s, then asserts once more so a timeout
            // fails the test.
            for (int i = 0; i < 100 && !done(); i++) Thread.Sleep(100);
            Assert.True(done());
        }
    }
}
