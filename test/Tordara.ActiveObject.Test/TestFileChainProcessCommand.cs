/*
 * Runs ProcessFileByPiecesCommand through ActiveObjectProxyServant and checks the resulting
 * futures. Init writes a seeded random 25 MiB file and a zero-filled 3 MiB file to the temp
 * folder. Most tests go through _FileChainProcess, which opens the destination, wires the piece
 * callback, runs ExecuteAll on its own scheduler, optionally cancels, waits and returns the
 * finished future. The tests then read its state flags, error or output file. Only
 * CanExecuteOnePiece uses the fixture-wide scheduler, calling Execute directly for a single piece.
 */
using NUnit.Framework;
using System;
using System.IO;
using System.Linq;

using Tordara.ActiveObject.Framework;
using Tordara.Utility;
using Tordara.ActiveObject.Test;
using Tordara.Command;

namespace Tordara.ActiveObject.Test {
    [TestFixture]
    public class TestFileChainProcessCommand {
        /// <summary>
        /// Started once in Init and disposed in Destroy; shared only by CanExecuteOnePiece, since
        /// _FileChainProcess builds a scheduler of its own.
        /// </summary>
        private ActiveScheduler _scheduler = null;
        private String fileName = Path.Combine(Path.GetTempPath(), "1.avi");
        private String fileNameTo = Path.Combine(Path.GetTempPath(), "1_copy.avi");
        private String fileName2 = Path.Combine(Path.GetTempPath(), "2.avi");
        private String fileNameTo2 = Path.Combine(Path.GetTempPath(), "2_copy.avi");

        [OneTimeSetUp]
        public void Init() {
            _scheduler = new ActiveScheduler();
            _scheduler.Start();
            // 25 × 1024 × 1024 = 26,214,400 bytes; the fixed seed 1 makes the content the same on
            // every run.
            var bytes = new byte[25 * 1024 * 1024];
            new Random(1).NextBytes(bytes);
            File.WriteAllBytes(fileName, bytes);
            File.WriteAllBytes(fileName2, new byte[3 * 1024 * 1024]);
        }

        [OneTimeTearDown]
        public void Destroy() {
            // The null-conditional keeps teardown from throwing if Init failed before the
            // scheduler was assigned.
            _scheduler?.Dispose();
            // File.Delete does not throw for a file that does not exist, so copies that a test
            // never created or already removed are fine here.
            foreach (var file in new[] { fileName, fileNameTo, fileName2, fileNameTo2 })
                File.Delete(file);
        }

        [Test]
        public void CanProcessFile() {
            Action<byte[], FileStream> onProcessFileChain = (bytes, fs) => {
                fs.Write(bytes, 0, bytes.Length);
            };
            
            var processFileA = _FileChainProcess(fileName, fileNameTo, onProcessFileChain, false);
            Assert.AreEqual(true, processFileA.HasSucceeded);
        }

        [Test]
        public void CanProcessFileTwoFiles() {
            Action<byte[], FileStream> onProcessFileChain = (bytes, fs) => {
                fs.Write(bytes, 0, bytes.Length);
            };
            Action<byte[], FileStream> onProcessFileChain2 = (bytes, fs) => {
                fs.Write(bytes, 0, bytes.Length);
            };

            var processFileA = _FileChainProcess(fileName, fileNameTo, onProcessFileChain, false);
            var processFileB = _FileChainProcess(fileName2, fileNameTo2, onProcessFileChain2, false);

            //AND operation 
            var processFiles = processFileA & processFileB;
            Assert.AreEqual(true, processFiles.HasSucceeded);
        }

        [Test]
        public void CanCancelProcessFile() {
            Action<byte[], FileStream> onProcessFileChain = (bytes, fs) => {
                fs.Write(bytes, 0, bytes.Length);
            };

            // Cancellation is requested right after ExecuteAll, so whether it lands before the
            // copy ends depends on timing; the partial copy is removed only if the cancel took
            // effect.
            var processFileA = _FileChainProcess(fileName, fileNameTo, onProcessFileChain, true);
            if (processFileA.HasCanceled) {
                File.Delete(fileNameTo);
            }
            Assert.AreEqual(false, processFileA.HasFailed);
            Assert.AreEqual(true, processFileA.HasCanceled);
        }

        [Test]
        public void CanProcessFileChainError() {
            string ERROR_TEXT = @"Test error";
            Action<byte[], FileStream> onProcessFileChain = (bytes, fs) => {
                throw new Exception(ERROR_TEXT);
            };

            var processFileA = _FileChainProcess(fileName, fileNameTo, onProcessFileChain, false);
            Assert.AreEqual(true, processFileA.HasFailed);
            Assert.IsNotNull(processFileA.Error);
            Assert.AreEqual(ERROR_TEXT, processFileA.Error.Message);
        }

