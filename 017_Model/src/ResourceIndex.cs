/*
 * Describes one resource's metadata and derives its identity, type, usage, extension and target
 * file from it. ID and Code are linked: for packages and e-book slices, setting ID also sets
 * PackageCode, and Code returns ID. The derivation methods feed one another. GetResourceExt reads
 * ResourceFile, ResourceType and Usage, and MakeResourceType and MakeResourceUsage map that
 * extension through the two static tables. AutoFixInfor runs them so that the type is known before
 * usage is chosen. GetResourceIndex20 produces a copy limited to the 20-suffixed enums.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections;
using System.IO;
using Utils;
using Model.Resource;
namespace Model
{
    [Serializable]
    public class ResourceIndex
    {
        private string id = System.String.Empty;
        private string code = System.String.Empty;

        /// <summary>
        /// Fills strings with empty values and both timestamps with DateTime.Now in the current
        /// culture's text form. Status, ResourceFile, Preview, FileUrl and ExtendPropertyDic stay
        /// null, and Size is 0.
        /// </summary>
        public ResourceIndex()
        {
            Book = new BookIndex();
            Unit = System.String.Empty;
            Course = System.String.Empty;

            Code = System.String.Empty;
            PackageCode = System.String.Empty;
            
            Usage = ResourceUsage.Undefined;
            Category = ResourceCategory.Undefined;
            ResourceType = Model.ResourceType.Undefined;
            BelongToDirectory = System.String.Empty;
            AdvancedCardClass = System.String.Empty;
            Version = "2.5";
            CreateTime = DateTime.Now.ToString();
            UploadTime = System.String.Empty;
            LastModified = DateTime.Now.ToString();
            Keywords =  System.String.Empty;
            Title =  System.String.Empty;
            Author =  System.String.Empty;
            Thumbnail =  System.String.Empty;
            Description =  System.String.Empty;
            ResourceDescriptor = System.String.Empty;
            BookCode = "";
            ViewData = new System.Collections.Hashtable();
        }

        public string BookCode
        {
            get;
            set;
        }

        public string BelongToDirectory
        {
            get;
            set;
        }
        /// <summary>
        /// 状态
        /// </summary>
        public string Status
        {
            get;
            set;
        }

        public BookIndex Book { get; set; }

        public String Unit { get; set; }

        public String Course { get; set; }

        public string ID
        {
            get
            {
                return id;
            }
            // Order matters: ResourceType must already be Package or EBookSlice for the new ID to
            // be copied into PackageCode. Setting ID first and the type afterwards leaves
            // PackageCode as it was.
            set
            {
                id = value;

                if (ResourceType == Model.ResourceType.Package  || ResourceType == Model.ResourceType.EBookSlice)
                {
                    PackageCode = value;
                }
            }
        }

        public string Code
        {
            // Packages and e-book slices always use ID. Other non-card resources use ID while no
            // code has been set, and cards return the stored code even if it is empty. Example: a
            // TeachMaterial with code "" and ID "abc" reports "abc", while a Card with code ""
            // reports "".
            get 
            {
                if (ResourceType == Model.ResourceType.Package || ResourceType == Model.ResourceType.EBookSlice)
                {
                    return this.ID;
                }
                if (Usage != ResourceUsage.Card && string.IsNullOrEmpty(code))
                {
					//非高级卡片且编码未被指定，使用ID作为编码
                    return this.ID;
                }

                return code;
            }
            set 
            {
                code = value;
            }
        }

        /// <summary>
        /// 课文的id，package code
        /// </summary>
        public String PackageCode { get; set; }

        public String Version { get; set; }

        public ResourceUsage Usage { get; set; }

        public String CreateTime { get; set; }

        public String UploadTime { get; set; }

        public String LastModified { get; set; }

        public String Title { get; set; }

        public String Keywords { get; set; }

        public String Author { get; set; }

        public ResourceType ResourceType { get; set; }

        public ResourceCategory Category { get; set; }

        public String Description { get; set; }

        public string AdvancedCardClass
        {
            get;
            set;
        }

        public long Size
        {
            get;
            set;
        }

        #region local variables

        [System.Xml.Serialization.XmlIgnore]
        public string ResourceFile { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public string ResourceDescriptor { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public string Thumbnail { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public string Preview { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public string FileUrl { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public Hashtable ViewData { get; set; }

        public List<PropertyInfo> ExtendPropertyDic { get; set; }

        #endregion

        /// <summary>
        /// Returns PackageCode as it stands; it does not derive it from ID.
        /// </summary>
        public string PackageID()
        {
            return PackageCode;
        }

        /// <summary>
        /// Checks ID, Code and Title in that order and throws ArgumentException naming the first
        /// empty one. Code can pass through the ID fallback in its getter.
        /// </summary>
        public void Validate()
        {
            if (String.IsNullOrEmpty(ID))
            {
                throw new ArgumentException("ResourceIndex.ID");
            }
            if (String.IsNullOrEmpty(Code))
            {
                throw new ArgumentException("ResourceIndex.Code");
            }
            if (String.IsNullOrEmpty(Title))
            {
                throw new ArgumentException("ResourceIndex.Title");
            }
        }

        /// <summary>
        /// Always copies the placement fields (book, unit, course, directory, category). Book is
        /// cloned through ObjectCopier rather than shared. Usage is copied only when both records
        /// already have the same ResourceType. With updateDetail, the identity and descriptive
        /// fields are copied as well.
        /// </summary>
        public void UpdateIndexInfo(ResourceIndex indexInfo,bool updateDetail = false)
        {
            this.Book = ObjectCopier.Clone<BookIndex>(indexInfo.Book);
            this.Unit = indexInfo.Unit;
            this.Course = indexInfo.Course;
            this.BookCode = indexInfo.BookCode;
            this.Category = indexInfo.Category;            
            this.BelongToDirectory = indexInfo.BelongToDirectory;
            if (this.ResourceType == indexInfo.ResourceType)
            {
                this.Usage = indexInfo.Usage;
            }
            if (!updateDetail) return;

            // ID is set while ResourceType still holds this record's old value, so any PackageCode
            // mirroring uses the old type. The next line then overwrites PackageCode with the
            // source's value.
            this.ID = indexInfo.ID;
            this.PackageCode = indexInfo.PackageCode;
            this.Usage = indexInfo.Usage;
            this.ResourceType = indexInfo.ResourceType;
            this.AdvancedCardClass = indexInfo.AdvancedCardClass;
            this.Status = indexInfo.Status;
            this.Title = indexInfo.Title;
            this.Version = indexInfo.Version;
            this.CreateTime = indexInfo.CreateTime;
            this.UploadTime = indexInfo.UploadTime;
            this.LastModified = indexInfo.LastModified;
            this.Keywords = indexInfo.Keywords;
            this.Title = indexInfo.Title;
            this.Author = indexInfo.Author;
            this.Description = indexInfo.Description;
        }

        /// <summary>
        /// Does nothing when an ID exists, unless resetId is true. The ID is the lower-cased MD5 of
        /// the book, unit, course, directory and lower-cased title text joined without separators;
        /// non-packages also add PackageCode and Code. Title and Book must be non-null, because
        /// members are read from both.
        /// </summary>
        public void MakeResourceID(bool resetId = false)
        {
            if (!resetId && !String.IsNullOrEmpty(this.ID)) return;

			string idBeforeMD5;
            if (this.ResourceType == Model.ResourceType.Package)
            {
                idBeforeMD5 = string.Format("{0}{1}{2}{3}{4}{5}{6}{7}{8}",
                    Book.Grade, Book.Subject, Book.Volumn, Book.Publisher, Book.ID, Unit, Course, BelongToDirectory, Title.ToLower());
                // Because ResourceType is Package, the ID setter also copies the new ID into
                // PackageCode.
                ID = GetMD5String(idBeforeMD5).ToLower();
            }
            else
            {
                // When Usage is not Card and no code was set, Code returns the current ID. With
                // resetId, the previous ID therefore becomes part of the hashed text.
                idBeforeMD5 = string.Format("{0}{1}{2}{3}{4}{5}{6}{7}{8}{9}{10}",
                    Book.Grade, Book.Subject, Book.Volumn, Book.Publisher, Book.ID, Unit, Course, BelongToDirectory, PackageCode, Title.ToLower(), this.Code);
                ID = GetMD5String(idBeforeMD5).ToLower();
            }

        }

        /// <summary>
	    /// 获取资源用途级别
	    /// </summary>
        /// <param name="resetUsage">强制重新设定用途</param>
	    public void MakeResourceUsage(bool resetUsage = false)
	    {
            // Gets the extension from GetResourceExt, which itself looks at Usage. When Usage is
            // Undefined, only the file extension and ResourceType decide.
            if (this.Usage == ResourceUsage.Undefined || resetUsage)
            {
                this.Usage = GetResourceUsageByExt(GetResourceExt(), this.ResourceType);
            }
	    }

        /// <summary>
        /// 更改资源类型
        /// </summary>
        public void MakeResourceType(bool resetType = false)
        {
            // With no ResourceFile and an undefined type, GetResourceExt returns an empty string
            // and the type becomes Other.
            if (this.ResourceType == Model.ResourceType.Undefined || resetType)
            {
                string extension = GetResourceExt();
                this.ResourceType = GetOriResourceTypeByExt(extension);
            }
	    }

        /// <summary>
        /// 更改资源file
        /// </summary>
        /// <param name="targetPath">目的path</param>
        public void MakeResourceFile(string targetPath, string fileExt = "")
        {
            // The default extension is read from the current ResourceFile before this method
            // replaces it.
            if (string.IsNullOrEmpty(fileExt))
            {
                fileExt = GetResourceExt();
            }

            string fixedFileName;
            // Cards, card packages and e-books are named by Code. Everything else is named by
            // Title with \ / : * ? " < > | removed. Example: Title "Unit 1: Song.MP3" with ".mp3"
            // gives "Unit 1 Song.MP3", with no second extension.
            if (this.Usage != ResourceUsage.CardPackage && this.Usage != ResourceUsage.Card && this.Usage!=ResourceUsage.EBook)
            {
                if (this.Title.EndsWith(fileExt, StringComparison.CurrentCultureIgnoreCase))
                {
                    fixedFileName = Path.Combine(targetPath, rgBadFileName.Replace(this.Title, ""));
                }
                else
                {
                    fixedFileName = Path.Combine(targetPath, rgBadFileName.Replace(this.Title, "") + fileExt);
                }
            }
            else
            {
                // Example: Code "abc" with ".scard" gives targetPath\abc.scard.
                fixedFileName = Path.Combine(targetPath, this.Code + fileExt);
            }
            // Only the path is stored; no file is created or moved.
            this.ResourceFile = fixedFileName;
        }

        /// <summary>
        /// 修正资源类型
        /// </summary>
        /// <param name="newCategory">新的资源类型</param>
        public void FixResourceCategory(ResourceCategory newCategory)
        {
            // An Undefined category is ignored, so both the category and ViewData stay untouched.
            if (newCategory == ResourceCategory.Undefined) return;
            if (this.ViewData == null)
            {
                this.ViewData = new Hashtable();
            }

            // Only the value from just before this call is kept. Two calls leave the intermediate
            // category here, not the first one.
            ViewData["OriCategory"] = this.Category;
          
            this.Category = newCategory;
        }

        /// <summary>
        /// Order matters: MakeResourceUsage passes ResourceType to GetResourceUsageByExt, so the
        /// type is settled first. Example: ResourceFile "a\song.mp3" with undefined type and usage
        /// gives extension ".mp3", then type Audio, then usage TeachMaterial.
        /// </summary>
        public void AutoFixInfor(ResourceCategory newCategory = ResourceCategory.Undefined)
        {
            FixResourceCategory(newCategory);
            MakeResourceType();
            MakeResourceUsage();
        }

        /// <summary>
        /// 获取后缀
        /// </summary>
        public string GetResourceExt()
        {
            // Packages always report .card, whatever the file name.
            if (this.ResourceType == ResourceType.Package)
            {
                return ResourceExt.Package;
            }
            else
            {
                string extension = "";
                if (!String.IsNullOrEmpty(this.ResourceFile))
                {
                    int extensionIndex = this.ResourceFile.LastIndexOf('.');
                    if (extensionIndex > -1)
                    {
                        extension = this.ResourceFile.Substring(extensionIndex).ToLower();
                    }
                }

                // An .iso not typed Zip is reported as .scard at once, before Usage is consulted.
                // A Zip-typed .iso falls through and keeps .iso unless Usage overrides it.
                if (extension == ResourceExt.PackageISO)
                {
                    if (this.ResourceType == Model.ResourceType.Zip)
                    {
                        // 实际上它就是一个iso
                    }
                    else
                    {
                        return ResourceExt.Card;
                    }
                }

                // Usage overrides the file's own extension for cards, card packages and e-books.
                if (Usage == ResourceUsage.Card)
                {
                    extension = ResourceExt.Card;
                }
                else if (Usage == ResourceUsage.CardPackage)
                {
                    extension = ResourceExt.Package;
                }
                else if (Usage == ResourceUsage.EBook)
                {
                    extension = ResourceExt.EBook;
                }

                // With no usable extension, undefined or Other types give an empty string and
                // every other type is treated as a card.
                if (System.String.IsNullOrEmpty(extension))
                {
                    if (this.ResourceType == Model.ResourceType.Undefined || this.ResourceType == Model.ResourceType.Other)
                    {
                        return System.String.Empty;
                    }
                    else
                    {
                        extension = ResourceExt.Card;
                    }
                }

                return extension;
            }
        }
        
        /// <summary>
        /// 通过后缀名得到资源使用级别
        /// </summary>
        /// <param name="extension">后缀名</param>
        /// <returns>资源使用级别</returns>
        public static ResourceUsage GetResourceUsageByExt(string extension, ResourceType resourceType)
        {
            // A Package type wins over the extension. Otherwise .scard and .card map to Card, a
            // non-Zip .iso to CardPackage, .book to EBook, and .page and the PowerPoint extensions
            // to Courseware. Everything else, including an empty extension, maps to TeachMaterial.
            if (resourceType == ResourceType.Package)
            {
                return ResourceUsage.CardPackage;
            }
            else
            {
                ResourceUsage usage = ResourceUsage.Undefined;
                extension = extension.ToLower();

                switch (extension)
                {
                    case ResourceExt.Card:
                    case ResourceExt.Package:
                        usage = ResourceUsage.Card;
                        break;
                    case ResourceExt.PackageISO:
                        {
                            // A Zip-typed .iso leaves usage Undefined.
                            if (resourceType == Model.ResourceType.Zip)
                            {
                                // 实际上它就是一个iso
                            }
                            else
                            {
                                usage = ResourceUsage.CardPackage;
                                break;
                            }
                        }
                        break;
                    case ResourceExt.EBook:
                        {
                            usage = ResourceUsage.EBook;
                        }
                        break;
                    case ".page":
                    case ".ppt":
                    case ".pptx":
                    case ".pps":
                    case ".ppsx":
                        usage = ResourceUsage.Courseware;
                        break;
                    default:
                        usage = ResourceUsage.TeachMaterial;
                        break;
                }
                return usage;
            }
        }

        /// <summary>
        /// 通过后缀名得到资源类型
        /// </summary>
        /// <param name="extension">后缀名</param>
        /// <returns>资源类型</returns>
        public static ResourceType GetOriResourceTypeByExt(string extension)
        {
            // Lower-cases the extension first, so the lookup ignores case; a null extension
            // throws.
            ResourceType resourceType = ResourceType.Undefined;
            extension = extension.ToLower();

            switch (extension)
            {
                case ResourceExt.Package:
                    resourceType = ResourceType.Package;
                    break;
                case ".page":
                    resourceType = ResourceType.Pages;
                    break;
                case ResourceExt.EBook:
                    resourceType = ResourceType.EBook;
                    break;
                case ".ppt":
                case ".pptx":
                case ".pps":
                case ".ppsx":
                    resourceType = ResourceType.PPT;
                    break;
                case ".jpg":
                case ".jpeg":
                case ".bmp":
                case ".png":
                case ".gif":
                    resourceType = ResourceType.Image; break;
                case ".doc":
                case ".docx":
                case ".xls":
                case ".xlsx":
                case ".txt":
                case ".pdf":
                case ".rtf":
                case ".chm":
                case ".gsp":
                    resourceType = ResourceType.Document; break;
                case ".asf":
                case ".avi":
                case ".rmvb":
                case ".mp4":
                case ".mpeg":
                case ".wmv":
                case ".3gp":
                case ".rm":
                case ".mpg":
                case ".mpeg4":
                case ".mov":
                case ".flv":
                case ".vob":
                case ".mkv":
                    resourceType = ResourceType.Video; break;
                case ".swf":
                case ".fla":
                    resourceType = ResourceType.Flash; break;
                case ".mp3":
                case ".wma":
                case ".wav":
                case ".ogg":
                case ".ape":
                case ".mid":
                case ".midi":
                    resourceType = ResourceType.Audio; break;
                case ".html":
                case ".htm":
                case ".mht":
                    resourceType = ResourceType.WebPage; break;
                case ".rar":
                case ".zip":
                case ResourceExt.PackageISO:
                    resourceType = ResourceType.Zip;
                    break;
                // A .scard extension leaves the type Undefined, while an empty or unknown
                // extension gives Other.
                case ResourceExt.Card:
                    break;
                default:
                    resourceType = ResourceType.Other;
                    break;
            }
            return resourceType;
        }
        /// <summary>
        /// 取哈希值
        /// </summary>
        /// <param name="sText"></param>
        /// <returns></returns>
        private static string GetMD5String(string sText)
        {
            // Encodes the text as UTF-8. BitConverter.ToString then gives the 16 hash bytes as
            // upper-case hex pairs joined by hyphens, 47 characters in all, which MakeResourceID
            // lower-cases.
            byte[] bText, bHashCode;
            var md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
            bText = Encoding.UTF8.GetBytes(sText);
            bHashCode = md5.ComputeHash(bText);
            return System.BitConverter.ToString(bHashCode);
        }
        /// <summary>
        /// Matches \ / : * ? " &lt; &gt; | in a title.
        /// </summary>
        private static Regex rgBadFileName = new Regex("[\\\\/:*?\"<>|]");


        /// <summary>
        /// 获取resource20
        /// </summary>
        /// <returns></returns>
        public ResourceIndex GetResourceIndex20()
        {
            // Works on a copy made by ObjectCopier, so this record is unchanged. Each enum is
            // checked by numeric value against its 20-suffixed counterpart and set to Undefined
            // when that number is not defined there. ExtendPropertyDic is dropped from the copy.
            ResourceIndex ind = ObjectCopier.Clone<ResourceIndex>(this);
            if (!Enum.IsDefined(typeof(ResourceType20), (int)ind.ResourceType))
            {
                ind.ResourceType = ResourceType.Undefined;
            }
            if (!Enum.IsDefined(typeof(ResourceUsage20), (int)ind.Usage))
            {
                ind.Usage = ResourceUsage.Undefined;
            }
            if (!Enum.IsDefined(typeof(ResourceCategory20), (int)ind.Category))
            {
                ind.Category = ResourceCategory.Undefined;
            }
            ind.ExtendPropertyDic = null;
            return ind;
        }
    }
}
