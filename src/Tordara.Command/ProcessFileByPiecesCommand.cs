/*
 * Reads a file in fixed-size pieces, one piece per DoWork call, and hands each piece to a
 * callback. The constructor opens the file for shared reading and fixes the piece size. Each
 * DoWork checks the guard, reads the next piece and adds to the byte count. On the last piece it
 * closes the file and raises the pre-complete hook; otherwise it raises the next-piece and
 * progress hooks. RollbackWork closes the file and raises the redo and pre-complete hooks.
 */
using System;
using Tordara.ActiveObject.Framework;
using System.IO;
using Tordara.Utility;

namespace Tordara.Command
{
    /// <summary>
    /// Process a file by pieces command.
    /// </summary>
    public class ProcessFileByPiecesCommand : IServant<int>
    {
        /// <summary>
        /// The file stream.
        /// </summary>
        protected Stream _fileStream;
        /// <summary>
        /// Counts bytes actually returned by Read; HasDone and the progress figure both come from
        /// it.
        /// </summary>
        private long _bytesRead = 0;
        private long _count;
        private int _readCount;
        private long _totalLength;
        private int _bytesPerChain;
        private int _chains = 0;
        public Action<Byte[]> OnProcessFilePiece;
        public ProgressDelegate OnProcessFileProgress;
        public Action OnProcessFileRedo;
        protected Action OnProcessFilePreComplete;
        protected GuardDelegate OnProcessFileGuard;
        protected Action OnProcessFileNextPiece;
        protected OperationPriorityId _priority;
        protected Future returnResult;

        /// <summary>
        /// Initializes a new instance of the <see cref="Tordara.Command.ProcessFileByPiecesCommand"/> class.
        /// </summary>
        /// <param name="fileNameToSend">File name to send.</param>
        /// <param name="priority">Priority.</param>
        public ProcessFileByPiecesCommand(string fileNameToSend, OperationPriorityId priority)
        {
            #region verify parammeters
            Assertion.ALWAYS_CONDITION(!string.IsNullOrEmpty(fileNameToSend), "CopyFileCommand.fileNameToSend");
            FileInfo fileInfo = new FileInfo(fileNameToSend);
            Assertion.ALWAYS_CONDITION(fileInfo.Exists, "CopyFileCommand.fileInfo.Exists");
            #endregion

            // FileShare.Read lets other readers open the file while this stream holds it.
            _fileStream = fileInfo.Open(FileMode.Open, FileAccess.Read, FileShare.Read);

            _totalLength = _fileStream.Length;
            _bytesPerChain = CalcBytesPerChain(_totalLength);
        }

        protected virtual int CalcBytesPerChain(long totalLength)
        {
            // Default piece size of 10 MiB; overrides receive the total length to size pieces per
            // file.
            return 10 * 1024 * 1024;
        }

        /// <summary>
        /// Closes the file.
        /// </summary>
        protected virtual void CloseFile()
        {
            if (_fileStream != null)
            {
                _fileStream.Close();
                _fileStream.Dispose();
                _fileStream = null;
            }
        }

        /// <summary>
        /// Determines whether this file processing has done.
        /// </summary>
        /// <returns><c>true</c> if file has done; otherwise, <c>false</c>.</returns>
        protected virtual bool HasDone()
        {
            // An empty file is done after its first DoWork, which reads zero bytes.
            return _bytesRead >= _totalLength;
        }

        /// <summary>
        /// Calculates the progess.
        /// </summary>
        /// <returns>The progess.</returns>
        protected virtual int CalcProgess()
        {
            // Ceiling rounds any partial percent up, e.g. 1 byte of 300 gives 1; 10 MiB of 25 MiB
            // gives 40.
            int progress = (int)Math.Ceiling((_bytesRead * 100 / (double)_totalLength));
            return progress > 100 ? 100 : progress;
        }

        private bool _CanDoWork()
        {
            bool guardResult = true;
            // Without a guard, work is always allowed.
            if (OnProcessFileGuard != null)
                guardResult = OnProcessFileGuard(this);
            return guardResult;
        }

        #region IServant Members
        public virtual void RollbackWork()
        {
            CloseFile();
            if (OnProcessFileRedo != null)
                OnProcessFileRedo();
            if (OnProcessFilePreComplete != null)
                OnProcessFilePreComplete();

        }

        public virtual int DoWork()
        {
            // A refusing guard stops the piece before anything is read or counted.
            if(!_CanDoWork())
                throw new GuardException();

            // Takes a full piece unless fewer bytes remain; a 25 MiB file reads 10, 10, then 5
            // MiB.
            _count = (_totalLength - (_bytesRead + _bytesPerChain)) > 0 ? _bytesPerChain : _totalLength - _bytesRead;

            byte[] buffer = new byte[_count];

            // Read may return fewer bytes than requested, yet the callback still gets the whole
            // buffer.
            _readCount = _fileStream.Read(buffer, 0, (int)_count);

            if (OnProcessFilePiece != null)
                OnProcessFilePiece(buffer);

            _chains++;
            this._bytesRead += _readCount;

            if (HasDone())
            {
                // Returning zero marks the final piece; other calls return the bytes read.
                _readCount = 0;
                CloseFile();

                if (OnProcessFilePreComplete != null)
                    OnProcessFilePreComplete();
            }
            else
            {
                if (OnProcessFileNextPiece != null)
                    OnProcessFileNextPiece();
                // Progress is reported only for non-final pieces.
                if (OnProcessFileProgress != null)
                    OnProcessFileProgress(CalcProgess());
            }

            return _readCount;
        }

        public virtual bool CanDoWork()
        {
            return _CanDoWork();
        }
        #endregion
    }
}
