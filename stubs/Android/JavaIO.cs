// Stand-in of the Android platform (Java.IO) for running the app here: readers over .NET streams.
using System;
using System.IO;

namespace Java.IO
{
    public abstract class Reader : IDisposable
    {
        internal TextReader Text;

        public void Close() => Text.Dispose();

        public void Dispose() => Close();
    }

    public class InputStreamReader : Reader
    {
        public InputStreamReader(Stream stream)
        {
            Text = new StreamReader(stream);
        }
    }

    public class BufferedReader : Reader
    {
        public BufferedReader(Reader reader)
        {
            Text = reader.Text;
        }

        public string ReadLine() => Text.ReadLine();
    }
}
