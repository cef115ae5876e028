using NUnit.Framework;
using System;
using System.Threading;

using Tordara.Utility;

namespace Tordara.ActiveObject.Test {
    [TestFixture]
    public class TestUtility {
        private class CountingProvider : ResourceProvider<object> {
            public int Allocated = 0;
            public int Deallocated = 0;

            public override object Allocate() {
                Interlocked.Increment(ref Allocated);
                return base.Allocate();
            }

            public override void Deallocate(object resource) {
                Interlocked.Increment(ref Deallocated);
                base.Deallocate(resource);
            }
        }

        private class CountingAllocator : LazyAllocator<object> {
            public CountingProvider Provider = new CountingProvider();

            protected override ResourceProvider<object> PrepareProvider() {
                return Provider;
            }
        }

        private class CountingDeallocator : LazyDeallocator<object> {
            public CountingProvider Provider = new CountingProvider();

            public CountingDeallocator(double delayInMilliseconds) : base(delayInMilliseconds) {
            }

            public object SyncObj { get { return _syncObj; } }

            protected override ResourceProvider<object> PrepareProvider() {
                return Provider;
            }
        }

        private static bool _WaitFor(Func<bool> condition) {
            DateTime start = DateTime.Now;
            while (!condition() && DateTime.Now < start.AddSeconds(5))
                Thread.Sleep(10);
            return condition();
        }

        [Test]
        public void CanDeallocateAfterDelay() {
            using (var deallocator = new CountingDeallocator(300)) {
                object previous = null;
                for (int cycle = 1; cycle <= 2; cycle++) {
                    deallocator.PrepareResource();
                    object resource = deallocator.Use();
                    Assert.AreNotSame(previous, resource);
                    deallocator.ReleaseResource();
                    Assert.IsTrue(_WaitFor(() => deallocator.Provider.Deallocated == cycle));
                    previous = resource;
                }
                Assert.AreEqual(2, deallocator.Provider.Allocated);

                deallocator.PrepareResource();
                object kept = deallocator.Use();
                deallocator.ReleaseResource();
                deallocator.PrepareResource();
                Assert.AreSame(kept, deallocator.Use());
                deallocator.ReleaseResource();
                Assert.IsTrue(_WaitFor(() => deallocator.Provider.Deallocated == 3));
                Assert.AreEqual(3, deallocator.Provider.Allocated);

                deallocator.PrepareResource();
                kept = deallocator.Use();
                deallocator.ReleaseResource();
                lock (deallocator.SyncObj) {
                    Thread.Sleep(600);
                    deallocator.PrepareResource();
                }
                Thread.Sleep(300);
                Assert.AreSame(kept, deallocator.Use());
                Assert.AreEqual(3, deallocator.Provider.Deallocated);
                deallocator.ReleaseResource();
                deallocator.Dispose();
                Assert.AreEqual(4, deallocator.Provider.Deallocated);
            }
        }

        [Test]
        public void CanAllocateOnceAndDeallocateOnDispose() {
            var allocator = new CountingAllocator();
            object resource = allocator.Use();
            Assert.AreSame(resource, allocator.Use());
            Assert.AreEqual(1, allocator.Provider.Allocated);
            allocator.Dispose();
            Assert.AreEqual(1, allocator.Provider.Deallocated);
        }

        [Test]
        public void CanAssert() {
            var inner = new Exception("inner");
            var error = Assert.Throws<AlwaysAssertionException>(() => Assertion.ALWAYS_CONDITION(false, "{0}.{1}", "Assert", 1));
            Assert.AreEqual("Assert.1", error.Message);
            error = Assert.Throws<AlwaysAssertionException>(() => Assertion.ALWAYS_NOTNULL(null, "Assert.null", inner));
            Assert.AreSame(inner, error.InnerException);
#if DEBUG
            Assert.Throws<DebugAssertionException>(() => Assertion.DEBUG_CONDITION(false, "Assert.debug"));
#else
            Assert.DoesNotThrow(() => Assertion.DEBUG_CONDITION(false, "Assert.debug"));
#endif
        }
    }
}
