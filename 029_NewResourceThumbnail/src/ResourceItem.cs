/*
 * Wraps a source object as a bindable list item: a file system entry, zip entry, resource index,
 * card object, book, unit, poem, word item or library resource. Setting SourceData, which the
 * constructor also does, dispatches on the runtime type in ConvertProperty to fill Name, Type,
 * Size, Extension and the times. Setters raise change notification only when the value differs.
 * Setting Name also resets ShortName. The static helpers find a card's type from index.xml or from
 * the first .cxml file in a folder.
 */
using Dictionary;
using ICSharpCode.SharpZipLib.Zip;
using Model;
using System;
using System.IO;
using System.Xml;
using WhiteboardModel;

namespace NewResourceThumbnail
{
	public class ResourceItem : NotifyPropertyChangedObject
	{
		private string _name;

		private string _shortName;

		private ResourceItemType _type;

		private bool _isNetworkResource;

		private bool _isEBookNotSupportResource;

		private long _size;

		private DateTime _creationTime;

		private DateTime _modifyTime;

		private object _sourceData;

		private BaseResourceType _baseResourceType;

		private string _extension = string.Empty;

		public string Name
		{
			get
			{
				return _name;
			}
			private set
			{
				if (value != _name)
				{
					_name = value;
					// Every name change also replaces ShortName with the shortened form of the new
					// name.
					ShortName = _name;
					NotifyPropertyChanged("Name");
				}
			}
		}

		public string ShortName
		{
			get
			{
				return _shortName;
			}
			private set
			{
				if (value != _shortName)
				{
					// Stores the value cut down by StringHelper.ShortedStr with a limit of 22, so
					// the check above compares a new full value against the stored, shortened one.
					_shortName = StringHelper.ShortedStr(value, 22);
					NotifyPropertyChanged("ShortName");
				}
			}
		}

		public ResourceItemType Type
		{
			get
			{
				return _type;
			}
			private set
			{
				if (value != _type)
				{
					_type = value;
					NotifyPropertyChanged("Type");
				}
			}
		}

		public bool IsNetworkResource
		{
			get
			{
				return _isNetworkResource;
			}
			set
			{
				if (value != _isNetworkResource)
				{
					_isNetworkResource = value;
					NotifyPropertyChanged("IsNetworkResource");
				}
			}
		}

		public bool IsEBookNotSupportResource
		{
			get
			{
				return _isEBookNotSupportResource;
			}
			set
			{
				// Unlike the other setters, this one raises no change notification.
				_isEBookNotSupportResource = value;
			}
		}

		public long Size
		{
			get
			{
				return _size;
			}
			private set
			{
				if (value != _size)
				{
					_size = value;
					NotifyPropertyChanged("Size");
				}
			}
		}

		/// <summary>
		/// A plain auto-property; none of the conversions here set it.
		/// </summary>
		public string FilePath
		{
			get;
			set;
		}

		public string Extension
		{
			get
			{
				return _extension;
			}
			private set
			{
				if (value != _extension)
				{
					_extension = value;
					NotifyPropertyChanged("Extension");
				}
			}
		}

		public DateTime CreationTime
		{
			get
			{
				return _creationTime;
			}
			private set
			{
				if (value != _creationTime)
				{
					_creationTime = value;
					NotifyPropertyChanged("CreationTime");
				}
			}
		}

		public DateTime ModifyTime
		{
			get
			{
				return _modifyTime;
			}
			private set
			{
				if (value != _modifyTime)
				{
					_modifyTime = value;
					NotifyPropertyChanged("ModifyTime");
				}
			}
		}

		public object SourceData
		{
			get
			{
				return _sourceData;
			}
			set
			{
				// Null throws. The same object again does nothing. A different object reruns
				// ConvertProperty, which sets only the properties its branch covers, so values
				// such as Size from an earlier source can remain.
				if (value == null)
				{
					throw new Exception("SourceData can not be null");
				}
				if (value != _sourceData)
				{
					_sourceData = value;
					ConvertProperty(_sourceData);
					NotifyPropertyChanged("SourceData");
				}
			}
		}

		public BaseResourceType BaseResourceType
		{
			get
			{
				return _baseResourceType;
			}
			set
			{
				if (value != _baseResourceType)
				{
					_baseResourceType = value;
					NotifyPropertyChanged("BaseResourceType");
				}
			}
		}

		public ResourceItem(object sourceData)
		{
			if (sourceData == null)
			{
				throw new ArgumentNullException("sourceData");
			}
			SourceData = sourceData;
		}

