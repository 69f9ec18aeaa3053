/*
 * Captures the local time once, at construction, as a formatted date followed by two spaces and
 * zero-padded hours and minutes, such as 09:05.
 */
using System;

namespace Speedskating.Reports
{
    public class GenerationTime
    {
        public string Value { get; private set; }

        public GenerationTime ()
        {
            DateTime now = DateTime.Now;

            Value = Data.Speedskating.FormatDate (now, false) + "  " + string.Format ("{0:D2}:{1:D2}", now.Hour, now.Minute);
        }

        public override string ToString ()
        {
 	        return Value;
        }
    }
}
