// Stand-in for the results server's XML API (not the real server): answers country_list.php,
// track_list.php, skater_list.php and best_times.php on 127.0.0.1, computed from its data file,
// which it reads again for every request.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace SsrcApi
{
    public class Server
    {
        private const string TimeFormat = "yyyy-MM-dd HH:mm:ss";
        private const string DateFormat = "yyyy-MM-dd";

        /// <summary>
        /// Result distances in metres, at the index of their distance number.
        /// </summary>
        private static readonly int[] Distances = { 0, 500, 1000, 1500, 3000, 5000, 10000 };

        private readonly HttpListener listener = new HttpListener();
        private readonly string dataPath;

        public Server(int port, string dataPath)
        {
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            this.dataPath = dataPath;
        }

        public void Start()
        {
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return; // stopped
                }
                ThreadPool.QueueUserWorkItem(c => Answer((HttpListenerContext)c), context);
            }
        }

        private void Answer(HttpListenerContext context)
        {
            NameValueCollection query = context.Request.QueryString;
            XElement reply = null;
            try
            {
                XElement data = XElement.Load(dataPath);
                switch (Path.GetFileName(context.Request.Url.AbsolutePath))
                {
                    case "country_list.php": reply = List(data, "countries", "country", query); break;
                    case "track_list.php": reply = List(data, "tracks", "track", query); break;
                    case "skater_list.php": reply = List(data, "skaters", "skater", query); break;
                    case "best_times.php": reply = BestTimes(data, query); break;
                }
            }
            catch (Exception e)
            {
                context.Response.StatusCode = 400;
                Write(context.Response, Encoding.UTF8.GetBytes(e.Message));
                return;
            }

            if (reply == null)
            {
                context.Response.StatusCode = 404;
                context.Response.Close();
                return;
            }
            context.Response.ContentType = "text/xml; charset=utf-8";
            Write(context.Response, Encoding.UTF8.GetBytes(reply.ToString(SaveOptions.DisableFormatting)));
        }

        private static void Write(HttpListenerResponse response, byte[] body)
        {
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.Close();
        }

        /// <summary>
        /// The entries of one kind, each attribute but "changed" as an element. lastid gives the
        /// entries with a higher id, lastupdated those changed after it, both together either.
        /// </summary>
        private static XElement List(XElement data, string rootName, string entryName, NameValueCollection query)
        {
            List<XElement> entries = data.Elements(entryName).ToList();
            string lastId = query["lastid"];
            string lastUpdated = query["lastupdated"];
            uint afterId = lastId != null ? uint.Parse(lastId) : 0;
            DateTime afterTime = lastUpdated != null ? ParseTime(lastUpdated.Trim('"')) : DateTime.MinValue;

            XElement root = new XElement(rootName,
                new XAttribute("lastupdated", entries.Count > 0 ? entries.Max(e => ParseTime((string)e.Attribute("changed"))).ToString(TimeFormat, CultureInfo.InvariantCulture) : ""),
                new XAttribute("lastid", entries.Count > 0 ? entries.Max(e => (uint)e.Attribute("id")) : 0));

            foreach (XElement entry in entries)
            {
                bool wanted = (lastId == null && lastUpdated == null) ||
                    (lastId != null && (uint)entry.Attribute("id") > afterId) ||
                    (lastUpdated != null && ParseTime((string)entry.Attribute("changed")) > afterTime);
                if (wanted)
                    root.Add(new XElement(entryName,
                        entry.Attributes().Where(a => a.Name != "changed").Select(a => new XElement(a.Name, a.Value))));
            }
            return root;
        }

        /// <summary>
        /// Per distance, the skater's fastest result raced from start to end, ISU events only with
        /// filter=1.
        /// </summary>
        private static XElement BestTimes(XElement data, NameValueCollection query)
        {
            uint skater = uint.Parse(query["skater"]);
            DateTime start = ParseDate(query["start"].Trim('"'));
            DateTime end = ParseDate(query["end"].Trim('"'));
            bool isuOnly = query["filter"] == "1";

            var best =
                from r in data.Elements("result")
                let date = ParseDate((string)r.Attribute("date"))
                where (uint)r.Attribute("skater") == skater && date >= start && date <= end &&
                      (!isuOnly || (string)r.Attribute("isu") == "1")
                group r by Array.IndexOf(Distances, (int)r.Attribute("distance")) into d
                orderby d.Key
                select new { Distance = d.Key, Result = d.OrderBy(r => Seconds((string)r.Attribute("time"))).First() };

            XElement root = new XElement("besttimes", new XAttribute("skaterid", skater));
            foreach (var b in best)
                root.Add(new XElement("result",
                    new XElement("distance", b.Distance),
                    new XElement("time", (string)b.Result.Attribute("time")),
                    new XElement("date", (string)b.Result.Attribute("date")),
                    new XElement("track", (string)b.Result.Attribute("track")),
                    new XElement("name", (string)b.Result.Attribute("competition"))));
            return root;
        }

        /// <summary>
        /// "1:15.20" gives 75.20 and "59.80" gives 59.80.
        /// </summary>
        private static decimal Seconds(string time)
        {
            decimal seconds = 0;
            foreach (string part in time.Split(':'))
                seconds = seconds * 60 + decimal.Parse(part, CultureInfo.InvariantCulture);
            return seconds;
        }

        private static DateTime ParseTime(string s)
        {
            return DateTime.ParseExact(s, TimeFormat, CultureInfo.InvariantCulture);
        }

        private static DateTime ParseDate(string s)
        {
            return DateTime.ParseExact(s, DateFormat, CultureInfo.InvariantCulture);
        }
    }
}
