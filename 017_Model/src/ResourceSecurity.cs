/*
 * Holds a single Share flag, false until set.
 */
using System;

namespace Model
{
    [Serializable]
    public class ResourceSecurity
    {
        public ResourceSecurity() { }

        public Boolean Share { get; set; }
    }
}
