/*
 * Parses one piece line of a key file and can decrypt that piece's stored bytes on the client. The
 * constructor validates the line and keeps its five comma-separated fields. Decode splits the
 * Base64 EncodeKey into an AES-256 key and IV, then runs a CBC decryption with PKCS7 padding over
 * the whole saved piece.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;

namespace lorrevia.com.DTS.Common
{
    /// <summary>
    /// キーファイルのピース行 (PiecePosition,PieceLength,SavePieceLength,AccessKey,EncodeKey)
    /// </summary>
    public class KeyRec
    {
        /// <summary>
        /// 平文ファイル上のピース位置
        /// </summary>
        public long PiecePosition { get; private set; }
        /// <summary>
        /// 平文のピース長さ
        /// </summary>
        public int PieceLength { get; private set; }
        /// <summary>
        /// ストレージ上(暗号化後)のピース長さ
        /// </summary>
        public int SavePieceLength { get; private set; }
        /// <summary>
        /// ストレージのオブジェクトキー
        /// </summary>
        public string AccessKey { get; private set; }
        /// <summary>
        /// 暗号化キー (Base64)
        /// </summary>
        public string EncodeKey { get; private set; }

        /// <summary>
        /// ピース行の解析
        /// </summary>
        /// <param name="inLine">ピース行</param>
        public KeyRec(string inLine)
        {
            string[] fields = (inLine ?? string.Empty).Split(',');
            long piecePosition;
            int pieceLength;
            int savePieceLength;
            // The three numbers must be plain digits and the two keys must be non-empty; because
            // the line is split on commas, neither key can contain a comma.
            if (fields.Length != 5
                || !long.TryParse(fields[0], NumberStyles.None, CultureInfo.InvariantCulture, out piecePosition)
                || !int.TryParse(fields[1], NumberStyles.None, CultureInfo.InvariantCulture, out pieceLength)
                || !int.TryParse(fields[2], NumberStyles.None, CultureInfo.InvariantCulture, out savePieceLength)
                || fields[3].Length == 0 || fields[4].Length == 0)
            {
                throw new InvalidKeyFileException("Invalid Record : " + inLine);
            }
            PiecePosition = piecePosition;
            PieceLength = pieceLength;
            SavePieceLength = savePieceLength;
            AccessKey = fields[3];
            EncodeKey = fields[4];
        }

        /// <summary>
        /// クライアント側復号 (AES-256-CBC, PKCS7; EncodeKey = 鍵32バイト + IV16バイト)
        /// </summary>
        /// <param name="inSavedPiece">ストレージ上のピース</param>
        /// <returns>平文のピース</returns>
        public byte[] Decode(byte[] inSavedPiece)
        {
            // The decoded key must hold at least 48 bytes: the first 32 are the key and the next
            // 16 the IV. A shorter array makes SubArray's copy throw, and any bytes past 48 are
            // ignored.
            byte[] keyAndIV = Convert.FromBase64String(EncodeKey);
            using (Aes aes = Aes.Create())
            {
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                aes.Key = SubArray(keyAndIV, 0, 32);
                aes.IV = SubArray(keyAndIV, 32, 16);
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    // The whole piece is decrypted in one call, which also removes the padding;
                    // for example, 112 saved bytes whose last block carries 12 padding bytes give
                    // 100 plain bytes.
                    return decryptor.TransformFinalBlock(inSavedPiece, 0, inSavedPiece.Length);
                }
            }
        }

        /// <summary>
        /// 配列の一部を取り出す
        /// </summary>
        private static byte[] SubArray(byte[] inArray, int inOffset, int inLength)
        {
            byte[] part = new byte[inLength];
            Array.Copy(inArray, inOffset, part, 0, inLength);
            return part;
        }
    }
}
