/*
 * NUnit tests for an active-object scheduler. Proxies queue named methods of PassiveObjTest, or
 * IServant implementations, onto an ActiveScheduler, and each test checks the Future it gets back.
 * A shared scheduler made once per fixture serves the simple guard and error tests. Tests that
 * need control over timing make their own scheduler in a using block and usually call Stop before
 * queuing, so every operation waits in the queue until Start releases them to the chosen strategy.
 * The ordering tests share two instance fields with a callback helper that checks results arrive
 * as 1, 2, 3, 4.
 */
using System;
using System.Collections.Generic;
using NUnit.Framework;
using Tordara.ActiveObject.Framework;
using System.Threading;

namespace Tordara.ActiveObject.Test
{
    [TestFixture]
    public class TestActiveObject
    {
        /// <summary>
        /// Shared by the tests that don't make their own scheduler, so work queued by one such test
        /// runs on the same thread and queue as the others'. Destroy disposes it once after all
        /// tests.
        /// </summary>
        ActiveScheduler _scheduler = null;

        [OneTimeSetUp]
        public void Init()
        {
            _scheduler = new ActiveScheduler();
        }

        [OneTimeTearDown]
        public void Destroy()
        {
            // The null check covers the case where Init did not assign the field.
            if(null != _scheduler)
                _scheduler.Dispose();
        }

        /// <summary>
        /// Fixed arguments passed by position to whichever PassiveObjTest method is named in
        /// Execute.
        /// </summary>
        private object [] _GetDefaultParams()
        {
            return new object [] { 100, "Zzzzz" };
        }

        /// <summary>
        /// Same shape as the defaults, with a chosen first argument. The ordering tests pick these
        /// values so that, if a method's result equals its first argument, the callback sees them
        /// in ascending order.
        /// </summary>
        private object [] _GetIntParams(int value)
        {
            return new object [] { value, "Zzzzz" };
        }

        #region Tests

        [Test]
        public void CanCountProcessedOperations()
        {
            // The assertion sits after the using block, so Dispose has already run when the count
            // is read.
            int processed = 0;
            using (ActiveScheduler dispatcher = new ActiveScheduler())
            {
                // The handler is attached before anything is queued, so no processed operation can
                // be missed.
                dispatcher.WhenOperationProcessed += (sender, operation) => processed++;
                // ErrorServantDoSomething fails, yet the test expects 3, so the event must fire
                // for failed operations as well as successful ones.
                List<Future<int>> futureList = _GetFutureList(dispatcher, new string[] { "NormalPriorityDoSomething", "ErrorServantDoSomething", "HighestPriorityDoSomething" });
                foreach (var future in futureList)
                    future.Wait();
            }
            Assert.AreEqual(3, processed);
        }

        /// <summary>
        /// Servant whose DoWork returns successive entries of Steps and throws on the entry "fail",
        /// whose guard is the public Allowed flag the test can flip, and whose rollback always
        /// throws.
        /// </summary>
        private class StepServant : IServant<string>
        {
            public bool Allowed = true;
            public string[] Steps;
            public int Step = 0;

            public string DoWork()
            {
                // Step advances before the check, so a throwing call still moves on. The next call
                // reads the following entry, and a call past the end of Steps throws from the
                // array index.
                string result = Steps[Step++];
                if (result == "fail")
                    throw new Exception(result);
                return result;
            }

            public void RollbackWork()
            {
                // Always throws, letting the test show that a failing rollback does not stop the
                // scheduler from handling later work.
                throw new Exception("rollback");
            }

            public bool CanDoWork()
            {
                return Allowed;
            }
        }

        [Test]
        public void CanWaitForGuardAndSurviveFailedRollback()
        {
            using (ActiveScheduler dispatcher = new ActiveScheduler())
            {
                // The guard starts closed, so the operation sits in the queue and TryWait(500)
                // times out.
                ActiveObjectProxyServant proxy = new ActiveObjectProxyServant();
                StepServant servant = new StepServant { Allowed = false, Steps = new string[] { "fail", "done" } };
                var future = proxy.Execute<string>(dispatcher, typeof(ServantOperation<string>), servant, OperationPriorityId.Normal);
                Assert.AreEqual(false, future.TryWait(500));

                // Opening the guard lets the first DoWork run. It reads "fail" and throws, the
                // rollback throws too, and the future ends as failed rather than hanging.
                servant.Allowed = true;
                Assert.AreEqual(true, future.TryWait(5000));
                Assert.AreEqual(true, future.HasFailed);
                // A second operation on the same servant reads Steps[1] = "done", showing the
                // scheduler still processes work after both exceptions.
                Assert.AreEqual("done", proxy.Execute<string>(dispatcher, typeof(ServantOperation<string>), servant, OperationPriorityId.Normal).Value);
            }
        }

