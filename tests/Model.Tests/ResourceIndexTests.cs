/*
 * Checks ResourceIndex's own rules. AutoFixInfor derives type and usage from the file extension,
 * and MakeResourceFile builds a file name from the title. ResourceConverter must round-trip an
 * index through the gateway's metadata form, keeping type, usage and directories.
 */
using Model;
using Xunit;

namespace Model.Tests
{
    public class ResourceIndexTests
    {
        [Fact]
        public void AutoFixInforTakesTypeAndUsageFromTheFileExtension()
        {
            // The upper-case .MP3 still maps to Audio, so the extension is matched without regard
            // to case.
            var index = new ResourceIndex { ResourceFile = @"res\Unit 1 Song.MP3" };

            index.AutoFixInfor();

            Assert.Equal(ResourceType.Audio, index.ResourceType);
            Assert.Equal(ResourceUsage.TeachMaterial, index.Usage);
        }

        [Fact]
        public void PackagesAndIsoFilesFollowTheirOwnRules()
        {
            // A .card file becomes a package with card-package usage.
            var package = new ResourceIndex { ResourceFile = "lesson.card" };
            package.AutoFixInfor();
            Assert.Equal(ResourceType.Package, package.ResourceType);
            Assert.Equal(ResourceUsage.CardPackage, package.Usage);

            // An .iso is a card unless its type is already Zip; a Zip .iso gets no usage.
            var card = new ResourceIndex { ResourceFile = "disc.iso" };
            card.AutoFixInfor();
            Assert.Equal(ResourceUsage.Card, card.Usage);

            var zip = new ResourceIndex { ResourceFile = "disc.iso", ResourceType = ResourceType.Zip };
            zip.AutoFixInfor();
            Assert.Equal(ResourceUsage.Undefined, zip.Usage);
        }

        [Fact]
        public void ResourceFileNamedByATitleWithABackslashStaysInTheTargetFolder()
        {
            // The backslash in the title is dropped rather than read as a folder separator, so the
            // file lands as "Unit 12 Song.mp3" in res.
            var index = new ResourceIndex { Title = @"Unit 1\2 Song", Usage = ResourceUsage.TeachMaterial };

            index.MakeResourceFile("res", ".mp3");

            Assert.Equal(System.IO.Path.Combine("res", "Unit 12 Song.mp3"), index.ResourceFile);
        }

        [Fact]
        public void TypeAndUsageSurviveTheGatewayMetadata()
        {
            // A teaching material's usage kind (Media) is also the kind of Rec_Material.
            var index = new ResourceIndex { ID = "r1", ResourceType = ResourceType.Video, Usage = ResourceUsage.TeachMaterial };

            var back = ResourceConverter.ResourceMetaDataToResourceIndex(ResourceConverter.ResourceIndexToResourceMetaData(index));

            Assert.Equal(ResourceType.Video, back.ResourceType);
            Assert.Equal(ResourceUsage.TeachMaterial, back.Usage);
        }

        [Fact]
        public void DirectoriesSurviveTheGatewayMetadata()
        {
            // The comma-separated directory list "3,7" must come back as the same string.
            var index = new ResourceIndex { ID = "r2", BelongToDirectory = "3,7", ResourceType = ResourceType.Video, Usage = ResourceUsage.TeachMaterial };

            var back = ResourceConverter.ResourceMetaDataToResourceIndex(ResourceConverter.ResourceIndexToResourceMetaData(index));

            Assert.Equal("3,7", back.BelongToDirectory);
        }
    }
}
