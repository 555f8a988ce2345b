// Stand-in for the Word2vec.Tools package: Word2vec.Tools.Word2VecBinaryReader.Read, which loads a model in the binary
// format of the word2vec tool.
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Word2vec.Tools
{
    /// <summary>
    /// Reads a word2vec model in the tool's binary format: the header line "words dimensions", then each word
    /// followed by a space and its vector as little-endian 32-bit floats.
    /// </summary>
    public class Word2VecBinaryReader
    {
        public Vocabulary Read(string path)
        {
            using (var stream = new BufferedStream(File.OpenRead(path)))
            {
                string[] header = ReadToken(stream, '\n').Trim().Split(' ');
                int wordsCount = int.Parse(header[0]);
                int vectorDimensionsCount = int.Parse(header[1]);
                var words = new Dictionary<string, float[]>(wordsCount);
                var buffer = new byte[vectorDimensionsCount * sizeof(float)];
                for (int i = 0; i < wordsCount; i++)
                {
                    string word = ReadToken(stream, ' ').TrimStart('\n');
                    stream.ReadExactly(buffer, 0, buffer.Length);
                    var vector = new float[vectorDimensionsCount];
                    for (int j = 0; j < vectorDimensionsCount; j++)
                    {
                        vector[j] = System.BitConverter.ToSingle(buffer, j * sizeof(float));
                    }
                    words[word] = vector;
                }
                return new Vocabulary(words, vectorDimensionsCount);
            }
        }

        private static string ReadToken(Stream stream, char end)
        {
            var bytes = new List<byte>();
            int b;
            while ((b = stream.ReadByte()) != -1 && b != end)
            {
                bytes.Add((byte)b);
            }
            return Encoding.UTF8.GetString(bytes.ToArray());
        }
    }
}