        [Test]
        public void CanExecuteAllPastNullStep()
        {
            using (ActiveScheduler dispatcher = new ActiveScheduler())
            {
                // Steps holds null then "done", and ExecuteAll is given "done" as its last
                // argument.
                StepServant servant = new StepServant { Steps = new string[] { null, "done" } };
                Future future = new ActiveObjectProxyServant().ExecuteAll<string>(dispatcher, typeof(ServantOperation<string>), servant, OperationPriorityId.Normal, "done");
                Assert.AreEqual(true, future.TryWait(5000));
                Assert.AreEqual(true, future.HasSucceeded);
                // Step ending at 2 means DoWork ran twice: once returning null, then once
                // returning "done", after which the future succeeded.
                Assert.AreEqual(2, servant.Step);
            }
        }

        [Test]
        public void CanPauseOneOfTwoDispatchers()
        {
            using (ActiveScheduler paused = new ActiveScheduler())
            using (ActiveScheduler running = new ActiveScheduler())
            {
                CustomActiveObjectProxy<PassiveObjTest> ao = new CustomActiveObjectProxy<PassiveObjTest>();
                // Stopped before anything is queued, so the operation sent to it can only wait.
                paused.Stop();
                var pausedFuture = ao.Execute<int>(paused, "GuardedDoSomethingOK", _GetDefaultParams());
                var runningFuture = ao.Execute<int>(running, "GuardedDoSomethingOK", _GetDefaultParams());
                Assert.AreEqual(true, runningFuture.TryWait(5000));
                // The running scheduler finished its copy while this one is still pending, so Stop
                // affects only its own scheduler.
                Assert.AreEqual(true, pausedFuture.IsPending);

                paused.Start();
                Assert.AreEqual(true, pausedFuture.TryWait(5000));
            }
        }

        [Test]
        public void CanCreateDispatcher()
        {
            // Only checks that construction and Dispose complete without throwing.
            using(new ActiveScheduler())
            {
            }
        }

        [Test]
        public void CanCreateDispatcherPriority()
        {
            // Same check, with a thread priority passed to the constructor.
            using(new ActiveScheduler(ThreadPriority.Highest))
            {
            }
        }

        [Test]
        public void CanPauseDispatcher()
        {
            using (ActiveScheduler dispatcher = new ActiveScheduler())
            {
                // Checks that Dispose completes on a scheduler left stopped.
                dispatcher.Stop();
            }
        }

        [Test]
        public void CanPauseAndResumeDispatcher()
        {
            using (ActiveScheduler dispatcher = new ActiveScheduler())
            {
                dispatcher.Stop();
                dispatcher.Start();
            }
        }

        [Test]
        public void CanPauseAndResumeWithMessageDispatcher()
        {
            using (ActiveScheduler dispatcher = new ActiveScheduler())
            {
                CustomActiveObjectProxy<PassiveObjTest> ao = new CustomActiveObjectProxy<PassiveObjTest>();
                // A first round trip on the running scheduler confirms the guarded method works
                // before pausing.
                var future = ao.Execute<int>(dispatcher, "GuardedDoSomethingOK", _GetDefaultParams());
                future.Wait();
                Assert.AreEqual(PassiveObjTest.GuardedDoSomethingOKReturnValue, future.Value);
                dispatcher.Stop();
                
                // Queued after Stop. The loop polls every 10 ms and, if the pause holds, leaves
                // only on the 5-second timeout, so HasValue must still be false.
                future = ao.Execute<int>(dispatcher, "GuardedDoSomethingOK", _GetDefaultParams());
                DateTime start = DateTime.Now;
                while(future.IsPending)
                {
                    Thread.Sleep(10);
                    if(DateTime.Now > start.AddSeconds(5))
                        break;
                }
                Assert.AreEqual(false, future.HasValue);
                
                // After Start the same poll should end early because the queued operation now runs
                // and IsPending turns false.
                dispatcher.Start();
                start = DateTime.Now;
                while(future.IsPending)
                {
                    Thread.Sleep(10);
                    if(DateTime.Now > start.AddSeconds(5))
                        break;
                }
                Assert.AreEqual(true, future.HasValue);
            }
        }

