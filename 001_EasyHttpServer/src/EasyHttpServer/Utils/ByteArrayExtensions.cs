using System.Collections.Generic;

namespace EasyHttpServer.Utils
{
    public static class ByteArrayExtensions
    {
        /// <summary>
        /// Every position, in order, where candidate starts in self at or after startIndex; an
        /// empty array when there is none.
        /// </summary>
        public static int[] Locate(this byte[] self, byte[] candidate, int startIndex = 0)
        {
            List<int> positions = new List<int>();
            for (int i = startIndex; i <= self.Length - candidate.Length; i++)
            {
                int j = 0;
                while (j < candidate.Length && self[i + j] == candidate[j])
                    j++;
                if (j == candidate.Length)
                    positions.Add(i);
            }
            return positions.ToArray();
        }
    }
}
