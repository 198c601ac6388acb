/*
 * Holds the three values that identify a resource, namely category, id and object type; the only
 * constructor sets all three and the setters leave them changeable.
 */
using System.Windows;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Windows.Controls;
using Utils;

namespace Model
{
    public class ResourceIndexSimple
    {
        public ResourceIndexSimple(ResourceCategory category, string id, ResourceObjectType type)
        {
            Category = category;
            Id = id;
            this.ResourceObjectType = type;
        }
        public ResourceCategory Category { get; set; }
        public string Id { get; set; }
        public ResourceObjectType ResourceObjectType { get; set; }
    }
}