        [Test]
        public void CanStressNMessageDispatcher()
        {
            // Twenty operations are queued while stopped and released together by Start, so the
            // timed span covers only their processing.
            int nCount = 20;
            using (ActiveScheduler dispatcher = new ActiveScheduler())
            {
                CustomActiveObjectProxy<PassiveObjTest> ao = new CustomActiveObjectProxy<PassiveObjTest>();
                List<Future<int>> actions = new List<Future<int>>();
                dispatcher.Stop();
                for(int i = 0; i < nCount; i++)
                {
                    actions.Add(ao.Execute<int>(dispatcher, "GuardedDoSomethingOK", _GetDefaultParams()));
                }

                DateTime start = DateTime.Now;

                dispatcher.Start();
                bool bWork = true;
                bool bResult = false;
                // Each pass stops at the first pending future. The loop ends only after a full
                // pass finds none, and it sleeps 100 ms between passes, so the printed time can
                // include up to one extra sleep.
                while(bWork)
                {
                    bResult = true;
                    for(int i = 0; i < nCount; i++)
                    {
                        if(actions[i].IsPending == true)
                        {
                            bResult = false;
                            break;
                        }
                    }

                    if(bResult == true)
                        bWork = false;

                    Thread.Sleep(100);
                }

                Console.WriteLine("Spend time (in sec): {0}", (DateTime.Now - start).TotalSeconds);
                Assert.AreEqual(true, bResult);
            }
        }

        [Test]
        public void CanExecuteAllowGuard()
        {
            CustomActiveObjectProxy<PassiveObjTest> ao = new CustomActiveObjectProxy<PassiveObjTest>();
            // Runs on the shared scheduler, where the guard admits the call at once.
            var future = ao.Execute<int>(_scheduler, "GuardedDoSomethingOK", _GetDefaultParams());
            future.Wait();
            Assert.AreEqual(PassiveObjTest.GuardedDoSomethingOKReturnValue, future.Value);
        }

        [Test]
        public void CanExecuteDenyGuard()
        {
            CustomActiveObjectProxy<PassiveObjTest> ao = new CustomActiveObjectProxy<PassiveObjTest>();
            // The guard refuses, so the operation never runs: TryWait gives up after 5 seconds and
            // no value is set.
            var future = ao.Execute<int>(_scheduler, "GuardedDoSomethingDeny", _GetDefaultParams());
            Assert.AreEqual(false, future.TryWait(5000));
            Assert.AreEqual(false, future.HasValue);
        }

        [Test]
        public void CanExecuteAllowDelayedGuardWait()
        {
            CustomActiveObjectProxy<PassiveObjTest> ao = new CustomActiveObjectProxy<PassiveObjTest>();
            // The guard admits the call only later, and Wait blocks until the delayed result
            // arrives.
            var future = ao.Execute<int>(_scheduler, "GuardedDoSomethingOKDelayed", _GetDefaultParams());
            future.Wait();
            Assert.AreEqual(PassiveObjTest.GuardedDoSomethingOKDelayedReturnValue, future.Value);
        }

        [Test]
        public void CanExecuteAllowDelayedGuardGetValue()
        {
            CustomActiveObjectProxy<PassiveObjTest> ao = new CustomActiveObjectProxy<PassiveObjTest>();
            // No Wait here, so reading Value must itself block until the delayed result is set.
            var future = ao.Execute<int>(_scheduler, "GuardedDoSomethingOKDelayed", _GetDefaultParams());
            Assert.AreEqual(PassiveObjTest.GuardedDoSomethingOKDelayedReturnValue, future.Value);
        }

