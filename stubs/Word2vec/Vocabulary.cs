// Stand-in for the Word2vec.Tools package: Word2vec.Tools.Vocabulary, the words of a word2vec model with their vectors.
using System;
using System.Collections.Generic;
using System.Linq;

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

        /// <summary>
        /// The count words nearest to the word (by the cosine of their vectors), nearest first.
        /// </summary>
        public string[] Distance(string word, int count)
        {
            float[] vector = words[word];
            return words.Where(w => w.Key != word).OrderByDescending(w => Cosine(vector, w.Value)).Take(count).Select(w => w.Key).ToArray();
        }

        private static double Cosine(float[] a, float[] b)
        {
            double dot = 0, na = 0, nb = 0;
            for (int i = 0; i < a.Length; i++)
            {
                dot += a[i] * b[i];
                na += a[i] * a[i];
                nb += b[i] * b[i];
            }
            return na == 0 || nb == 0 ? 0 : dot / Math.Sqrt(na * nb);
        }
    }
}
