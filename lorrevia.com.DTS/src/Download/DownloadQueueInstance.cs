/*
 * Describes one queued fragment of a piece: the key record, its 1-based fragment number, its
 * offset within the piece and its byte length. The derived properties tell whether the fragment
 * needs a byte range rather than the whole piece, and make a split piece count toward enqueued
 * data only once.
 */
using lorrevia.com.DTS.Common;

namespace lorrevia.com.DTS.Download
{
    public class DownloadQueueInstance : ClientQueueInstanceBase
    {
        private int m_AccessDataLength;

        public DownloadQueueControlBase DownloadQueueControl { get; private set; }
        public DownloadPieceInfo DownloadPieceInfo { get; private set; }

        public int FragmentNumber { get; private set; }
        public long FragmentPosition { get; private set; }

        public override int AccessDataLength { get { return m_AccessDataLength; } }

        /// <summary>
        /// True for the final fragment, since numbers run from 1 to FragmentCount.
        /// </summary>
        public bool LastFragment
        {
            get
            {
                if (this.FragmentNumber == this.DownloadPieceInfo.FragmentCount) { return true; } else { return false; }
            }
        }

        /// <summary>
        /// The fragment at position 0 reports the whole SavePieceLength and the others report 0, so
        /// a piece cut into 4, 4 and 2 bytes counts 10 once.
        /// </summary>
        public override long EnqueueDataLength
        {
            get
            {
                if (this.DownloadPieceInfo.FragmentCount == 1)
                { return this.DownloadPieceInfo.KeyRec.SavePieceLength; }
                else
                {
                    if (this.FragmentPosition == 0L)
                    { return this.DownloadPieceInfo.KeyRec.SavePieceLength; }
                    else
                    { return 0L; }
                }
                                
            }
        }

        /// <summary>
        /// False only when one fragment spans the whole piece, starting at 0 with the full
        /// SavePieceLength; any other fragment covers only part of it.
        /// </summary>
        public bool RangeDownload
        {
            get
            {
                if (this.FragmentPosition == 0L && m_AccessDataLength == this.KeyRec.SavePieceLength)
                { return false; }
                else
                { return true; }
            }
        }

        /// <summary>
        /// inFragmentLength becomes AccessDataLength; LoadQueueFragment keeps it within the bytes
        /// left in SavePieceLength.
        /// </summary>
        public DownloadQueueInstance(DownloadQueueControlBase inDownloadQueueControl, DownloadPieceInfo inDownloadPieceInfo, int inFragmentNumber, long inFragmentPosition, int inFragmentLength) : base(inDownloadPieceInfo.KeyRec)
        {
            this.DownloadQueueControl = inDownloadQueueControl;
            this.DownloadPieceInfo = inDownloadPieceInfo;
            this.FragmentNumber = inFragmentNumber;
            this.FragmentPosition = inFragmentPosition;
            m_AccessDataLength = inFragmentLength;
        }
    }
}