		private void ConvertProperty(object sourceData)
		{
			// FileSystemInfo is matched with "is", so FileInfo and DirectoryInfo both match. The
			// other branches need the exact type, so a subclass of those types reaches the
			// InvalidDataException.
			if (sourceData is FileSystemInfo)
			{
				FileSystemInfo info = (FileSystemInfo)sourceData;
				ConvertFileSystemInfo(info);
			}
			else if (sourceData.GetType() == typeof(Poem))
			{
				Poem poem = (Poem)sourceData;
				Type = ResourceItemType.File;
				Name = poem.PoemName;
			}
			else if (sourceData.GetType() == typeof(WordItem))
			{
				WordItem wordItem = (WordItem)sourceData;
				Type = ResourceItemType.File;
				// Word items get the fixed extension ".word", which the source object does not
				// supply.
				Extension = ".word";
				Name = wordItem.Word;
			}
			else if (sourceData.GetType() == typeof(ZipEntry))
			{
				ZipEntry zipEntry = (ZipEntry)sourceData;
				ConverZipEntry(zipEntry);
			}
			else if (sourceData.GetType() == typeof(ResourceIndex))
			{
				ResourceIndex resIndex = (ResourceIndex)sourceData;
				ConvertResourceIndex(resIndex);
			}
			else if (sourceData.GetType() == typeof(ResourceObject))
			{
				ResourceObject cardObject = (ResourceObject)sourceData;
				ConvertResourceObject(cardObject);
			}
			else if (sourceData.GetType() == typeof(BookIndex))
			{
				BookIndex bookIndex = (BookIndex)sourceData;
				Type = ResourceItemType.Directory;
				Name = bookIndex.Title;
			}
			else if (sourceData.GetType() == typeof(Unit))
			{
				Unit unit = (Unit)sourceData;
				Type = ResourceItemType.Directory;
				Name = unit.Name;
			}
			else if (sourceData.GetType() == typeof(VirLib.Model.Resource))
			{
				VirLib.Model.Resource resource = (VirLib.Model.Resource)sourceData;
				Type = ResourceItemType.File;
				Name = resource.Title;
			}
			else
			{
				throw new InvalidDataException("SourceData not support data of " + sourceData.GetType());
			}
		}

		private void ConvertFileSystemInfo(FileSystemInfo info)
		{
			Name = info.Name;
			Type = (info.Attributes.HasFlag(FileAttributes.Directory) ? ResourceItemType.Directory : ResourceItemType.File);
			// Directories get size 0; any other entry is cast to FileInfo to read Length. The
			// extension is lower-cased, so "Notes.TXT" gives ".txt".
			Size = ((Type == ResourceItemType.Directory) ? 0 : ((FileInfo)info).Length);
			Extension = ((Type == ResourceItemType.Directory) ? string.Empty : info.Extension.ToLower());
			CreationTime = info.CreationTime;
			ModifyTime = info.LastWriteTime;
		}

		private void ConvertResourceIndex(ResourceIndex resIndex)
		{
			// Passage links get only a title and the File type; size, extension and times keep
			// their current values.
			if (DataAccess.Instance.IsOperationPassageLink(resIndex))
			{
				Name = resIndex.Title;
				Type = ResourceItemType.File;
				return;
			}
			Type = ResourceItemType.File;
			// True only when the category is neither radar nor local, the item is not an Other
			// type with usage 0, and ResourceAccess reports it as not yet downloaded.
			IsNetworkResource = (resIndex.Category != ResourceCategory.ResCategory_Radar && resIndex.Category != ResourceCategory.Local && ((resIndex.ResourceType != ResourceType.Other) || resIndex.Usage != 0) && !ResourceIO.ResourceAccess.IsResourceDownloaded(resIndex.ID, resIndex.Category));
			Extension = resIndex.GetResourceExt();
			// Packages and card-usage items get a bracketed prefix before the title; radar items
			// keep the bare title.
			if (resIndex.ResourceType == ResourceType.Package)
			{
				Name = $"(卡包){resIndex.Title}";
			}
			else if (resIndex.Usage == ResourceUsage.Card)
			{
				Name = $"(卡片){resIndex.Title}";
			}
			else if (resIndex.Category == ResourceCategory.ResCategory_Radar)
			{
				Name = resIndex.Title;
			}
			else
			{
				// Appends Extension unless the title already ends with it: with ".ppt",
				// "lesson.ppt" stays as it is and "lesson" becomes "lesson.ppt". The comparison is
				// case-sensitive. Courseware always keeps the bare title.
				string extension = Path.GetExtension(resIndex.Title);
				string empty = string.Empty;
				empty = ((!(extension == Extension)) ? Extension : string.Empty);
				Name = ((resIndex.Category == ResourceCategory.Courseware) ? resIndex.Title : $"{resIndex.Title}{empty}");
			}
			Size = resIndex.Size;
			// An unparseable time leaves the property at its current value.
			if (DateTime.TryParse(resIndex.CreateTime, out DateTime result))
			{
				CreationTime = result;
			}
			if (DateTime.TryParse(resIndex.LastModified, out DateTime result2))
			{
				ModifyTime = result2;
			}
		}

