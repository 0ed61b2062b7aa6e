/*
 * Splits a download's key records into queued fragments and writes the downloaded pieces to a
 * single output file. DownloadQueueControlBase opens that file in its constructor, choosing
 * truncate, create-new or append from RestartMode and whether the file exists. LoadQueueFragment
 * is then called for each key record, either skipping a piece already on disk or enqueuing
 * DownloadQueueInstance fragments that cover it. WritePiece appends each piece under a lock and
 * advances CurrentWritePosition, and doRelease disposes the writer.
 */
using lorrevia.com.Bridge.Common;
using lorrevia.com.DTS.Common;
using System;
using System.IO;
using System.Text;
using BinaryWriter = lorrevia.com.Bridge.Common.BinaryWriter;

namespace lorrevia.com.DTS.Download
{
  /// <summary>
  /// One fragment of one piece: FragmentNumber counts from 1, FragmentPosition is the byte offset
  /// within the piece, and AccessDataLength is the fragment's size.
  /// </summary>
  public class DownloadQueueInstance : ClientQueueInstanceBase
  {
    public DownloadQueueControlBase DownloadQueueControl { get; private set; }
    public DownloadPieceInfo DownloadPieceInfo { get; private set; }
    public int FragmentNumber { get; private set; }
    public long FragmentPosition { get; private set; }

    private int m_AccessDataLength;
    public override int AccessDataLength { get { return m_AccessDataLength; } }

    public bool LastFragment
    {
      get
      {
        if (FragmentNumber == DownloadPieceInfo.FragmentCount)
        {
          return true;
        }
        return false;
      }
    }

    /// <summary>
    /// Only a single-fragment piece or the fragment at position 0 reports the piece's
    /// SavePieceLength; the others report 0, so each piece's length is counted once.
    /// </summary>
    public override long EnqueueDataLength
    {
      get
      {
        if (DownloadPieceInfo.FragmentCount == 1)
        {
          return DownloadPieceInfo.KeyRec.SavePieceLength;
        }
        if (FragmentPosition == 0)
        {
          return DownloadPieceInfo.KeyRec.SavePieceLength;
        }
        return 0;
      }
    }

    /// <summary>
    /// サーバー側への引数：RangeRequestのデータ指定 trueの場合はHeaderに情報を設定する
    /// </summary>
    public bool RangeDownload
    {
      // False only when the fragment starts at 0 and spans the whole piece. For a split piece
      // whose first fragment is shorter than the piece, even that first fragment uses a range
      // request.
      get
      {
        if (FragmentPosition == 0 && AccessDataLength == KeyRec.SavePieceLength)
        {
          return false;
        }
        return true;
      }
    }

    public DownloadQueueInstance(DownloadQueueControlBase inDownloadQueueControl, DownloadPieceInfo inDownloadPieceInfo, int inFragmentNumber, long inFragmentPosition, int inFragmentLength) : base(inDownloadPieceInfo.KeyRec)
    {
      DownloadQueueControl = inDownloadQueueControl;
      DownloadPieceInfo = inDownloadPieceInfo;
      FragmentNumber = inFragmentNumber;
      FragmentPosition = inFragmentPosition;
      m_AccessDataLength = inFragmentLength;
    }
  }

  public abstract class DownloadQueueControlBase : ClientQueueControlBase
  {
    public DownloadControl DownloadControl { get; private set; }

    #region Piece

    public long StartingWritePosition { get; private set; }
    public long CurrentWritePosition { get; private set; }

    private BinaryWriter m_BinaryWriter = null;

    #endregion Piece

    #region Constructor

