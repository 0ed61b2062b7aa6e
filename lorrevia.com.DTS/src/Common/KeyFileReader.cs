/*
 * Reads a key file from disk one piece line at a time instead of loading it whole. The constructor
 * opens the file as UTF-8 and parses the header at once, each Read parses the next line into
 * KeyRec, and the caller disposes the reader when done. Unlike KeyFile, this class checks neither
 * the piece count nor the piece positions.
 */
using System;
using System.IO;
using System.Text;

namespace lorrevia.com.DTS.Common
{
    /// <summary>
    /// キーファイルの読込 (ヘッダ行の後、ピース行を1行ずつ)
    /// </summary>
    public class KeyFileReader : IDisposable
    {
        private StreamReader m_Reader;

        /// <summary>
        /// ファイルパス
        /// </summary>
        public string FilePath { get; private set; }
        /// <summary>
        /// ヘッダ
        /// </summary>
        public KeyHead KeyHead { get; private set; }
        /// <summary>
        /// 現在のピース
        /// </summary>
        public KeyRec KeyRec { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="inFilePath">キーファイルパス</param>
        public KeyFileReader(string inFilePath)
        {
            FilePath = inFilePath;
            m_Reader = new StreamReader(inFilePath, Encoding.UTF8);
            KeyHead = new KeyHead(m_Reader.ReadLine());
        }

        /// <summary>
        /// 次のピース行を読む
        /// </summary>
        /// <returns>false:終端</returns>
        public bool Read()
        {
            string line = m_Reader.ReadLine();
            // Reading stops at end of file or at the first empty line, and KeyRec is cleared so a
            // stale record is not reused.
            if (string.IsNullOrEmpty(line))
            {
                KeyRec = null;
                return false;
            }
            KeyRec = new KeyRec(line);
            return true;
        }

        /// <summary>
        /// 破棄
        /// </summary>
        public void Dispose()
        {
            if (m_Reader != null)
            {
                m_Reader.Dispose();
                m_Reader = null;
            }
        }
    }
}
