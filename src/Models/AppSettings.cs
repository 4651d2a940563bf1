/*
 * Holds two string settings, a REST URL and a version, both starting empty.
 */
using System;

namespace Models
{
    public class AppSettings
    {
        public string RESTUrl { get; set; } = string.Empty;
        public string Version { get; set; } = string.Empty;
    }
}
