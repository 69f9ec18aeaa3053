/*
 * Keeps three data lists as XML files in a per-user folder under local application data, so they
 * survive from one run to the next. Read fills the caller's existing list objects in the order
 * countries, tracks, skaters, each from its own file. A missing folder or file, or any error while
 * loading one file, leaves that list as it was and goes on to the next. Write replaces all three
 * files and Clear deletes them; both swallow every error.
 */
using System;
using System.IO;
using System.Xml.Linq;
using Speedskating.Data;

namespace ParticipantList
{
    class ListCache
    {
        /// <summary>
        /// Recomputed on every access by joining the local application data folder with a fixed
        /// subfolder name.
        /// </summary>
        private static string DirectoryPath
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "SSRC_ParticipantList");
            }
        }

        public const string SkaterListName = "skaters.xml";
        public const string TracksListName = "tracks.xml";
        public const string CountriesListName = "countries.xml";

        /// <summary>
        /// Read the cached lists from the user folder
        /// </summary>
        /// <param name="skaters">Skater list to be re-initialized</param>
        /// <param name="tracks">Track List to be re-initialized</param>
        /// <param name="countries">Country List to be re-initialized</param>
        public static void Read(SkaterList skaters, TrackList tracks, CountryList countries)
        {
            // Without the folder nothing is read and all three lists are left untouched.
            if (!Directory.Exists(ListCache.DirectoryPath))
            {
                return;  // No cache
            }

            string filepath = Path.Combine(ListCache.DirectoryPath, CountriesListName);

            if (File.Exists(filepath))
            {
                // Each file has its own try, so a failure loading countries still lets tracks and
                // skaters load.
                try
                {
                    using (FileStream stream = File.OpenRead(filepath))
                    {
                        XElement xml = XElement.Load(stream);
                        countries.FromXML(xml);
                        stream.Close();
                    }
                }
                catch
                {
                    // Don't care
                }
            }

            filepath = Path.Combine(ListCache.DirectoryPath, TracksListName);

            if (File.Exists(filepath))
            {
                try
                {
                    using (FileStream stream = File.OpenRead(filepath))
                    {
                        XElement xml = XElement.Load(stream);
                        tracks.FromXML(xml);
                        stream.Close();
                    }
                }
                catch
                {
                    // Don't care
                }
            }

            filepath = Path.Combine(ListCache.DirectoryPath, SkaterListName);

            if (File.Exists(filepath))
            {
                try
                {
                    using (FileStream stream = File.OpenRead(filepath))
                    {
                        XElement xml = XElement.Load(stream);
                        skaters.FromXML(xml);
                        stream.Close();
                    }
                }
                catch
                {
                    // Don't care
                }
            }
        }
        /// <summary>
        /// Write the lists to the user folder
        /// </summary>
        public static void Write(SkaterList skaters, TrackList tracks, CountryList countries)
        {
            // One try covers all three files, written in the order countries, tracks, skaters. An
            // error partway leaves the earlier files new and the later ones old, or missing if the
            // delete succeeded but the create failed.
            try
            {
                if (!Directory.Exists(ListCache.DirectoryPath))
                {
                    // The folder is created on the first write, which is why Read treats a missing
                    // folder as an empty cache.
                    Directory.CreateDirectory(ListCache.DirectoryPath);
                }
                string filepath = Path.Combine(ListCache.DirectoryPath, CountriesListName);
                if (File.Exists(filepath))
                {
                    File.Delete(filepath);
                }
                using (FileStream stream = File.Create(filepath))
                {
                    countries.ToXML().Save(stream);
                    stream.Close();
                }

                filepath = Path.Combine(ListCache.DirectoryPath, TracksListName);
                if (File.Exists(filepath))
                {
                    File.Delete(filepath);
                }
                using (FileStream stream = File.Create(filepath))
                {
                    tracks.ToXML().Save(stream);
                    stream.Close();
                }

                filepath = Path.Combine(ListCache.DirectoryPath, SkaterListName);
                if (File.Exists(filepath))
                {
                    File.Delete(filepath);
                }
                using (FileStream stream = File.Create(filepath))
                {
                    skaters.ToXML().Save(stream);
                    stream.Close();
                }
            }
            catch
            {
                // Don't care
            }
            return;
        }


        /// <summary>
        /// Clear the user folder
        /// </summary>
        public static void Clear()
        {
            // The directory is kept, so the next Write needs no CreateDirectory. A Read after
            // Clear finds the folder but no files and changes no list. An error stops the deletes
            // that follow it.
            try
            {

                // Remove files but not the directory
                string filepath = Path.Combine(ListCache.DirectoryPath, TracksListName);

                if (File.Exists(filepath))
                {
                    File.Delete(filepath);
                }

                filepath = Path.Combine(ListCache.DirectoryPath, CountriesListName);

                if (File.Exists(filepath))
                {
                    File.Delete(filepath);
                }


                filepath = Path.Combine(ListCache.DirectoryPath, SkaterListName);

                if (File.Exists(filepath))
                {
                    File.Delete(filepath);
                }
            }
            catch
            {
                // Don't care
            }
        }
  }
}
