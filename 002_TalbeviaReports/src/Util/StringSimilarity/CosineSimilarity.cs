using System;
using System.Collections.Generic;
using System.Linq;

namespace Talbevia.Reports.Util.StringSimilarity
{
    /// <summary>
    /// Cosine similarity of the two texts' profiles of character shingles (overlapping runs of
    /// ShingleLength characters, counted): 1 for equal texts, 0 for texts sharing no shingle.
    /// A text shorter than a shingle is profiled by shingles as long as the shorter text, so a
    /// value typed one character at a time can already be ranked.
    /// </summary>
    public class CosineSimilarity : IGetStringSimilarity
    {
        private const int ShingleLength = 2;

        public double GetSimilarity(string firstText, string secondText)
        {
            firstText ??= string.Empty;
            secondText ??= string.Empty;

            if (firstText == secondText)
            {
                return 1;
            }

            var shingleLength = Math.Min(ShingleLength, Math.Min(firstText.Length, secondText.Length));
            if (shingleLength == 0)
            {
                return 0;
            }

            var firstProfile = GetProfile(firstText, shingleLength);
            var secondProfile = GetProfile(secondText, shingleLength);

            double dotProduct = firstProfile
                .Where(shingle => secondProfile.ContainsKey(shingle.Key))
                .Sum(shingle => (double)shingle.Value * secondProfile[shingle.Key]);

            return dotProduct / (Norm(firstProfile) * Norm(secondProfile));
        }

        private static Dictionary<string, int> GetProfile(string text, int shingleLength)
        {
            var profile = new Dictionary<string, int>();
            for (var i = 0; i + shingleLength <= text.Length; i++)
            {
                var shingle = text.Substring(i, shingleLength);
                profile.TryGetValue(shingle, out var count);
                profile[shingle] = count + 1;
            }

            return profile;
        }

        private static double Norm(Dictionary<string, int> profile)
            => Math.Sqrt(profile.Values.Sum(count => (double)count * count));
    }
}
