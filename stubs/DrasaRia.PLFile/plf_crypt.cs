// Replaces the DrasaRia.PLFile library: the crypt layer of the program file format.
namespace DrasaRia.PLFile
{
    /// <summary>
    /// Encodes the bytes after the file header, so that the program text is not stored in clear.
    /// </summary>
    public class plf_save_crypt
    {
        private readonly plf_save_stream stream;

        public plf_save_crypt(plf_save_stream s)
        {
            stream = s;
        }

        internal void write(byte[] data)
        {
            stream.write(transform(data));
        }

        internal void Close()
        {
            stream.Close();
        }

        /// <summary>
        /// Each byte is combined with the next value of a running key; doing it twice gives the
        /// bytes back.
        /// </summary>
        internal static byte[] transform(byte[] data)
        {
            byte[] result = new byte[data.Length];
            byte key = 0xA7;
            for (int i = 0; i < data.Length; i++)
            {
                result[i] = (byte)(data[i] ^ key);
                key = (byte)(key * 33 + 1);
            }
            return result;
        }
    }

    /// <summary>
    /// Decodes what plf_save_crypt encoded
    /// </summary>
    public class plf_load_crypt
    {
        private readonly plf_load_stream stream;

        public plf_load_crypt(plf_load_stream s)
        {
            stream = s;
        }

        internal byte[] read()
        {
            return plf_save_crypt.transform(stream.read());
        }

        internal void Close()
        {
            stream.Close();
        }
    }
}
