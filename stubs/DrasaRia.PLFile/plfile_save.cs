// Replaces the DrasaRia.PLFile library: the writer of the program file's text format.
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace DrasaRia.PLFile
{
    /// <summary>
    /// Writes names, quoted strings, numbers and braced blocks, separated so that they read back
    /// one by one.
    /// </summary>
    public class plfile_save : IDisposable
    {
        protected readonly StringBuilder text;
        private readonly plfile_save root;
        private bool closed;
        private uint status_;
        private readonly StringBuilder errors = new StringBuilder();

        protected plfile_save(StringBuilder Text)
        {
            text = Text;
            root = this;
        }

        private plfile_save(plfile_save Parent)
        {
            text = Parent.text;
            root = Parent.root;
        }

        /// <summary>
        /// Bit 0: an error was recorded
        /// </summary>
        public uint status { get { return root.status_; } }

        public string errorText { get { return root.errors.ToString(); } }

        protected void error(string message)
        {
            root.status_ |= 1;
            root.errors.AppendLine(message);
        }

        public void writeId(string id)
        {
            token(id);
        }

        public void writeString(string s)
        {
            token("\"" + (s ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"");
        }

        public void writeUI16(ushort value)
        {
            token(value.ToString(CultureInfo.InvariantCulture));
        }

        public void writeUI32(uint value)
        {
            token(value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Writes the text as given
        /// </summary>
        public void writeLiterally(string s)
        {
            text.Append(s);
        }

        /// <summary>
        /// Writes '{'; closing the returned block writes '}'.
        /// </summary>
        public plfile_save startBlock()
        {
            token("{");
            return new plfile_save(this);
        }

        public void Close()
        {
            if (closed)
                return;
            closed = true;
            if (root != this)
                token("}");
            else
                flush();
        }

        public void Dispose()
        {
            Close();
        }

        /// <summary>
        /// Called once, when the root writer is closed
        /// </summary>
        protected virtual void flush()
        {
        }

        private void token(string s)
        {
            if (text.Length > 0 && !char.IsWhiteSpace(text[text.Length - 1]) && text[text.Length - 1] != '{')
                text.Append(' ');
            text.Append(s);
        }
    }

    /// <summary>
    /// Writes the program text into a StringBuilder
    /// </summary>
    public class plfile_save_string : plfile_save
    {
        public plfile_save_string(StringBuilder s) : base(s) { }
    }

    /// <summary>
    /// Close encodes the text as UTF-8, passes it through the crypt layer, writes it and closes the
    /// stream; an IOException is recorded in status and errorText.
    /// </summary>
    public class plfile_save_filter : plfile_save
    {
        private readonly plf_save_crypt crypt;

        public plfile_save_filter(plf_save_crypt Crypt) : base(new StringBuilder())
        {
            crypt = Crypt;
        }

        protected override void flush()
        {
            try
            {
                try { crypt.write(Encoding.UTF8.GetBytes(text.ToString())); }
                finally { crypt.Close(); }
            }
            catch (IOException e)
            {
                error(e.Message);
            }
        }
    }

    public class plf_save_stream
    {
        private readonly Stream stream;

        public plf_save_stream(Stream s)
        {
            stream = s;
        }

        internal void write(byte[] data)
        {
            stream.Write(data, 0, data.Length);
        }

        internal void Close()
        {
            stream.Close();
        }
    }
}
