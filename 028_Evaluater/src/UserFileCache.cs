using System;
using System.Configuration;
using System.IO;

namespace Evaluater
{
    /// <summary>
    /// Where the engine keeps each user's model and the data (paper, options, recording, result XML)
    /// of each evaluation: the UserDataDir setting, or BaseDirectory\temp\eval.
    /// </summary>
    public class UserFileCache
    {
        static string userDataDir;

        static UserFileCache()
        {
            userDataDir = ConfigurationManager.AppSettings["UserDataDir"];
            if (string.IsNullOrEmpty(userDataDir))
            {
                userDataDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "temp", "eval");
            }
        }

        public static string GetUserModelFile(string userId)
        {
            return Path.Combine(userDataDir, userId, "user.model");
        }

        public static string GetUserDataDir(string userId, DateTime timeStamp, string evalInstance, string evalType)
        {
            return Path.Combine(userDataDir, userId, timeStamp.ToString("yyyy-MM-dd"), evalInstance, evalType);
        }
    }
}
