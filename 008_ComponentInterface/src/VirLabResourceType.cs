namespace ComponentInterface
{
	public enum VirLabResourceType
	{
		/// <summary>
		/// Numbering starts at 150, so Execute is 151 and Html is 152.
		/// </summary>
		Flash = 150,	/*flash资源*/
		Execute,	/*可执行文件资源*/
		Html,	/*html文件资源*/
	}
}
