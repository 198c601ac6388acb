/*
 * Note child of a group: a MediaFileInfo that reports type Note and writes itself as a note
 * element.
 */
namespace ComponentInterface
{
    using System.Security;

	public class NoteInfo : MediaFileInfo
	{
        public NoteInfo()
        { }

        public NoteInfo(GroupUIInfo group, NoteInfo info)
            : base(info)
        {
        }

        public  override BasicUIInfo clone(GroupUIInfo group)
        {
            return new NoteInfo(group, this);
        }

		public override BasicUIType GetUIType()
		{
			return BasicUIType.Note;
		}
		public override string GetUITypeStr()
		{
			return "note";
		}

		public override string ToXML()
		{
			// Source and title are escaped so quotes, ampersands and angle brackets stay valid in
			// the attributes.
			return string.Format("<note src=\"{0}\" title=\"{1}\"/>",
                SecurityElement.Escape(Source), SecurityElement.Escape(Title));
		}
	}
}
