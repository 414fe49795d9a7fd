using System.IO;

namespace App.Menus
{
    /// <summary>Reads the program's embedded assemblies, which are stored with each byte XOR-ed with a key.</summary>
    internal static class StreamHelper
    {
        internal static byte[] ReadResource(long key, Stream stream)
        {
            byte[] data = new byte[stream.Length];
            int read = 0;
            while (read < data.Length)
                read += stream.Read(data, read, data.Length - read);
            for (int i = 0; i < data.Length; i++)
                data[i] ^= (byte)key;
            return data;
        }
    }
}