        [Test]
        public void CanSortByPriorityAndOrderDefault()
        {
            Console.WriteLine("Default (PriorityAndLIFO):");
            using (ActiveScheduler dispatcher = new ActiveScheduler())
            {
                // Stopped first so all five operations are queued before any runs, and the
                // strategy alone decides their order.
                dispatcher.Stop();

                // The helper fields are shared by all ordering tests, so each test resets them
                // before queuing.
                _currentState_CanSortByPriorityAndOrder_Helper = 1;
                _mismatch_CanSortByPriorityAndOrder_Helper = false;
                
                CustomActiveObjectProxy<PassiveObjTest> ao = new CustomActiveObjectProxy<PassiveObjTest>();
                
                // Expected run order is 1, 2, 3, 4, then 5. The two Highest calls go first in the
                // order they were queued (1 queued third, 2 queued fifth), then Higher (3), then
                // the earlier Normal (4). The later Normal, futResult, carries 5 and has no
                // callback.
                ao.Execute<int>(dispatcher, "NormalPriorityDoSomething", _GetIntParams(4), _CanSortByPriorityAndOrder_Helper);
                ao.Execute<int>(dispatcher, "HigherPriorityDoSomething", _GetIntParams(3), _CanSortByPriorityAndOrder_Helper);
                ao.Execute<int>(dispatcher, "HighestPriorityDoSomething", _GetIntParams(1), _CanSortByPriorityAndOrder_Helper);
                Future<int> futResult = ao.Execute<int>(dispatcher, "NormalPriorityDoSomething", _GetIntParams(5));
                ao.Execute<int>(dispatcher, "HighestPriorityDoSomething", _GetIntParams(2), _CanSortByPriorityAndOrder_Helper);

                dispatcher.Start();

                // The mismatch check after this wait covers every callback only if futResult
                // completes last, which is the position the values give it.
                futResult.Wait();
                Assert.AreEqual(false, futResult.HasFailed);
                Assert.AreEqual(false, _mismatch_CanSortByPriorityAndOrder_Helper);
            }
        }

        /// <summary>
        /// Next value the callback expects, advanced on every call. Each ordering test sets it to 1
        /// before queuing.
        /// </summary>
        int _currentState_CanSortByPriorityAndOrder_Helper = 0;
        /// <summary>
        /// Set when any callback arrives out of order. The test method reads it after waiting,
        /// instead of relying on an assertion inside the callback.
        /// </summary>
        bool _mismatch_CanSortByPriorityAndOrder_Helper = false;
        private void _CanSortByPriorityAndOrder_Helper(int value)
        {
            bool bFailed = false;
            try
            {
                // A failing Assert throws. The catch turns that into the mismatch flag so the test
                // method can report it after the wait.
                Assert.AreEqual(_currentState_CanSortByPriorityAndOrder_Helper, value);
            }
            catch
            {
                bFailed = true;
                _mismatch_CanSortByPriorityAndOrder_Helper = true;
            }
            // Advances even after a mismatch, so one early arrival also makes every later callback
            // mismatch.
            _currentState_CanSortByPriorityAndOrder_Helper ++;
            Console.WriteLine("_CanSortByPriorityAndOrder_Helper: {0} - {1}", value, bFailed?"failed":"successed");
        }

        [Test]
        public void CanSortByPriorityAndLIFO()
        {
            Console.WriteLine("PriorityAndLIFO:");
            using (ActiveScheduler dispatcher = new ActiveScheduler())
            {
                dispatcher.Stop();
                // Strategy set while stopped, before anything is queued, so all five operations
                // are ordered by it.
                dispatcher.SetStrategy(new PriorityAndLIFO());

                _currentState_CanSortByPriorityAndOrder_Helper = 1;
                _mismatch_CanSortByPriorityAndOrder_Helper = false;

                CustomActiveObjectProxy<PassiveObjTest> ao = new CustomActiveObjectProxy<PassiveObjTest>();

                // Same queue and expectations as the default-strategy test, so this strategy must
                // produce the same order: priority first, and within one priority the
                // earlier-queued operation first.
                ao.Execute<int>(dispatcher, "NormalPriorityDoSomething", _GetIntParams(4), _CanSortByPriorityAndOrder_Helper);
                ao.Execute<int>(dispatcher, "HigherPriorityDoSomething", _GetIntParams(3), _CanSortByPriorityAndOrder_Helper);
                ao.Execute<int>(dispatcher, "HighestPriorityDoSomething", _GetIntParams(1), _CanSortByPriorityAndOrder_Helper);
                Future<int> futResult = ao.Execute<int>(dispatcher, "NormalPriorityDoSomething", _GetIntParams(5));
                ao.Execute<int>(dispatcher, "HighestPriorityDoSomething", _GetIntParams(2), _CanSortByPriorityAndOrder_Helper);

                dispatcher.Start();

                futResult.Wait();
                Assert.AreEqual(false, futResult.HasFailed);
                Assert.AreEqual(false, _mismatch_CanSortByPriorityAndOrder_Helper);
            }
        }

