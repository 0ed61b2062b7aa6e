/*
 * Parses a whole key file held in memory into its header and piece records, and checks that they
 * agree. The number of lines after the header must equal the header's piece count. The pieces must
 * cover the file from offset zero with no gaps or overlaps, and their lengths must add up to the
 * header's upload length. Any mismatch throws InvalidKeyFileException, so a constructed KeyFile
 * always meets these rules.
 */
using System;
using System.Collections.Generic;

namespace lorrevia.com.DTS.Common
{
    /// <summary>
    /// キーファイル (ヘッダ行 + ピース行)
    /// </summary>
    public class KeyFile
    {
        /// <summary>
        /// ヘッダ
        /// </summary>
        public KeyHead KeyHead { get; private set; }
        /// <summary>
        /// ピース
        /// </summary>
        public KeyRec[] KeyRecs { get; private set; }

        /// <summary>
        /// キーファイル文字列の解析
        /// </summary>
        /// <param name="inKeyFileString">キーファイル文字列</param>
        public KeyFile(string inKeyFileString)
        {
            if (string.IsNullOrEmpty(inKeyFileString))
            {
                throw new InvalidKeyFileException("Empty KeyFile");
            }
            // Trailing line breaks are dropped first so that a final newline does not yield an
            // empty extra record; both CRLF and LF endings are accepted.
            string[] lines = inKeyFileString.TrimEnd('\r', '\n').Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);
            KeyHead = new KeyHead(lines[0]);
            if (lines.Length - 1 != KeyHead.PieceCount)
            {
                throw new InvalidKeyFileException("Piece Count Unmatch : " + KeyHead.PieceCount.ToString() + "/" + (lines.Length - 1).ToString());
            }
            List<KeyRec> keyRecs = new List<KeyRec>();
            long position = 0;
            for (int i = 1; i < lines.Length; i++)
            {
                KeyRec keyRec = new KeyRec(lines[i]);
                // Pieces follow one another with no gap, so each starts where the one before ends.
                if (keyRec.PiecePosition != position)
                {
                    throw new InvalidKeyFileException("Piece Position Unmatch : " + lines[i]);
                }
                position += keyRec.PieceLength;
                keyRecs.Add(keyRec);
            }
            // Example: two pieces of length 100 at positions 0 and 100 end at 200, which must
            // equal the header's upload length.
            if (position != KeyHead.UploadLength)
            {
                throw new InvalidKeyFileException("Upload Length Unmatch : " + KeyHead.UploadLength.ToString() + "/" + position.ToString());
            }
            KeyRecs = keyRecs.ToArray();
        }
    }
}
