/*
 * Shared core of both download phases: opens the one output file a phase writes, decides where
 * writing resumes, and splits each key record's piece into queued fragments. In restart mode the
 * constructor takes StartingWritePosition from the existing file, and LoadQueueFragment uses it to
 * skip pieces already on disk, crediting their progress instead. Subclasses supply the records
 * through LoadQueue. WritePiece is the only write path here, and it holds a lock so concurrent
 * callers do not interleave.
 */
using lorrevia.com.Bridge.Common;
using lorrevia.com.DTS.Common;
using System;
using System.IO;
using System.Text;
using BinaryWriter = lorrevia.com.Bridge.Common.BinaryWriter;

namespace lorrevia.com.DTS.Download
{
    public abstract class DownloadQueueControlBase : ClientQueueControlBase
    {
        public DownloadControl DownloadControl { get; private set; }

        /// <summary>
        /// File length found at construction in restart mode, otherwise 0; pieces positioned before
        /// it are not downloaded again.
        /// </summary>
        public long StartingWritePosition { get; private set; }
        public long CurrentWritePosition { get; private set; }

        private BinaryWriter m_BinaryWriter;

        /// <summary>
        /// Appends under a lock on the writer and advances CurrentWritePosition by the piece
        /// length, so both stay in step; nothing seeks, so bytes land in call order.
        /// </summary>
        public virtual void WritePiece(byte[] inPiece)
        {
            lock (m_BinaryWriter)
            {
                m_BinaryWriter.Write(inPiece);
                
                this.CurrentWritePosition += inPiece.Length;
            }
        }

        public DownloadQueueControlBase(string inWriteFilePath, DownloadControl inDownloadControl, StorageAccessInfo inStorageAccessInfo, KeyHead inKeyHead) : base(inDownloadControl.TransportInfo, INIDownload.INIInstance, inStorageAccessInfo, inKeyHead)
        {
            AddRelease(doRelease);

            this.DownloadControl = inDownloadControl;

            // On restart an existing file must end on a piece boundary unless already complete:
            // with PieceLength 4,096, a length of 8,192 gives Count 2 and passes, while 8,200 also
            // gives Count 2 and fails because 8,192 differs.
            if (this.DownloadControl.RestartMode)
            {
                FileInfo FileInfo = new FileInfo(inWriteFilePath);
                if (FileInfo.Exists)
                {
                    this.StartingWritePosition = FileInfo.Length;
                    if (this.KeyHead.UploadLength != this.StartingWritePosition)
                    {
                        long PieceLength = this.KeyHead.PieceLength;
                        long Count = this.StartingWritePosition / PieceLength;
                        if (this.StartingWritePosition != Count * PieceLength) { throw new UserException("Invalid FileLength : " + inWriteFilePath + "/" + this.StartingWritePosition.ToString("#,##0") + "/" + this.KeyHead.PieceLength.ToString("#,##0")); }
                    }
                    
                    // Append keeps the bytes already written; a missing file on restart is created
                    // with CreateNew, and a fresh start truncates with Create.
                    m_BinaryWriter = new BinaryWriter(inWriteFilePath, FileShare.None, FileMode.Append);
                }
                else
                {
                    this.StartingWritePosition = 0L;
                    m_BinaryWriter = new BinaryWriter(inWriteFilePath, FileShare.None, FileMode.CreateNew);
                }
            }
            else
            {
                this.StartingWritePosition = 0L;
                m_BinaryWriter = new BinaryWriter(inWriteFilePath, FileShare.None, FileMode.Create);
            }

            this.CurrentWritePosition = this.StartingWritePosition;
        }
        private void doRelease()
        {
            if (m_BinaryWriter != null)
            {
                m_BinaryWriter.Dispose();
                m_BinaryWriter = null;
            }
        }

        public void LoadQueueFragment(KeyRec inKeyRec)
        {
            // Strictly below StartingWritePosition means the piece is already on disk: it is
            // credited ten times its PieceLength, its full share of the progress maximum, and only
            // logged.
            if (this.StartingWritePosition > inKeyRec.PiecePosition)
            {
                this.DownloadControl.AddProgressCurrentLength(inKeyRec.PieceLength * 10);

                StringBuilder Comments = new StringBuilder();
                Comments.Append("StartingPosition : " + this.StartingWritePosition.ToString("#,##0") + Environment.NewLine);
                Comments.Append("PiecePosition    : " + inKeyRec.PiecePosition.ToString("#,##0") + Environment.NewLine);
                Comments.Append("Progress         : " + this.DownloadControl.EditedProgress);
                WriteInformationMessage(MethodName, 8000, Comments.ToString());
            }
            else
            {
                // Otherwise SavePieceLength is cut into FragmentCount fragments of at most
                // FragmentLength bytes: with SavePieceLength 10, FragmentLength 4 and
                // FragmentCount 3 they are 4, 4 and 2 bytes at positions 0, 4 and 8, numbered from
                // 1.
                DownloadPieceInfo DownloadPieceInfo = new DownloadPieceInfo(inKeyRec, this.TransportInfo.PieceLength);
                int FragmentPosition = 0;

                for (int FragmentNumber = 0; FragmentNumber < DownloadPieceInfo.FragmentCount; FragmentNumber++)
                {
                    int FragmentLength = DownloadPieceInfo.KeyRec.SavePieceLength - FragmentPosition;
                    if (FragmentLength > DownloadPieceInfo.FragmentLength) { FragmentLength = DownloadPieceInfo.FragmentLength; }

                    DownloadQueueInstance DownloadQueueInstance = new DownloadQueueInstance(this, DownloadPieceInfo, FragmentNumber + 1, FragmentPosition, FragmentLength);
                    FragmentPosition += FragmentLength;

                    this.Enqueue(DownloadQueueInstance);
                }
                // A queued piece is credited one tenth of its progress share here; this method
                // adds nothing more for it.
                this.DownloadControl.AddProgressCurrentLength(inKeyRec.PieceLength);
            }
        }
    }
}
