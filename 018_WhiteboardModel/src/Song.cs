/*
 * Plain data holder for a song's code, name, grade and book version.
 */
namespace WhiteboardModel
{
    public class Song
    {
        public Song() 
        {
            this.SongName = string.Empty;
            this.SongCode = string.Empty;
        }

        /// <summary>
        /// Takes the code first and the name second; Grade and BookVer stay null after either
        /// constructor.
        /// </summary>
        public Song(string songCode, string songName)
        {
            this.SongName = songName;
            this.SongCode = songCode;
        }

        public string SongName
        {
            set;
            get;
        }

        public string SongCode
        {
            set;
            get;
        }

        public string Grade
        {
            set;
            get;
        }

        public string BookVer
        {
            set;
            get;
        }
    }
}