		private void ConvertResourceObject(ResourceObject resObj)
		{
			Type = ResourceItemType.File;
			Name = resObj.IndexInfo.Title;
			// Card objects get the fixed extension ".scard".
			Extension = ".scard";
		}

		private void ConverZipEntry(ZipEntry zipEntry)
		{
			Type = (zipEntry.IsDirectory ? ResourceItemType.Directory : ResourceItemType.File);
			// Zip file extensions are kept in their original case, unlike the lower-cased file
			// system ones.
			Extension = ((Type == ResourceItemType.Directory) ? string.Empty : Path.GetExtension(zipEntry.Name));
			Name = Utils.Zipper.GetShortName(zipEntry);
			Size = zipEntry.Size;
			CreationTime = zipEntry.DateTime;
		}

		/// <summary>
		/// Order matters: the Name setter derives ShortName, and the second assignment then
		/// overrides it, still shortened to 22. Swapping the two lines would let Name overwrite the
		/// given short name.
		/// </summary>
		public void ResetNameAndShortName(string name, string shortName)
		{
			Name = name;
			ShortName = shortName;
		}

		public override string ToString()
		{
			return $"ResourceItem, Name:{Name},SourceData Type:{SourceData.GetType()}";
		}

		/// <summary>
		/// Takes the last AdvancedCardClass text from path/index.xml. If that is empty, it takes
		/// the last ExtendInfoType whose text is one of the two listed values. An exception while
		/// reading returns empty at once, without the fallback. If the result is still empty,
		/// including when index.xml is missing, it asks GetTheTypeofCard.
		/// </summary>
		private static string GetCardType(string path)
		{
			string empty = string.Empty;
			string fileName = Path.Combine(path, "index.xml");
			string xPath = "/ResourceObject/IndexInfo/AdvancedCardClass";
			if (File.Exists(fileName))
			{
				try
				{
					XmlDocument xmlDocument = new XmlDocument();
					// A null XmlResolver stops the load from resolving external resources.
					xmlDocument.XmlResolver = null;
					xmlDocument.Load(fileName);
					XmlNodeList xmlNodeList = xmlDocument.DocumentElement.SelectNodes(xPath);
					foreach (XmlNode item in xmlNodeList)
					{
						if (item.Name == "AdvancedCardClass")
						{
							empty = item.InnerText.ToString();
						}
					}
					if (string.IsNullOrEmpty(empty))
					{
						xPath = "/ResourceObject/ExtendInfo/ResourceExtendInfo/ExtendInfoType";
						xmlNodeList = xmlDocument.DocumentElement.SelectNodes(xPath);
						foreach (XmlNode item2 in xmlNodeList)
						{
							if (item2.Name.Equals("ExtendInfoType") && (item2.InnerText.Equals("ImatationRead") || item2.InnerText.Equals("SituationalDialogue")))
							{
								empty = item2.InnerText.ToString();
							}
						}
					}
				}
				catch (Exception)
				{
					return string.Empty;
				}
			}
			if (string.IsNullOrEmpty(empty))
			{
				empty = GetTheTypeofCard(path);
			}
			return empty;
		}

		/// <summary>
		/// Returns the root element name of the first .cxml file, in the order Directory.GetFiles
		/// lists them, or empty if there is none. Exceptions here are not caught.
		/// </summary>
		private static string GetTheTypeofCard(string directoryPath)
		{
			string[] files = Directory.GetFiles(directoryPath);
			foreach (string text in files)
			{
				FileInfo fileInfo = new FileInfo(text);
				string name = fileInfo.Name;
				if (IsXml(name))
				{
					XmlDocument xmlDocument = new XmlDocument();
					xmlDocument.XmlResolver = null;
					xmlDocument.Load(text);
					XmlNode documentElement = xmlDocument.DocumentElement;
					return documentElement.Name;
				}
			}
			return string.Empty;
		}

		private static bool IsXml(string path)
		{
			string text = path;
			// Keeps the text after the last dot: "a.CXML" gives start 2 and length 4, which is
			// "CXML", then "cxml". With no dot, LastIndexOf is -1, so the whole name is kept.
			text = text.Substring(text.LastIndexOf(".") + 1, text.Length - text.LastIndexOf(".") - 1);
			text = text.ToLower();
			return text == "cxml";
		}
	}
}