        [Test]
        public void CanFailProcessFileOnLaterPiece() {
            int pieces = 0;
            Action<byte[], FileStream> onProcessFileChain = (bytes, fs) => {
                // The counter is captured by the lambda: piece 1 passes without writing, piece 2
                // throws, so the failure has to be reported after a piece has already completed.
                if (++pieces == 2)
                    throw new Exception("Test error");
            };

            var processFileA = _FileChainProcess(fileName, fileNameTo, onProcessFileChain, false);
            Assert.AreEqual(FutureStateId.Failed, processFileA.State);
        }

        [Test]
        public void CanProcessFileWithDoneCallback() {
            int calls = 0;
            Action<byte[], FileStream> onProcessFileChain = (bytes, fs) => {
                fs.Write(bytes, 0, bytes.Length);
            };

            var processFileA = _FileChainProcess(fileName, fileNameTo, onProcessFileChain, false, value => calls++);
            Assert.AreEqual(true, processFileA.HasSucceeded);
            // The done callback must run exactly once for the whole chain, not once per piece.
            Assert.AreEqual(1, calls);
            // A byte-for-byte match shows every piece was written, in order, into the destination.
            Assert.IsTrue(File.ReadAllBytes(fileName).SequenceEqual(File.ReadAllBytes(fileNameTo)));
        }

        [Test]
        public void CanExecuteOnePiece() {
            byte[] piece = null;
            int progress = 0;
            var command = new ProcessFileByPiecesCommand(fileName, OperationPriorityId.Normal);
            command.OnProcessFilePiece = bytes => piece = bytes;
            command.OnProcessFileProgress = percent => progress = percent;

            // Execute runs a single piece, unlike ExecuteAll; its value is the byte count of that
            // piece.
            var future = new ActiveObjectProxyServant().Execute<int>(_scheduler, typeof(ServantOperation<int>), command, OperationPriorityId.Normal);
            Assert.AreEqual(10 * 1024 * 1024, future.Value);
            Assert.IsTrue(File.ReadAllBytes(fileName).Take(future.Value).SequenceEqual(piece));
            // 10 MiB of the 25 MiB file is 10 / 25 = 40 percent.
            Assert.AreEqual(40, progress);
        }

        [Test]
        public void CanCheckMissingFile() {
            // The command's constructor checks that the source exists and throws
            // AlwaysAssertionException when it does not.
            Assert.Throws<AlwaysAssertionException>(() => new ProcessFileByPiecesCommand(fileName + ".missing", OperationPriorityId.Normal));
        }

        /// <summary>
        /// Copies fileName into fileNameTo by passing each piece to onProcessFileChain. It returns
        /// the future only after it has completed, with the scheduler and stream already disposed.
        /// </summary>
        private Future _FileChainProcess(String fileName, String fileNameTo, Action<byte[], FileStream> onProcessFileChain, bool cancel, Action<int> doneCallback = null) {
            Future f = null;

            // FileMode.Create truncates an earlier copy; FileShare.Read still lets the file be
            // opened for reading while it is being written.
            using (ActiveScheduler scheduler = new ActiveScheduler())
            using (FileStream fs = new FileStream(fileNameTo, FileMode.Create, FileAccess.Write, FileShare.Read)) {
                //File copy as processing the file in pieces
                ActiveObjectProxyServant aps = new ActiveObjectProxyServant();

                OperationPriorityId priority = OperationPriorityId.Lowest;
                var command = new ProcessFileByPiecesCommand(fileName, priority);
                // Binds the caller's callback to the stream opened above, since the command only
                // hands over the bytes.
                command.OnProcessFilePiece = (bytes) => {
                    onProcessFileChain(bytes, fs);
                };

                // Selects the ExecuteAll overload with or without the done callback; the other
                // arguments are the same in both branches.
                f = doneCallback == null ? aps.ExecuteAll<int>(
                    scheduler,
                    typeof(ServantOperation<int>),
                    command,
                    priority,
                    0
                ) : aps.ExecuteAll<int>(scheduler, typeof(ServantOperation<int>), command, priority, 0, doneCallback);

                if (cancel) {
                    aps.CancelExecute(f.GetId());
                }

                // Waiting here keeps pieces from being written after fs and the scheduler are
                // disposed at the end of the using blocks.
                f.Wait();
                fs.Close();
            }
            return f;
        }
    }
}
