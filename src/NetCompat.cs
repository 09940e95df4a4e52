using System.Text;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

namespace HQ
{
    /// <summary>
    /// The few newer framework members the code calls that net48 lacks, in their net48 form.
    /// </summary>
    public static class NetCompat
    {
        private static readonly ConditionalWeakTable<TextBox, string> sPlaceholders = new ConditionalWeakTable<TextBox, string>();

        extension(RandomNumberGenerator)
        {
            /// <summary>A random integer in [inFromInclusive, inToExclusive) from the cryptographic generator.</summary>
            public static int GetInt32(int inFromInclusive, int inToExclusive)
            {
                uint range = (uint)(inToExclusive - inFromInclusive);
                byte[] bytes = new byte[4];
                using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                {
                    // Draw again above the largest multiple of range, so every value is equally likely
                    uint limit = uint.MaxValue - uint.MaxValue % range;
                    uint value;
                    do
                    {
                        rng.GetBytes(bytes);
                        value = BitConverter.ToUInt32(bytes, 0);
                    } while (value >= limit);
                    return (int)(inFromInclusive + value % range);
                }
            }

            public static int GetInt32(int inToExclusive)
            {
                return RandomNumberGenerator.GetInt32(0, inToExclusive);
            }
        }

        extension(string inText)
        {
            /// <summary>Replaces every occurrence of inOld, found with inComparison; a null inNew removes them.</summary>
            public string Replace(string inOld, string inNew, StringComparison inComparison)
            {
                StringBuilder sb = new StringBuilder();
                int start = 0;
                int at;
                while ((at = inText.IndexOf(inOld, start, inComparison)) >= 0)
                {
                    sb.Append(inText, start, at - start).Append(inNew);
                    start = at + inOld.Length;
                }
                return sb.Append(inText, start, inText.Length - start).ToString();
            }
        }

        extension(TextBox inTextBox)
        {
            /// <summary>The hint text of newer Windows Forms; kept with the box (net48 has no cue banner to show it).</summary>
            public string PlaceholderText
            {
                get { return sPlaceholders.TryGetValue(inTextBox, out string text) ? text : string.Empty; }
                set { sPlaceholders.Remove(inTextBox); sPlaceholders.Add(inTextBox, value); }
            }
        }
    }
}