        [Test]
        public void CanSortLIFO()
        {
            Console.WriteLine("LIFO:");
            using (ActiveScheduler dispatcher = new ActiveScheduler())
            {
                dispatcher.Stop();
                dispatcher.SetStrategy(new LIFO());

                _currentState_CanSortByPriorityAndOrder_Helper = 1;
                _mismatch_CanSortByPriorityAndOrder_Helper = false;

                CustomActiveObjectProxy<PassiveObjTest> ao = new CustomActiveObjectProxy<PassiveObjTest>();

                // Values follow submission order even though priorities differ (Highest 3 after
                // Higher 2), so this strategy is expected to ignore priority and run operations in
                // the order queued, with futResult last.
                ao.Execute<int>(dispatcher, "NormalPriorityDoSomething", _GetIntParams(1), _CanSortByPriorityAndOrder_Helper);
                ao.Execute<int>(dispatcher, "HigherPriorityDoSomething", _GetIntParams(2), _CanSortByPriorityAndOrder_Helper);
                ao.Execute<int>(dispatcher, "HighestPriorityDoSomething", _GetIntParams(3), _CanSortByPriorityAndOrder_Helper);
                ao.Execute<int>(dispatcher, "NormalPriorityDoSomething", _GetIntParams(4), _CanSortByPriorityAndOrder_Helper);
                Future<int> futResult = ao.Execute<int>(dispatcher, "HighestPriorityDoSomething", _GetIntParams(5));

                dispatcher.Start();

                futResult.Wait();
                Assert.AreEqual(false, futResult.HasFailed);
                Assert.AreEqual(false, _mismatch_CanSortByPriorityAndOrder_Helper);
            }
        }

        [Test]
        public void CanSortFIFO()
        {
            Console.WriteLine("FIFO:");
            using (ActiveScheduler dispatcher = new ActiveScheduler())
            {
                dispatcher.Stop();
                dispatcher.SetStrategy(new FIFO());

                _currentState_CanSortByPriorityAndOrder_Helper = 1;
                _mismatch_CanSortByPriorityAndOrder_Helper = false;

                CustomActiveObjectProxy<PassiveObjTest> ao = new CustomActiveObjectProxy<PassiveObjTest>();

                // futResult is queued first with 5, and the rest go in with 4, 3, 2, 1. The
                // expected run order 1, 2, 3, 4, 5 is the reverse of submission, ignoring
                // priority.
                Future<int> futResult = ao.Execute<int>(dispatcher, "NormalPriorityDoSomething", _GetIntParams(5));
                ao.Execute<int>(dispatcher, "HigherPriorityDoSomething", _GetIntParams(4), _CanSortByPriorityAndOrder_Helper);
                ao.Execute<int>(dispatcher, "HighestPriorityDoSomething", _GetIntParams(3), _CanSortByPriorityAndOrder_Helper);
                ao.Execute<int>(dispatcher, "NormalPriorityDoSomething", _GetIntParams(2), _CanSortByPriorityAndOrder_Helper);
                ao.Execute<int>(dispatcher, "HighestPriorityDoSomething", _GetIntParams(1), _CanSortByPriorityAndOrder_Helper);

                dispatcher.Start();

                futResult.Wait();
                Assert.AreEqual(false, futResult.HasFailed);
                Assert.AreEqual(false, _mismatch_CanSortByPriorityAndOrder_Helper);
            }
        }

