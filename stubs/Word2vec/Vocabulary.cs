// Stand-in for the Word2vec.Tools package: Word2vec.Tools.Vocabulary, the words of a word2vec model with their vectors.
using System.Collections.Generic;

namespace Word2vec.Tools
{
    /// <summary>
    /// The words of a word2vec model, each with its vector, as a reader loaded them.
    /// </summary>
    public class Vocabulary
    {
        private readonly Dictionary<string, float[]> words;

        internal Vocabulary(Dictionary<string, float[]> words, int vectorDimensionsCount)
        {
            this.words = words;
            VectorDimensionsCount = vectorDimensionsCount;
        }

        internal int VectorDimensionsCount { get; }
    }
}
