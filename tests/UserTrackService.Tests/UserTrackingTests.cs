/*
 * Tests for user tracking: recording from the client through a separate host process, and direct
 * use of the tracking database and server object. The first test starts UserTrackHost.exe under
 * Mono in a copied folder. It sends session, feature, file and exception calls through the
 * UserTracking singleton, then polls the host's SQLite file until the ended sessions appear. The
 * other two tests use a UserTrackData.dat in the build folder, created from its .sql script when
 * missing. They check file deletion by type and the session rows written for each application
 * switch.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Model;
using Utils;
using Xunit;

namespace UserTrackService.Tests
{
    public class UserTrackingTests
    {
        [Fact]
        public void ClientCallsAreStoredByTheHost()
        {
            // The host runs from a copy of this folder, where it creates a new UserTrackData.dat.
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // .dat files are left out so the host starts with a new, empty database.
            foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory).Where(f => !f.EndsWith(".dat")))
                File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
            var start = new ProcessStartInfo("mono", "UserTrackHost.exe") { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardOutput = true };
            using (Process host = Process.Start(start))
            {
                try
                {
                    // The client calls start only after the host has printed its start line.
                    Assert.StartsWith("UserTrackService started", host.StandardOutput.ReadLine());
                    UserTracking tracking = UserTracking.Instance;
                    tracking.SessionStart(EnumApplicationId.PlatformFramework, "1", "Math", "B1", "");
                    tracking.FeatureTrack(EnumApplicationId.EBook, "Page", "Turn", "3");
                    tracking.FileUsage2(EnumApplicationId.EBook, "Page", "F1", "a.mp3", ".mp3", ResourceUsage.Courseware, 3);
                    // Record.Exception captures an exception that was really thrown, so it carries
                    // a stack trace; the ExceptionData query below relies on that.
                    tracking.Exception(EnumApplicationId.EBook, Record.Exception(new Action(() => { throw new InvalidOperationException(); })));
                    tracking.SessionSwitch(EnumApplicationId.PlatformFramework, EnumApplicationId.EBook, "", "", "");
                    tracking.SessionEnd(EnumApplicationId.PlatformFramework);

                    using (var db = new SQLiteConnection("Data Source=" + Path.Combine(dir, "UserTrackData.dat")))
                    {
                        db.Open();
                        // Runs a SQL statement and returns the first column of its first row.
                        Func<string, object> query = sql => new SQLiteCommand(sql, db).ExecuteScalar();
                        // Requests are sent every 5 seconds once the client has connected.
                        for (int i = 0; i < 60 && (long)query("SELECT COUNT(*) FROM UserSession WHERE EndTime <> ''") < 2; i++)
                            Thread.Sleep(1000);
                        // The switch and the end each close one session row, so two rows have an
                        // end time.
                        Assert.Equal(2L, query("SELECT COUNT(*) FROM UserSession WHERE EndTime <> ''"));
                        Assert.Equal(1L, query("SELECT COUNT(*) FROM FeatureTrack"));
                        Assert.Equal(1L, query("SELECT COUNT(*) FROM FileUsage"));
                        Assert.Equal(1L, query("SELECT COUNT(*) FROM ExceptionData WHERE StackTrace <> ''"));
                        // The serial number: product, version and branch of the host's config, then the MD5
                        // of CPU, disk and MAC serials, which WMI leaves empty under Mono.
                        Assert.Equal("bbt2.0std-" + MD5Helper.Encrypt(""), query("SELECT DISTINCT ClientSN FROM UserSession"));
                    }
                }
                finally
                {
                    // The host is killed and the folder deleted even when an assertion fails.
                    host.Kill();
                    host.WaitForExit();
                    Directory.Delete(dir, true);
                }
            }
        }

        /// <summary>
        /// The service's UserTrackData.dat in this folder, made from its shipped tables when missing.
        /// </summary>
        private static string CreateDat()
        {
            // The file lives in the shared build folder, so rows from earlier runs can remain; the
            // tests filter by unique IDs.
            string dat = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UserTrackData.dat");
            if (!File.Exists(dat))
                using (var db = new DBAccess(dat))
                    db.ExecuteSql(File.ReadAllText(Path.ChangeExtension(dat, ".sql")));
            return dat;
        }

        [Fact]
        public void GetFilesInfoDeletesTheFilesOfTheGivenTypes()
        {
            string dat = CreateDat();
            string clientSN = Guid.NewGuid().ToString("N");
            var trackingDb = new UserTrackingDB();
            // A fresh client serial isolates this test's rows from any already in the file.
            trackingDb.TrackFile(clientSN, "S1", "", EnumApplicationId.EBook, "a.doc", "doc", "", DateTime.Now);
            trackingDb.TrackFile(clientSN, "S1", "", EnumApplicationId.EBook, "a.mp3", "mp3", "", DateTime.Now);

            // Deletes this client's files of type "doc", leaving the "mp3" row.
            trackingDb.GetFilesInfo(new[] { "doc" });

            using (var db = new SQLiteConnection("Data Source=" + dat))
            {
                db.Open();
                var query = new SQLiteCommand("SELECT group_concat(FileType) FROM UserTrackFile WHERE ClientSN = @ClientSN", db);
                query.Parameters.AddWithValue("@ClientSN", clientSN);
                // group_concat joins the remaining types, so only "mp3" must be left.
                Assert.Equal("mp3", query.ExecuteScalar());
            }
        }

        [Fact]
        public void EachSwitchRecordsTheLeftApplicationFromItsStartToTheSwitch()
        {
            string dat = CreateDat();
            var server = new UserTrackServerObject();
            var t0 = new DateTime(2020, 3, 15, 8, 0, 0);
            server.SessionStart(EnumApplicationId.PlatformFramework, "1", "Math", "B1", "", t0);
            // Reads the private static session ID through reflection in order to query this
            // session's rows.
            var sessionId = (string)typeof(UserTrackServerObject).GetField("_sessionId", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // Each switch passes its time as the last argument, here 5 and then 20 minutes after
            // t0.
            server.SessionSwitch(EnumApplicationId.PlatformFramework, EnumApplicationId.EBook, "", "", "", DateTime.MinValue, t0.AddMinutes(5));
            server.SessionSwitch(EnumApplicationId.EBook, EnumApplicationId.Whiteboard, "", "", "", DateTime.MinValue, t0.AddMinutes(20));
            server.SessionEnd(EnumApplicationId.PlatformFramework, t0.AddMinutes(30));
            // Once the session has ended nothing more is recorded.
            Assert.Equal(0, server.FeatureTrack(EnumApplicationId.EBook, "Page", "Turn", "", t0.AddMinutes(31)));

            // Three rows are expected. Operation 1 covers the whole session, 08:00 to 08:30. Each
            // operation 3 row runs from the left application's start to its switch: the platform
            // from 08:00 to 08:05, then application 2 from 08:05 to 08:20. Substring(11) keeps the
            // time part that follows the first 11 characters.
            int platform = (int)EnumApplicationId.PlatformFramework;
            Assert.Equal(new[]
                {
                    "1 " + platform + " 08:00:00 08:30:00",
                    "3 " + platform + " 08:00:00 08:05:00",
                    "3 2 08:05:00 08:20:00"
                },
                new UserTrackingDB().SelectUserSession(sessionId).Rows.Cast<DataRow>().Select(r =>
                    r["Operation"] + " " + r["ApplicationID"] + " " + ((string)r["StartTime"]).Substring(11) + " " + ((string)r["EndTime"]).Substring(11)));
        }
    }
}