    /// <summary>
    /// In RestartMode an existing output file is appended to from its current length. That length
    /// must be a whole number of PieceLength units unless it equals KeyHead.UploadLength: e.g.
    /// PieceLength 4096 accepts 8192 but rejects 8000, since 8000 / 4096 = 1 and 1 × 4096 ≠ 8000. A
    /// missing file in RestartMode is opened with CreateNew, a fresh start truncates any existing
    /// file with Create, and FileShare.None keeps other handles off the file while it is open.
    /// </summary>
    public DownloadQueueControlBase(string inWriteFilePath, DownloadControl inDownloadControl, StorageAccessInfo inStorageAccessInfo, KeyHead inKeyHead) : base(inDownloadControl.TransportInfo, INIDownload.INIInstance, inStorageAccessInfo, inKeyHead)
    {
      AddRelease(doRelease);

      DownloadControl = inDownloadControl;

      if (DownloadControl.RestartMode)
      {
        var outputFile = new System.IO.FileInfo(inWriteFilePath);
        if (outputFile.Exists)
        {
          StartingWritePosition = outputFile.Length;

          if (KeyHead.UploadLength != StartingWritePosition)
          {
            long feedLength = KeyHead.PieceLength;
            long feedCount = StartingWritePosition / feedLength;
            if (StartingWritePosition != feedCount * feedLength)
            {
              throw new UserException("Invalid FileLength : " + inWriteFilePath + "/" + StartingWritePosition.ToString("#,##0") + "/" + KeyHead.PieceLength.ToString("#,##0"));
            }
          }

          m_BinaryWriter = new BinaryWriter(inWriteFilePath, FileShare.None, FileMode.Append);
        }
        else
        {
          StartingWritePosition = 0;
          m_BinaryWriter = new BinaryWriter(inWriteFilePath, FileShare.None, FileMode.CreateNew);
        }
      }
      else
      {
        StartingWritePosition = 0;
        m_BinaryWriter = new BinaryWriter(inWriteFilePath, FileShare.None, FileMode.Create);
      }

      CurrentWritePosition = StartingWritePosition;
    }

    #endregion Constructor

    private void doRelease()
    {
      if (m_BinaryWriter != null)
      {
        m_BinaryWriter.Dispose();
        m_BinaryWriter = null;
      }
    }

    #region オーバライド可能

    /// <summary>
    /// The lock keeps each write and its position update together when pieces arrive from several
    /// threads. The file receives pieces in call order.
    /// </summary>
    public virtual void WritePiece(byte[] inPiece)
    {
      lock (m_BinaryWriter)
      {
        m_BinaryWriter.Write(inPiece);
        CurrentWritePosition += inPiece.Length;
      }
    }

    #endregion オーバライド可能

    #region 初期化

    /// <summary>
    /// A record whose PiecePosition is below StartingWritePosition is already in the file, so it is
    /// credited PieceLength × 10 progress at once, logged and not queued. Any other record is
    /// credited PieceLength now and split into fragments.
    /// </summary>
    public void LoadQueueFragment(KeyRec inKeyRec)
    {
      if (StartingWritePosition > inKeyRec.PiecePosition)
      {
        DownloadControl.AddProgressCurrentLength(inKeyRec.PieceLength * 10);

        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.Append("StartingPosition : " + StartingWritePosition.ToString("#,##0") + Environment.NewLine);
        stringBuilder.Append("PiecePosition    : " + inKeyRec.PiecePosition.ToString("#,##0") + Environment.NewLine);
        stringBuilder.Append("Progress         : " + DownloadControl.EditedProgress);
        WriteInformationMessage(MethodName, 8000, stringBuilder.ToString());

        return;
      }

      DownloadPieceInfo downloadPieceInfo = new DownloadPieceInfo(inKeyRec, TransportInfo.PieceLength);
      // e.g. SavePieceLength 10 and FragmentLength 4 with FragmentCount 3 give fragments (1, 0,
      // 4), (2, 4, 4) and (3, 8, 2), where the last fragment takes whatever remains.
      int feedPosition = 0;
      for (int i = 0; i < downloadPieceInfo.FragmentCount; i++)
      {
        int feedLength = downloadPieceInfo.KeyRec.SavePieceLength - feedPosition;
        if (feedLength > downloadPieceInfo.FragmentLength)
        {
          feedLength = downloadPieceInfo.FragmentLength;
        }

        var queueInstance = new DownloadQueueInstance(this, downloadPieceInfo, i + 1, feedPosition, feedLength);
        feedPosition += feedLength;

        Enqueue(queueInstance);
      }
      DownloadControl.AddProgressCurrentLength(inKeyRec.PieceLength);
    }

    #endregion 初期化
  }
}