        [Test]
        public void CanErrorServantMethod()
        {
            CustomActiveObjectProxy<PassiveObjTest> ao = new CustomActiveObjectProxy<PassiveObjTest>();
            // A servant exception surfaces directly as future.Error with its own message, and the
            // future counts as finished, neither pending nor succeeded.
            var future = ao.Execute<int>(_scheduler, "ErrorServantDoSomething", _GetDefaultParams());
            future.Wait();
            Assert.AreEqual(true, future.HasFailed);
            Assert.IsNotNull(future.Error);
            Assert.AreEqual(PassiveObjTest.ServantExceptionText, future.Error.Message);
            Assert.AreEqual(false, future.HasSucceeded);
            Assert.AreEqual(false , future.IsPending);
        }

        [Test]
        public void CanErrorGuardMethod()
        {
            CustomActiveObjectProxy<PassiveObjTest> ao = new CustomActiveObjectProxy<PassiveObjTest>();
            // A guard exception arrives wrapped: its message is on Error.InnerException, not on
            // Error itself as for servant errors.
            var future = ao.Execute<int>(_scheduler, "ErrorGuardDoSomething", _GetDefaultParams());
            future.Wait();
            Assert.AreEqual(true, future.HasFailed);
            Assert.IsNotNull(future.Error);
            Assert.AreEqual(PassiveObjTest.GuardedExceptionText, future.Error.InnerException.Message);
            Assert.AreEqual(false, future.HasSucceeded);
            Assert.AreEqual(false, future.IsPending);
        }

        [Test]
        public void CanErrorServantMethodWrongValueCall()
        {
            // Reading Value of a failed future must throw OperationFailedException. If an
            // AlwaysAssertionException wraps it, its inner exception is rethrown, so the test
            // passes either way.
            Assert.Throws<OperationFailedException>(() => {
            try
            {
                CustomActiveObjectProxy<PassiveObjTest> ao = new CustomActiveObjectProxy<PassiveObjTest>();
                var future = ao.Execute<int>(_scheduler, "ErrorServantDoSomething", _GetDefaultParams());
                future.Wait();
                Assert.AreEqual(true, future.HasFailed);
                Assert.IsNotNull(future.Error);

                int res = future.Value;
            }
            catch (Tordara.Utility.AlwaysAssertionException ex)
            {
                throw ex.InnerException;
            }
            });
        }

        [Test]
        public void CanCheckWrongGuardMethodName()
        {
            // No Wait or Value read follows, so Execute itself must throw the mapping exception
            // when the guard for this method cannot be resolved.
            Assert.Throws<ActiveObjectMappingException>(() => {
            try
            {
                CustomActiveObjectProxy<PassiveObjTest> ao = new CustomActiveObjectProxy<PassiveObjTest>();
                Future<int> future = ao.Execute<int>(_scheduler, "WrongGuardNameDoSomething", _GetDefaultParams());
            }
            catch (Tordara.Utility.AlwaysAssertionException ex)
            {
                throw ex.InnerException;
            }
            });
        }

        [Test]
        public void CanCheckWrongServantMethodName()
        {
            Assert.Throws<ActiveObjectMappingException>(() => {
            try
            {
                CustomActiveObjectProxy<PassiveObjTest> ao = new CustomActiveObjectProxy<PassiveObjTest>();
                // A servant method name expected not to resolve on PassiveObjTest. Mapping must
                // fail inside Execute itself.
                Future<int> future = ao.Execute<int>(_scheduler, "kjhklkj_hh#54uihu", _GetDefaultParams());
            }
            catch (Tordara.Utility.AlwaysAssertionException ex)
            {
                throw ex.InnerException;
            }
            });
        }

        /// <summary>
        /// Queues each named method through one proxy with first argument 1 and no callback,
        /// returning the futures in the same order as the names.
        /// </summary>
        private List<Future<int>> _GetFutureList(IDispatcher scheduler, string[] methodNames)
        {
            List<Future<int>> futureList = new List<Future<int>>();
            CustomActiveObjectProxy<PassiveObjTest> ao = new CustomActiveObjectProxy<PassiveObjTest>();
            for (int i = 0; i < methodNames.Length; i++)
            {
                futureList.Add(ao.Execute<int>(scheduler, methodNames[i], _GetIntParams(1)));
            }
            return futureList;
        }

