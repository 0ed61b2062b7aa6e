// Stand-in for the maker's library lorrevia.com.Bridge.Common (not available): field lists (CSV, BSTRX)
// and plain text and binary file access.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace lorrevia.com.Bridge.Common
{
    public class StringTable
    {
        protected string[] m_Items;

        public string[] Items
        {
            get { return m_Items; }
        }

        public string this[int inIndex]
        {
            get { return m_Items[inIndex]; }
            set { m_Items[inIndex] = value; }
        }
    }

    /// <summary>Comma-separated fields.</summary>
    public class CSV : StringTable
    {
        /// <summary>NoBracket: plain commas; VB6: fields may be quoted, "" inside quotes is a quote; Split: plain commas, "" gives no field.</summary>
        public enum StringStyle { NoBracket, VB6, Split }

        public CSV(int inCount)
        {
            m_Items = Enumerable.Repeat(string.Empty, inCount).ToArray();
        }

        public CSV(string inText, StringStyle inStyle)
        {
            if (inStyle == StringStyle.Split && string.IsNullOrEmpty(inText))
            {
                m_Items = new string[0];
            }
            else if (inStyle == StringStyle.VB6)
            {
                m_Items = doParseVB6(inText ?? string.Empty);
            }
            else
            {
                m_Items = (inText ?? string.Empty).Split(',');
            }
        }

        private static string[] doParseVB6(string inText)
        {
            List<string> items = new List<string>();
            StringBuilder item = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < inText.Length; i++)
            {
                char c = inText[i];
                if (quoted && c == '"' && i + 1 < inText.Length && inText[i + 1] == '"')
                {
                    item.Append('"');
                    i++;
                }
                else if (c == '"')
                {
                    quoted = !quoted;
                }
                else if (c == ',' && !quoted)
                {
                    items.Add(item.ToString());
                    item.Clear();
                }
                else
                {
                    item.Append(c);
                }
            }
            items.Add(item.ToString());
            return items.ToArray();
        }

        /// <summary>The fields joined by commas, as they are.</summary>
        public string Plain
        {
            get { return string.Join(",", m_Items); }
        }
    }

    /// <summary>Fields kept on one line: each field's UTF-8 as URL-safe Base64, joined by dots.</summary>
    public class BSTRX : StringTable
    {
        public enum StringStyle { Base64UrlEncode }

        public BSTRX(int inCount)
        {
            m_Items = Enumerable.Repeat(string.Empty, inCount).ToArray();
        }

        public BSTRX(string inText, StringStyle inStyle)
        {
            m_Items = inText.Split('.').Select(f => Encoding.UTF8.GetString(Convert.FromBase64String(f.Replace('-', '+').Replace('_', '/')))).ToArray();
        }

        public string Base64Extension
        {
            get { return string.Join(".", m_Items.Select(f => Convert.ToBase64String(Encoding.UTF8.GetBytes(f ?? string.Empty)).Replace('+', '-').Replace('/', '_'))); }
        }
    }

    public class TextReader : IDisposable
    {
        private StreamReader m_Reader;

        public string Line { get; private set; }

        public TextReader(string inPath, FileShare inShare, Encoding inEncoding)
        {
            m_Reader = new StreamReader(new FileStream(inPath, FileMode.Open, FileAccess.Read, inShare), inEncoding);
        }

        public bool Read()
        {
            Line = m_Reader.ReadLine();
            return Line != null;
        }

        public void Dispose()
        {
            m_Reader.Dispose();
        }
    }

    public class TextWriter : IDisposable
    {
        private StreamWriter m_Writer;

        public TextWriter(string inPath, FileShare inShare, FileMode inMode, Encoding inEncoding)
        {
            m_Writer = new StreamWriter(new FileStream(inPath, inMode, FileAccess.Write, inShare), inEncoding);
        }

        /// <summary>Writes the text and a line terminator.</summary>
        public void Write(string inText)
        {
            m_Writer.WriteLine(inText);
        }

        public void Dispose()
        {
            m_Writer.Dispose();
        }
    }

    public class BinaryWriter : IDisposable
    {
        private FileStream m_Stream;

        public BinaryWriter(string inPath, FileShare inShare, FileMode inMode)
        {
            m_Stream = new FileStream(inPath, inMode, FileAccess.Write, inShare);
        }

        public void Write(byte[] inBytes)
        {
            m_Stream.Write(inBytes, 0, inBytes.Length);
            m_Stream.Flush();
        }

        public void Dispose()
        {
            if (m_Stream != null)
            {
                m_Stream.Dispose();
                m_Stream = null;
            }
        }
    }
}
