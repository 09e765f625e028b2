// Replaces the DrasaRia.PLFile library: the reader of the program file's text format.
using System;
using System.IO;
using System.Text;

namespace DrasaRia.PLFile
{
    /// <summary>
    /// Reads names, quoted strings, numbers and braced blocks, separated by white space. Anything
    /// malformed or missing is recorded with error, never thrown.
    /// </summary>
    public class plfile_load : IDisposable
    {
        private readonly string text;
        /// <summary>
        /// The reading position; a block reader reads and moves the one of its root.
        /// </summary>
        private int pos;
        private readonly plfile_load root;
        private readonly plfile_load parent;
        private readonly bool passErrors;
        /// <summary>
        /// Set when the block is closed or its opening brace was missing: nothing more is read.
        /// </summary>
        private bool ended;
        private uint status_;
        private readonly StringBuilder errors = new StringBuilder();

        protected plfile_load(string Text)
        {
            text = Text ?? "";
            root = this;
        }

        private plfile_load(plfile_load Parent, bool PassErrors, bool Ended)
        {
            root = Parent.root;
            text = root.text;
            parent = Parent;
            passErrors = PassErrors;
            ended = Ended;
        }

        /// <summary>
        /// Bit 0: an error was recorded
        /// </summary>
        public uint status { get { return status_; } }

        /// <summary>
        /// The recorded messages, one a line
        /// </summary>
        public string errorText { get { return errors.ToString(); } }

        public void error(string message)
        {
            status_ |= 1;
            errors.AppendLine(message);
            if (passErrors)
                parent.error(message);
        }

        /// <summary>
        /// Skips white space; false at the end of the current block or of the input.
        /// </summary>
        public bool findNext()
        {
            return !atEnd();
        }

        /// <summary>
        /// The next non-blank character, not consumed; '\0' at the end.
        /// </summary>
        public char findNextChar()
        {
            return ended ? '\0' : peek();
        }

        public char readCharacter()
        {
            if (!next("A character", c => true))
                return '\0';
            return text[root.pos++];
        }

        /// <summary>
        /// A name: letters, digits, '_' and '.'
        /// </summary>
        public string readId()
        {
            if (!next("A name", isIdChar))
                return "";
            int start = root.pos;
            while (root.pos < text.Length && isIdChar(text[root.pos]))
                root.pos++;
            return text.Substring(start, root.pos - start);
        }

        /// <summary>
        /// Null, consuming nothing, when no name comes next.
        /// </summary>
        public string readOptionalId()
        {
            return (!atEnd() && isIdChar(peek())) ? readId() : null;
        }

        public string readString()
        {
            if (!next("A string", c => c == '"'))
                return "";
            int start = root.pos++;
            StringBuilder s = new StringBuilder();
            while (root.pos < text.Length && text[root.pos] != '"')
            {
                if (text[root.pos] == '\\' && root.pos + 1 < text.Length)
                    root.pos++;
                s.Append(text[root.pos++]);
            }
            if (root.pos < text.Length)
                root.pos++;
            else
                error(string.Format("The string at line {0} has no end", line(start)));
            return s.ToString();
        }

        public ushort readUI16()
        {
            return (ushort)readNumber(ushort.MaxValue);
        }

        public uint readUI32()
        {
            return (uint)readNumber(uint.MaxValue);
        }

        /// <summary>
        /// Reads '{' and returns a reader of that block. With PassErrors its errors are also
        /// recorded on this reader, otherwise they stay in the block.
        /// </summary>
        public plfile_load startBlock(bool PassErrors)
        {
            if (!next("'{'", c => c == '{'))
                return new plfile_load(this, PassErrors, true);
            root.pos++;
            return new plfile_load(this, PassErrors, false);
        }

        /// <summary>
        /// A block reader skips what is left of its block, and its '}'.
        /// </summary>
        public virtual void Close()
        {
            if (parent != null && !ended)
                skipRest();
            ended = true;
        }

        public void Dispose()
        {
            Close();
        }

        private static bool isIdChar(char c)
        {
            return char.IsLetterOrDigit(c) || c == '_' || c == '.';
        }

        private char peek()
        {
            while (root.pos < text.Length && char.IsWhiteSpace(text[root.pos]))
                root.pos++;
            return root.pos < text.Length ? text[root.pos] : '\0';
        }

        private bool atEnd()
        {
            char c = peek();
            return ended || c == '\0' || c == '}';
        }

        private int line(int at)
        {
            int n = 1;
            for (int i = 0; i < at && i < text.Length; i++)
                if (text[i] == '\n')
                    n++;
            return n;
        }

        /// <summary>
        /// True when the next item starts as accept wants; otherwise the error is recorded and the
        /// item skipped, unless the block or the input ends there.
        /// </summary>
        private bool next(string what, Predicate<char> accept)
        {
            if (!atEnd() && accept(peek()))
                return true;
            error(string.Format("{0} was expected at line {1}", what, line(root.pos)));
            if (!atEnd())
                skipItem();
            return false;
        }

        /// <summary>
        /// Skips a string, a whole block or one character.
        /// </summary>
        private void skipItem()
        {
            char c = peek();
            if (c == '"')
                readString();
            else if (c == '{')
            {
                root.pos++;
                skipRest();
            }
            else if (c != '\0')
                root.pos++;
        }

        private void skipRest()
        {
            while (peek() != '}' && peek() != '\0')
                skipItem();
            if (peek() == '}')
                root.pos++;
            else
                error("A block has no end");
        }

        private ulong readNumber(ulong max)
        {
            if (!next("A number", c => c >= '0' && c <= '9'))
                return 0;
            int start = root.pos;
            ulong value = 0;
            while (root.pos < text.Length && text[root.pos] >= '0' && text[root.pos] <= '9')
            {
                if (value <= max)
                    value = value * 10 + (ulong)(text[root.pos] - '0');
                root.pos++;
            }
            if (value > max)
            {
                error(string.Format("The number at line {0} is above {1}", line(start), max));
                return 0;
            }
            return value;
        }
    }

    /// <summary>
    /// Reads a program text held in a string
    /// </summary>
    public class plfile_load_string : plfile_load
    {
        public plfile_load_string(string s) : base(s) { }
    }

    /// <summary>
    /// Reads the rest of a stream through the crypt layer; closing it closes the stream.
    /// </summary>
    public class plfile_load_filter : plfile_load
    {
        private readonly plf_load_crypt crypt;

        public plfile_load_filter(plf_load_crypt Crypt) : base(Encoding.UTF8.GetString(Crypt.read()))
        {
            crypt = Crypt;
        }

        public override void Close()
        {
            base.Close();
            crypt.Close();
        }
    }

    public class plf_load_stream
    {
        private readonly Stream stream;

        public plf_load_stream(Stream s)
        {
            stream = s;
        }

        internal byte[] read()
        {
            MemoryStream rest = new MemoryStream();
            stream.CopyTo(rest);
            return rest.ToArray();
        }

        internal void Close()
        {
            stream.Close();
        }
    }
}