        [Test]
        public void CanCreateAllFutureGroup()
        {
            using (ActiveScheduler dispatcher = new ActiveScheduler())
            {
                dispatcher.Stop();
                dispatcher.SetStrategy(new PriorityAndLIFO());

                List<Future<int>> futureList = _GetFutureList(dispatcher, new string[] 
                { 
                    "NormalPriorityDoSomething", 
                    "HigherPriorityDoSomething", 
                    "HighestPriorityDoSomething", 
                    "NormalPriorityDoSomething", 
                    "HighestPriorityDoSomething" 
                });

                dispatcher.Start();

                // The & group of five successful futures must finish without failing.
                Future future = futureList[0] & futureList[1] & futureList[2] & futureList[3] & futureList[4];
                future.Wait();
                Assert.AreEqual(false, future.HasFailed);
            }
        }

        [Test]
        public void CanCreateAnyFutureGroupSuccessed()
        {
            using (ActiveScheduler dispatcher = new ActiveScheduler())
            {
                dispatcher.Stop();
                dispatcher.SetStrategy(new PriorityAndLIFO());

                List<Future<int>> futureList = _GetFutureList(dispatcher, new string[] 
                { 
                    "NormalPriorityDoSomething", 
                    "HigherPriorityDoSomething", 
                    "HighestPriorityDoSomething", 
                    "NormalPriorityDoSomething", 
                    "HighestPriorityDoSomething" 
                });

                dispatcher.Start();

                // The | group of the same five successful futures must also finish without
                // failing.
                Future future = futureList[0] | futureList[1] | futureList[2] | futureList[3] | futureList[4];
                future.Wait();
                Assert.AreEqual(false, future.HasFailed);
            }
        }

        [Test]
        public void CanAllFutureGroupFailed()
        {
            using (ActiveScheduler dispatcher = new ActiveScheduler())
            {
                dispatcher.Stop();
                dispatcher.SetStrategy(new PriorityAndLIFO());

                // Only the second entry fails, which is enough to make the & group fail.
                List<Future<int>> futureList = _GetFutureList(dispatcher, new string[] 
                { 
                    "NormalPriorityDoSomething", 
                    "ErrorServantDoSomething", 
                    "HighestPriorityDoSomething", 
                    "NormalPriorityDoSomething", 
                    "HighestPriorityDoSomething" 
                });

                dispatcher.Start();

                Future future = futureList[0] & futureList[1] & futureList[2] & futureList[3] & futureList[4];
                future.Wait();
                Assert.AreEqual(true, future.HasFailed);
            }
        }

        [Test]
        public void CanCreateAnyFutureGroupFailed()
        {
            using (ActiveScheduler dispatcher = new ActiveScheduler())
            {
                dispatcher.Stop();
                dispatcher.SetStrategy(new PriorityAndLIFO());

                // Every member fails, so no member can make the | group succeed, and it reports
                // failure.
                List<Future<int>> futureList = _GetFutureList(dispatcher, new string[] 
                { 
                    "ErrorServantDoSomething", 
                    "ErrorServantDoSomething", 
                    "ErrorServantDoSomething", 
                    "ErrorServantDoSomething", 
                    "ErrorServantDoSomething" 
                });

                dispatcher.Start();

                Future future = futureList[0] | futureList[1] | futureList[2] | futureList[3] | futureList[4];
                future.Wait();
                Assert.AreEqual(true, future.HasFailed);
            }
        }

        [Test]
        public void CanFutureGroupExpressions()
        {
            using (ActiveScheduler dispatcher = new ActiveScheduler())
            {
                dispatcher.Stop();
                dispatcher.SetStrategy(new PriorityAndLIFO());

                List<Future<int>> futureList = _GetFutureList(dispatcher, new string[] 
                { 
                    "NormalPriorityDoSomething", 
                    "ErrorServantDoSomething", 
                    "HighestPriorityDoSomething", 
                    "NormalPriorityDoSomething", 
                    "HighestPriorityDoSomething" 
                });

                dispatcher.Start();

                // In C#, & binds tighter than |, hence the parentheses. futureList[1] fails but
                // futureList[2] succeeds, so the | part succeeds and the whole & group finishes
                // without failing.
                Future future = futureList[0] & (futureList[1] | futureList[2]) & futureList[3] & futureList[4];
                future.Wait();
                Assert.AreEqual(false, future.HasFailed);
                Assert.AreEqual(false, future.IsPending);
            }
        }
        #endregion
    }
}
