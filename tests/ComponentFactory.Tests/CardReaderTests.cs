/*
 * Builds real card packages in a temp folder and reads them back through CardReader. Each NewCard
 * call writes an index.xml holding one extend info plus the named files, packs the folder with
 * DokanFile into a .card, and records the package so that Dispose can unmount it before deleting
 * the folder. Tests that expect file paths mount the same package with
 * MountedResourceItem.MountFile and build their expected paths from its MountToPath.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ComponentFactory;
using DokanLib;
using Model;
using Xunit;

namespace ComponentFactory.Tests
{
    /// <summary>
    /// CardReader reads card packages without WPF, although its assembly references it.
    /// </summary>
    public class CardReaderTests : IDisposable
    {
        /// <summary>
        /// The folder is unique to each instance, and xUnit creates a new instance for each test.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "cardreader_" + Guid.NewGuid().ToString("N"));
        private readonly List<string> cards = new List<string>();

        public CardReaderTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            // Unmounts each package that NewCard made, before the recursive delete of the folder
            // that holds them.
            cards.ForEach(MountedResourceItem.UnmountFile);
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// A card package: index.xml for a card of the given class with one extend info, plus
        /// the given files, zipped as DokanFile does.
        /// </summary>
        private string NewCard(string cardClass, ExtendInfoType type, KeyProperty key, string value, params string[] files)
        {
            string folder = Path.Combine(dir, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            ResourceObject card = new ResourceObject { IndexInfo = new ResourceIndex { ID = "id1", Code = "C1", AdvancedCardClass = cardClass } };
            card.ExtendInfo = new List<ResourceExtendInfo> { new ResourceExtendInfo { ExtendInfoType = type, Properties = new List<ExtendProperty> { new ExtendProperty { Key = key, Value = value } } } };
            // The index is written as UTF-16 (Encoding.Unicode).
            File.WriteAllText(Path.Combine(folder, "index.xml"), Utils.SerializeUtil.SerializeToXML(card), System.Text.Encoding.Unicode);
            // files holds name/content pairs: ("words.xml", "<Words>…") writes one file, so the
            // count must be even.
            for (int i = 0; i < files.Length; i += 2)
                File.WriteAllText(Path.Combine(folder, files[i]), files[i + 1]);
            // The .card is placed beside its source folder, named after it.
            string cardFile = folder + ".card";
            new DokanFile(cardFile, folder, true).Save(string.Empty, string.Empty);
            cards.Add(cardFile);
            return cardFile;
        }

        [Fact]
        public void ReadsTheWordListOfAnEnglishWordCard()
        {
            // The stored path "D:/old/words.xml" does not exist. The expected list shows that the
            // reader finds words.xml inside the card, and that a Word nested in a Group is
            // flattened in document order.
            string card = NewCard("AdvancedCard.WordEval.WordEvalCard", ExtendInfoType.SpeakEvaluation, KeyProperty.WordEvalResource,
                "D:/old/words.xml", "words.xml", "<Words><Word>apple</Word><Group><Word>pear</Word></Group></Words>");

            Assert.Equal(new[] { "apple", "pear" }, CardReader.GetCardContentFromFile(card) as List<string>);
        }

        [Fact]
        public void ChineseWordCardGivesItsFirstWordAndUnknownClassesGiveNull()
        {
            string card = NewCard("AdvancedCard.CnWordEvalCard.CnWordEvalCard", ExtendInfoType.SpeakEvaluation, KeyProperty.WordEvalResource,
                "words.xml", "words.xml", "<Words><Word>山水</Word><Word>日月</Word></Words>");
            // Only the first Word is returned, as a string rather than a list.
            Assert.Equal("山水", CardReader.GetCardContentFromFile(card));

            Assert.True(CardReader.IsClassNameEqual("AdvancedCard.Poem.PoemCard", ResAbbr.POEM));
            Assert.False(CardReader.IsClassNameEqual("Other.Card", ResAbbr.POEM));
            ResourceObject other = new ResourceObject { IndexInfo = new ResourceIndex { AdvancedCardClass = "Other.Card" } };
            // A card of an unrecognised class gives null.
            Assert.Null(CardReader.GetResContent(other));
        }

        [Fact]
        public void ACardWithNoClassAndNoExtendInfoGivesAnEmptyString()
        {
            // With neither a class nor extend info, the result is an empty string, not null.
            Assert.Equal(string.Empty, CardReader.GetResContent(new ResourceObject()));
        }

        [Fact]
        public void ImitationCardGivesTextAndAudioPairsInTheCardFolder()
        {
            // Three areas. The first has bold markup and an absolute audio path. The second has
            // empty text, a note and a relative audio path. The third has text but no audio. The
            // expected pairs show the markup stripped, the note used when the text is empty, and
            // the area without audio dropped.
            const string xaml = "<Canvas xmlns:ti=\"clr-namespace:ResourceElementCtl;assembly=ResourceElementCtl\" xmlns:ctl=\"clr-namespace:ResourceElementCtl.Interface;assembly=ResourceElementCtl\" xmlns:s=\"clr-namespace:System;assembly=mscorlib\">"
                + "<ti:AreaControl><ti:AreaControl.TextDataCollection><s:String>&lt;b&gt;Hello&lt;/b&gt;</s:String></ti:AreaControl.TextDataCollection>"
                + "<ti:AreaControl.FirstLanguageAudioInfoCollection><ctl:AudioInfo FilePath=\"E:/old/a1.wav\" /></ti:AreaControl.FirstLanguageAudioInfoCollection></ti:AreaControl>"
                + "<ti:AreaControl><ti:AreaControl.TextDataCollection><s:String></s:String></ti:AreaControl.TextDataCollection>"
                + "<ti:AreaControl.NoteDataCollection><s:String>Note</s:String></ti:AreaControl.NoteDataCollection>"
                + "<ti:AreaControl.FirstLanguageAudioInfoCollection><ctl:AudioInfo FilePath=\"a2.wav\" /></ti:AreaControl.FirstLanguageAudioInfoCollection></ti:AreaControl>"
                + "<ti:AreaControl><ti:AreaControl.TextDataCollection><s:String>silent</s:String></ti:AreaControl.TextDataCollection>"
                + "<ti:AreaControl.FirstLanguageAudioInfoCollection /></ti:AreaControl></Canvas>";
            // The class is empty, so only the ImatationRead extend info can select how this card
            // is read.
            string card = NewCard("", ExtendInfoType.ImatationRead, KeyProperty.Language, "cn", "C1.xaml", xaml);

            var pairs = (List<KeyValuePair<string, string>>)CardReader.GetCardContentFromFile(card);

            string folder = MountedResourceItem.MountFile(card).MountToPath;
            Assert.Equal(new[] { "Hello", "Note" }, pairs.Select(p => p.Key));
            // Both the absolute "E:/old/a1.wav" and the relative "a2.wav" are expected by file
            // name inside the mount folder.
            Assert.Equal(new[] { Path.Combine(folder, "a1.wav"), Path.Combine(folder, "a2.wav") }, pairs.Select(p => p.Value));
        }

        [Fact]
        public void GalleryAndDialogueCardsGiveTheirFileInTheCardFolder()
        {
            string gallery = NewCard("AdvancedCard.Multimedia.GalleryControl", ExtendInfoType.Gallery, KeyProperty.GalleryResource, "D:/old/g.xml", "g.xml", "<Gallery/>");
            // The stale "D:/old/g.xml" value is expected to resolve to g.xml inside the mounted
            // card.
            Assert.Equal(Path.Combine(MountedResourceItem.MountFile(gallery).MountToPath, "g.xml"), CardReader.GetCardContentFromFile(gallery));

            string dialogue = NewCard("SituationalDialogue", ExtendInfoType.SituationalDialogue, KeyProperty.Language, "cn", "C1.xaml", "<Canvas/>");
            // A dialogue card gives the path of its C1.xaml, the file named after the card's Code.
            Assert.Equal(Path.Combine(MountedResourceItem.MountFile(dialogue).MountToPath, "C1.xaml"), CardReader.GetCardContentFromFile(dialogue));
        }
    }
}
