/*
 * Builds per-evaluation data folders under a root read once from the UserDataDir app setting. When
 * that setting is missing or empty, the root is temp\aiet under the application base folder.
 */
using System;
using System.IO;
using System.Configuration;

namespace MelroFen.EmbdEvalService
{
    public class UserFileCache
    {
        static string userDataDir;
        static UserFileCache()
        {
            userDataDir = System.Configuration.ConfigurationManager.AppSettings["UserDataDir"];
            if (string.IsNullOrEmpty(userDataDir))
            {
                userDataDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "temp", "aiet");
            }
            // A trailing separator is added when missing, so the root always ends in one before it
            // is combined.
            if (!userDataDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                userDataDir = userDataDir + Path.DirectorySeparatorChar;
            }
        }

        public static string GenerateDataDir(DateTime timeStamp,string evalId)
        {
            // Gives <userDataDir>yyyy-MM-dd\<evalId>. CreateDirectory also creates the day folder
            // when it is missing.
            string dir = Path.Combine(timeStamp.ToString("yyyy-MM-dd"), evalId);
            dir = Path.Combine(userDataDir, dir);
            // Repeated calls with the same date and id return the same existing folder, so a
            // reused evaluation id shares its files.
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }

            return dir;
        }
    }
}
