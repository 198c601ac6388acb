/*
 * Maps short card-type keys to plugin assemblies in the AdvancedCard folder under the install
 * path, and creates card objects from them by reflection. The one shared AdvancedCardCreator holds
 * a table. Each entry pairs a DLL path and a fully qualified type name with the assembly once it
 * has been loaded. NewCard looks up the key, loads the DLL on first use and asks it for a new
 * instance of the type. Callers get back a plain object and must cast it themselves.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using Model;

namespace ComponentFactory
{
    /// <summary>
    /// Mutable three-item holder. Unlike System.Tuple its items have setters, which lets
    /// AdvancedCardCreator store a loaded assembly into an entry after the table is built.
    /// </summary>
    [Serializable]
    public class EditableTuple<T1, T2,T3>
    {
        public EditableTuple() { }

        public EditableTuple(T1 item1, T2 item2,T3 item3)
        {
            this.Item1 = item1;
            this.Item2 = item2;
            this.Item3 = item3;
        }

        public T1 Item1 { get; set; }
        public T2 Item2 { get; set; }
        public T3 Item3 { get; set; }
    }

    public class AdvancedCardCreator
    {
        /// <summary>
        /// Key is the card-type abbreviation. Item1 is the DLL path, Item2 the assembly (null until
        /// first loaded) and Item3 the type name to instantiate. Entries are objects, so setting
        /// Item2 on a looked-up entry updates the table itself.
        /// </summary>
        private System.Collections.Generic.IDictionary<string, EditableTuple<string,Assembly,string>> assemblys;
        private string pluginDir;

        private static AdvancedCardCreator instance = null;

        public AdvancedCardCreator()
        {
            // Every DLL path below is rooted here, e.g.
            // InstallPath\AdvancedCard\AdvancedCard.Poem.dll.
            pluginDir = Path.Combine(Model.DirectoryStructure.InstallPath, "AdvancedCard");
            assemblys = new Dictionary<string, EditableTuple<string,Assembly,string>>();
            // Apart from the song entry, these keys are the same abbreviations that CardReader
            // maps card class names to. A class name resolved there can therefore be passed to
            // NewCard.
            assemblys.Add("situ", new EditableTuple<string,Assembly,string>(Path.Combine(pluginDir, "AdvancedCard.SituDlg.dll"), null, "AdvancedCard.SituDlg.SituDlgControl"));
            assemblys.Add("gallery", new EditableTuple<string, Assembly, string>(Path.Combine(pluginDir, "AdvancedCard.Multimedia.dll"), null, "AdvancedCard.Multimedia.CustomControl.GalleryPreview"));
            assemblys.Add("en_word", new EditableTuple<string, Assembly, string>(Path.Combine(pluginDir, "AdvancedCard.WordEval.dll"), null, "AdvancedCard.WordEval.WordEvalCard"));
            assemblys.Add("cn_word", new EditableTuple<string, Assembly, string>(Path.Combine(pluginDir, @"AdvancedCard.CnWordEval.dll"), null, "AdvancedCard.CnWordEval.CnWordEvalCard"));
            assemblys.Add("immitate", new EditableTuple<string, Assembly, string>(Path.Combine(pluginDir, "AdvancedCard.ImitateRead.dll"), null, "AdvancedCard.ImitateRead.ImitateReadCard"));
            assemblys.Add("poem", new EditableTuple<string, Assembly, string>(Path.Combine(pluginDir, "AdvancedCard.Poem.dll"), null, "AdvancedCard.Poem.PoemCard"));
            assemblys.Add("classtest", new EditableTuple<string, Assembly, string>(Path.Combine(pluginDir, "AdvancedCard.ClassTest.dll"), null, "AdvancedCard.ClassTest.ClassTestCardContainer"));
            // The song card is known to the code only by its AdvancedCardType name.
            assemblys.Add(AdvancedCardType.SongCard.ToString(), new EditableTuple<string, Assembly, string>(Path.Combine(pluginDir, "AdvancedCard.Song.dll"), null, "AdvancedCard.Song.SongCard"));
        }

        /// <summary>
        /// Created on first access and reused afterwards, so every caller of Instance shares one
        /// assembly cache.
        /// </summary>
        public static AdvancedCardCreator Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new AdvancedCardCreator();
                }
                return instance;
            }
        }

        /// <summary>
        /// 根据高级卡片类型创建高级卡片实例
        /// </summary>
        /// <param name="cardType"></param>
        /// <returns>返回object,需要调用者进行转换</returns>
        private object CreateCardInstance(string cardType)
        {
            // An unknown key gives null rather than throwing.
            if (!assemblys.ContainsKey(cardType)) return null;
            EditableTuple<string, Assembly, string> tuple = assemblys[cardType];
            // Each key's assembly is loaded only once. If the DLL is missing, Item2 stays null and
            // the file is checked again on the next call.
            if (tuple.Item2 == null)
            {
                if (File.Exists(tuple.Item1))
                {
                    tuple.Item2 = Assembly.LoadFile(tuple.Item1);
                }
            }

            if (tuple.Item2 != null)
            {
                // Each call builds a new object with the type's parameterless constructor.
                // Assembly.CreateInstance gives null if the type name is not found in the
                // assembly.
                return tuple.Item2.CreateInstance(tuple.Item3);
            }

            return null;
        }

        /// <summary>
        /// 根据资源类型动态创建对应的资源卡片
        /// </summary>
        /// <param name="cardTye">资源类型</param>
        /// <returns></returns>
        public object NewCard(string cardTye)
        {
            return CreateCardInstance(cardTye);
        }
    }
}
