/*
 * One resource source entry from the config XML; GetResourceConfig may make its CacheDb an
 * absolute path.
 */
using System;

namespace ResourceIO
{
    [Serializable]
    public class ThirdPartResourceConfigItem
    {
        public ThirdPartResourceConfigItem()
        {
        }

        public string Id { get; set; }
        public string Name { get; set; }
        public string Location { get; set; }
        public string CacheDb { get; set; }
        public bool EnableCache { get; set; }
    }
}
