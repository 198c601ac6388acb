/*
 * Tests the GlobalVariables singleton: the values read into it at start-up, TTS speed stepping
 * with its speed ratio, and the subject tools loaded from a SubjectTool.dat SQLite file. The tests
 * change shared static state on GlobalVariables.Instance and DirectoryStructure, so parallel runs
 * are turned off for the whole assembly. Where a test changes the speed, it resets it at the end.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using MelroFen.EngineService.Model;
using Model;
using WhiteboardModel;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WhiteboardModel.Tests
{
    public class GlobalVariablesTests
    {
        /// <summary>
        /// Every test shares the one instance, so values set in one test stay visible to the
        /// others.
        /// </summary>
        static GlobalVariables G { get { return GlobalVariables.Instance; } }

        [Fact]
        public void Instance_ReadsSettings_UntilAValueFailsToParse()
        {
            Assert.Equal(2500, G.PenWaitTime);
            Assert.Equal(100, G.InkRecongnizeYOffset);   // missing key: ReadConfig's default, not the field's 400
            Assert.Equal(MainFormToolBarStyle.Normal, G.MainFormToolBarStyle);
            Assert.Equal("blue", G.ThemeStyle);
            Assert.False(G.AutoCreateOnCardImport);
            Assert.True(G.HandwritingOutputEnable);
            // ZoomOutScale="x" throws; it and every read after it keep their defaults.
            Assert.Equal(0, G.ZoomOutScale);
            Assert.False(GlobalVariables.ReadTrackEnabled);
        }

        [Fact]
        public void TTSSpeed_StepsBetweenXSlowAndXFast_WithRatio()
        {
            // Start from a known speed, because the shared instance may hold a value from an
            // earlier test.
            G.TTSSpeed = WordSpeed.Medium;
            G.TTSSpeedIn();
            Assert.Equal(0.75, G.SpeedRatio);
            // Medium goes to Slow (0.75) and then to XSlow (0.5), and the third step stays at
            // XSlow, so the lower end clamps.
            G.TTSSpeedIn();
            G.TTSSpeedIn();
            Assert.Equal(WordSpeed.XSlow, G.TTSSpeed);
            Assert.Equal(0.5, G.SpeedRatio);
            // Five steps up from XSlow end at XFast with ratio 1.5, so the top clamps as well.
            for (int i = 0; i < 5; i++) G.TTSSpeedOut();
            Assert.Equal(WordSpeed.XFast, G.TTSSpeed);
            Assert.Equal(1.5, G.SpeedRatio);
            G.TTSSpeed = WordSpeed.Medium;
        }

        [Fact]
        public void SubjectTools_ReadFromSubjectToolDat_SortedAndMapped()
        {
            // A fresh folder makes the next read create SubjectTool.dat with an empty SubjectTool
            // table.
            DirectoryStructure.SubjectToolPath = Path.Combine(Path.GetTempPath(), "subjecttool-" + Guid.NewGuid().ToString("N"));
            Assert.Empty(G.SubjectTools);   // a new file gets the table
            using (var c = new SQLiteConnection("Data Source=" + Path.Combine(DirectoryStructure.SubjectToolPath, "SubjectTool.dat")))
            {
                c.Open();
                // A single parameterised insert is reused, and its parameters are cleared for each
                // of the three rows.
                var cmd = new SQLiteCommand("insert into SubjectTool(Name,Subject,SType) values(@n,@s,@t)", c);
                foreach (var row in new[] { new[] { "b", "物理", "动画" }, new[] { "a", "物理", "视频" }, new[] { "c", "生物", "文本" } })
                {
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddWithValue("@n", row[0]);
                    cmd.Parameters.AddWithValue("@s", row[1]);
                    cmd.Parameters.AddWithValue("@t", row[2]);
                    cmd.ExecuteNonQuery();
                }
            }
            var tools = G.SubjectTools;
            // The rows come back sorted by Name, with subject and type values mapped to these
            // English names, for example 生物 to "Rests".
            Assert.Equal("a:Physics:Video b:Physics:Flash c:Rests:Text", string.Join(" ", tools.Select(t => t.Name + ":" + t.Subject + ":" + t.SType)));
        }
    }
}
