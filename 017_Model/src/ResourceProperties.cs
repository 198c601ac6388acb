/*
 * Serializable set of platform classification lists for a resource, such as grade, subject, book,
 * region and directory. Each entry is a list, so one resource can carry several values.
 */
using System.Collections.Generic;

namespace Model
{
    [System.Serializable]
    public class ResourceProperties
    {
        /// <summary>
        /// Creates all sixteen lists up front, so callers such as the metadata converter can append
        /// to them or call FirstOrDefault without null checks. A setter can still replace a list
        /// with null.
        /// </summary>
        public ResourceProperties()
        {
            Grade = new List<string>();
            Subject = new List<string>();
            Volumn = new List<string>();
            Publisher = new List<string>();
            Book = new List<string>();
            Phase = new List<string>();
            Type = new List<MivetroResourceType>();
            Province = new List<string>();
            City = new List<string>();
            District = new List<string>();
            School = new List<string>();
            ResPackage = new List<string>();
            Unit = new List<string>();
            Course = new List<string>();
            BelongtoDirectroy = new List<string>();
            rrtlevel1 = new List<string>();
        }
        public List<string> Grade { get; set; }

        public List<string> Subject { get; set; }

        public List<string> Volumn { get; set; }

        public List<string> Publisher { get; set; }

        public List<string> Book { get; set; }

        public List<string> Phase { get; set; }

        /// <summary>
        /// Holds MivetroResourceType values; the converter stores both usage and resource type
        /// here, in that order.
        /// </summary>
        public List<MivetroResourceType> Type { get; set; }

        public List<string> Province { get; set; }

        public List<string> City { get; set; }

        public List<string> District { get; set; }

        public List<string> School { get; set; }

        public List<string> ResPackage { get; set; }

        public List<string> Unit { get; set; }

        public List<string> Course { get; set; }

        public List<string> BelongtoDirectroy { get; set; }

        /// <summary>
        /// A public field rather than a property, yet still serialized by XmlSerializer as a public
        /// member.
        /// </summary>
        public List<string> rrtlevel1;

    }
}
