using System;
using System.Reflection;
using System.Runtime.Serialization;
using Model;
using Xunit;

namespace NewResourceThumbnail.Tests
{
    public class CatalogueViewQueryTests
    {
        // A unit's resources are asked of the gateway by usage, each turned into the gateway's type
        // through ResourceTypeMap.ReourcesUsageMap; a usage that the map lacks makes the query throw
        // and the view shows an empty unit.
        [Fact]
        public void Unit_queries_of_the_catalogue_views_ask_usages_the_gateway_maps()
        {
            Assembly views = typeof(ResourceItem).Assembly;
            foreach (string name in new[] { "SchoolView", "ViewModel.RegionView", "ViewModel.ProvinceView", "ViewModel.PresetResourcesView" })
            {
                Type type = views.GetType("NewResourceThumbnail." + name, true);
                object view = FormatterServices.GetUninitializedObject(type);
                foreach (ResourceItemFilter filter in new[] { ResourceItemFilter.All, ResourceItemFilter.Courseware, ResourceItemFilter.Material, ResourceItemFilter.CardPackage })
                {
                    type.GetProperty("Filter").SetValue(view, filter);
                    var paras = (ResourceQueryParams)type.GetMethod("GetQueryParas", BindingFlags.Instance | BindingFlags.NonPublic, null, Type.EmptyTypes, null).Invoke(view, null);
                    Assert.NotEmpty(paras.Usages);
                    Assert.All(paras.Usages, usage => Assert.True(ResourceTypeMap.ReourcesUsageMap.ContainsKey(usage), name + " " + filter + ": " + usage));
                }
            }
        }
    }
}
