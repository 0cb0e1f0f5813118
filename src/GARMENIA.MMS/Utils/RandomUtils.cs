/*
 * Random numbers and uppercase strings drawn from one shared Random instance, which the
 * parameterless overloads use and which callers may replace.
 */
using System;
using System.Linq;
using System.Text;

namespace GARMENIA.MMS.Utils
{
    public static class RandomUtils
    {
        public static Random RandomObject { get; set; }

        static RandomUtils()
        {
            RandomObject = new Random();
        }

        public static int RandomNumber(int min, int max)
        {
            return RandomNumber(RandomObject, min, max);
        }

        public static int RandomNumber(Random random, int min, int max)
        {
            // min is inclusive and max is exclusive, as in Random.Next.
            return random.Next(min, max);
        }

        public static string RandomString(int size)
        {
            return RandomString(RandomObject, size);
        }

        public static string RandomString(Random random, int size)
        {
            StringBuilder builder = new StringBuilder();
            char ch;
            for (int i = 0; i < size; i++)
            {
                // NextDouble lies in [0,1), so scaling by 26 and flooring gives 0 to 25, and
                // adding 65 gives codes A to Z; for example, 0.5 gives 13 + 65 = 78, which is N.
                ch = Convert.ToChar(Convert.ToInt32(Math.Floor((26 * random.NextDouble()) + 65)));
                builder.Append(ch);
            }
            return builder.ToString();
        }
    }
}
