/*
 * Plain data holder for a poem's name, author, pinyin and thumbnail string.
 */
namespace WhiteboardModel
{
    public class Poem
    {
        public Poem() 
        {
            PoemName = string.Empty;
            PoemAuthor = string.Empty;
            PinYin = string.Empty; 
        }

        /// <summary>
        /// Unlike the parameterless constructor, this one leaves PinYin null; Thumbnail is null
        /// after either constructor.
        /// </summary>
        public Poem(string poemname, string poemauthor)
        {
            this.PoemName = poemname;
            this.PoemAuthor = poemauthor;
        }

        public string  PoemName
        {
            set;
            get;
        }
        public string PoemAuthor
        {
            set;
            get;
        }
        public string PinYin
        {
            set;
            get;
        }

        public string Thumbnail
        {
            set;
            get;
        }
    }
}
