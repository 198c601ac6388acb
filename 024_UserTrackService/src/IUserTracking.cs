/*
 * Declares the contract for recording application usage events, each tagged with an application id
 * and a time: feature actions, session start, login, switch and end, file usage, exceptions and
 * tracked files. Methods that record a single action or file return an int, while the session
 * login, switch and end calls return nothing.
 */
using System;
using Model;

namespace UserTrackService
{
    public interface IUserTracking
    {
        int FeatureTrack(EnumApplicationId applicationID, string module, string action, string data, DateTime timeStamp);

        int SessionStart(EnumApplicationId applicationID, string grade, string subject, string bookCode, string data, DateTime startTime);

        void SessionLogin(EnumApplicationId applicationID, string userName, bool loginOut, DateTime timeStamp);       

        /// <summary>
        /// Takes both the source and the target application, plus the start and end times of the
        /// source application's session.
        /// </summary>
        void SessionSwitch(EnumApplicationId fromApplicationID, EnumApplicationId toApplicationId, string grade, string subject, string bookCode,
            DateTime fromAppStartTime, DateTime fromAppEndTime);

        void SessionEnd(EnumApplicationId applicationID, DateTime endTime);

        int FileUsage(EnumApplicationId applicationID, string module, ResourceIndex fileIndexInfo, int operation, DateTime timeStamp);

        /// <summary>
        /// Takes the file id, location, extension and usage as separate arguments, where FileUsage
        /// takes a ResourceIndex.
        /// </summary>
        int FileUsage2(EnumApplicationId applicationID, string module, string fileId, string fileLocation, string fileExtension, ResourceUsage fileUsage, int operation, DateTime timeStamp);

        int Exception(EnumApplicationId applicationID, Exception exception, DateTime timeStamp);

        int TrackFile(EnumApplicationId applicationID, string fileLocation, string fileType, string data, DateTime timeStamp);

        void Hello();
    }
}
