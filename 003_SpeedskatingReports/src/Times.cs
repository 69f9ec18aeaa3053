using System;

using Data = Speedskating.Data;

namespace Speedskating.Reports
{
    public class Times
    {
        private const string NoTime = "NT";

        /// <summary>
        /// Normalises a typed time to "mm:ss.hh"; anything unparsable becomes "NT". Example:
        /// "1:7.5" is rejected (seconds need two digits after minutes), "75.5" becomes "01:15.50".
        /// </summary>
        public static string FormatXLSTime (string t)
        {
            if ((t == null) || (t.Trim().Equals ("")))
                return NoTime;

            // Chunk time into Min:Seconds.Decimal
            uint hundredths = 0, seconds = 0, minutes = 0;
            int currentChunk = 0;
            string[] chunks = t.Split (new char [] { ':', '.', ',' });

            // Accepts only "ss.hh" or "mm:ss.hh" forms; ':', '.' and ',' all split equally.
            if (chunks.Length > 3 || chunks.Length < 2)
                return NoTime;

            // For 3 parts (Minutes)
            if (chunks.Length == 3)
            {
                string chunk3 = chunks[currentChunk];
                if (chunk3.Equals (""))
                    return NoTime;

                // Check chunk validity
                foreach (char c in chunk3)
                    if (!char.IsDigit (c))
                        return NoTime;

                // Convert string to int
                minutes = UInt32.Parse (chunk3);
                // Minutes above 59 are rejected.
                if (minutes > 59)
                    return NoTime;

                currentChunk++;
            }

            // For 2 parts (Seconds)
            string chunk2 = chunks[currentChunk];

            // Check empty string
            if (chunk2.Equals (""))
                return NoTime;

            // Check chunk validity
            foreach (char c in chunk2)
                if (!char.IsDigit (c))
                    return NoTime;

            // Ensure length = 2 if not leading time section
            if (currentChunk > 0 && chunk2.Length != 2)
                return NoTime;

            // Convert string to int
            seconds = UInt32.Parse (chunk2);

            // Validate and correct (not leading time section)
            if (currentChunk > 0)
            {
                if (seconds > 59)
                    return NoTime;
            }
            else // (is leading time section)
            {
                // If ss > 99 -> error
                if (seconds > 99)
                    return NoTime;

                // If ss >= 60 -> add (Minutes)
                if (seconds >= 60)
                {
                    minutes++;
                    seconds -= 60;
                }
            }

            currentChunk++;

            // For 1 parts (1/100)
            string chunk1 = chunks[currentChunk];

            // Check chunk validity
            foreach (char c in chunk1)
                if (!char.IsDigit (c))
                    return NoTime;

            // Check length (max = 2 accuracy)
            if (chunk1.Length < 1 || chunk1.Length > 3)
                return NoTime;

            // Correct chunk validity
            if (chunk1.Length == 1)
                chunk1 += "0";
            else if (chunk1.Length == 3)
                chunk1 = chunk1.Substring (0, 2);

            // Convert chunk->int
            hundredths = UInt32.Parse (chunk1);

            // Every part is zero-padded to two digits, which makes the result sort correctly as
            // text.
            return ((minutes <= 9 ? "0" + minutes.ToString () : minutes.ToString ()) +
                    ":" +
                    (seconds <= 9 ? "0" + seconds.ToString () : seconds.ToString ()) +
                    "." +
                    (hundredths <= 9 ? "0" + hundredths.ToString () : hundredths.ToString ()));
        }

    }
}
