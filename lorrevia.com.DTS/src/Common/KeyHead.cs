/*
 * Parses the comma-separated header line of a key file into piece length, upload length and piece
 * count, and throws InvalidKeyFileException if the line does not fit. ServerSideEncode is not
 * taken from the line and stays false until it is set.
 */
using System.Globalization;

namespace lorrevia.com.DTS.Common
{
    /// <summary>
    /// キーファイルのヘッダ行 (PieceLength,UploadLength,PieceCount)
    /// </summary>
    public class KeyHead
    {
        /// <summary>
        /// ピース長さ
        /// </summary>
        public int PieceLength { get; private set; }
        /// <summary>
        /// このキーが表すファイルの長さ
        /// </summary>
        public long UploadLength { get; private set; }
        /// <summary>
        /// ピース数
        /// </summary>
        public int PieceCount { get; private set; }
        /// <summary>
        /// サーバー側で暗号化されているか
        /// </summary>
        public bool ServerSideEncode { get; set; }

        /// <summary>
        /// ヘッダ行の解析
        /// </summary>
        /// <param name="inLine">ヘッダ行</param>
        public KeyHead(string inLine)
        {
            // A null line becomes empty, which splits into one field and so fails the three-field
            // check.
            string[] fields = (inLine ?? string.Empty).Split(',');
            int pieceLength;
            long uploadLength;
            int pieceCount;
            // NumberStyles.None accepts digits only, so signs, spaces and separators fail the
            // parse; the piece length must also be positive, while the upload length and piece
            // count may be zero.
            if (fields.Length != 3
                || !int.TryParse(fields[0], NumberStyles.None, CultureInfo.InvariantCulture, out pieceLength)
                || !long.TryParse(fields[1], NumberStyles.None, CultureInfo.InvariantCulture, out uploadLength)
                || !int.TryParse(fields[2], NumberStyles.None, CultureInfo.InvariantCulture, out pieceCount)
                || pieceLength <= 0)
            {
                throw new InvalidKeyFileException("Invalid Head : " + inLine);
            }
            PieceLength = pieceLength;
            UploadLength = uploadLength;
            PieceCount = pieceCount;
        }
    }
}
