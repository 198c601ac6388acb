/*
 * A serializable card package: a ResourceIndex whose Usage is CardPackage, plus a list of
 * ResourceObjects. GetResourcePackage20 clones the package with Utils.ObjectCopier, then replaces
 * the clone's index and each list entry with their "20" conversions.
 */
using System;
using System.Collections.Generic;

namespace Model
{
    [Serializable]
    public class ResourcePackage : ResourceBase
    {
        public ResourcePackage()
        {
            // The constructor sets the index and an empty list, so both are non-null until a
            // caller replaces them.
            this.IndexInfo = new ResourceIndex();
            this.IndexInfo.Usage = ResourceUsage.CardPackage;
            this.Resources = new List<ResourceObject>();
        }

        public List<ResourceObject> Resources { get; set; }
        

        public ResourcePackage GetResourcePackage20()
        {
            ResourcePackage resPackage = Utils.ObjectCopier.Clone(this);
            resPackage.IndexInfo = resPackage.IndexInfo.GetResourceIndex20();

            // Uses an index loop because entries are replaced in place, which a foreach could not
            // do. A null Resources list would throw here.
            for (int i = 0; i < resPackage.Resources.Count; i++)
            {
                ResourceObject resource = resPackage.Resources[i];
                resPackage.Resources[i] = resource.GetResourceObject20();
            }

            return resPackage;
        }
    }
}
