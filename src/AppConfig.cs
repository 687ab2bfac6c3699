/*
 * Plain mutable settings record; nothing here reads, writes or validates these values.
 */
using System;

namespace AutoUpdater
{
    public class AppConfig
    {
        public string LastUrl { get; set; }
        public string LastUrl2 { get; set; }
        public string DownloadPath { get; set; }
        public string ExtractPath { get; set; }
        /// <summary>
        /// Stays DateTime.MinValue until set.
        /// </summary>
        public DateTime LastSaveTime { get; set; }
    }
}
