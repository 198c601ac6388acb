/*
 * Packs a page image and its hotspot regions into an encrypted resource package file.
 * SaveFocusResource first builds a package skeleton with GetFoucsResPackage. When asked, it
 * converts each hotspot's audio to WAV. It then turns the image and the hotspots into controls
 * centered on an 800x600 page and serializes them to XAML. GeneratorResourceDir lays out the
 * folders, every collected file is encrypted into the resource folder, and the ISO package file is
 * written last. Errors are logged and reported as false rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using CommonUtils;
using DokanLib;
using Model;
using ResourceElementCtl;
using ResourceIO;
using Utils;
using WhiteboardModel;
using System.Windows;
using ResourceElementCtl.Interface;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Markup;

namespace FocusHotspotExporter
{
  public class FocusHotspotExport
  {
    /// <summary>
    /// Fixed page size: used to center the image and as the resource's Width and Height.
    /// </summary>
    private const int
    bookWidth = 800,
    bookHeight = 600;

    public static bool SaveFocusResource(IList<HotSpot> hotspots, 
        string imagePath, System.Windows.Size pageImageSize, 
        string resPath, string isoFile, string title, ResourceType resType)
    {
      // Overload that always converts audio to WAV.
      return SaveFocusResource(hotspots, imagePath, pageImageSize, resPath, isoFile, title, resType, true);

    }

    public static bool SaveFocusResource(IList<HotSpot> hotspots,
        string imagePath, System.Windows.Size pageImageSize,
        string resPath, string isoFile, string title, ResourceType resType,bool mp3ToWav)
    {
      try
      {
        #region 生成资源包

        // The package holds exactly one resource, so Resources[0] below is always present.
        ResourcePackage focusres = GetFoucsResPackage(imagePath, resType, title);
      
        var resource = focusres.Resources[0];
        #region 保存xaml资源文件

        var docList = new List<string>();
        List<UIElement> 课件文件元素列表 = new List<UIElement>();
        
        // Offsets center the image on the page, e.g. a 600x400 image gives left 100 and top 100;
        // an image larger than the page gives negative offsets.
        double dBookLeft = (bookWidth - pageImageSize.Width) / 2,
              dBookTop = (bookHeight - pageImageSize.Height) / 2;

        #region 图片信息

        ImageControl foucsImg;
        if (!string.IsNullOrEmpty(imagePath) && File.Exists(imagePath))
        {
          foucsImg = new ImageControl();
          foucsImg.FileName = Path.GetFileName(imagePath);
          foucsImg.Width = pageImageSize.Width;
          foucsImg.Height = pageImageSize.Height;
          // Hotspots take numbers 1..Count, so the image is numbered after all of them.
          foucsImg.Num = hotspots.Count + 1;
          foucsImg.IsSelected = false;
          foucsImg.IsGroup = false;
          foucsImg.ID = Guid.NewGuid();
          foucsImg.ParentID = Guid.Empty;
          Canvas.SetLeft(foucsImg, dBookLeft);
          Canvas.SetTop(foucsImg, dBookTop);
          课件文件元素列表.Add(foucsImg);
        }
        #endregion

        #region 图片点热区信息

        for (var i = 0; i < hotspots.Count; i++)
        {
          var dot = hotspots[i];
          AreaControl keyObj = new AreaControl();
          var FullFileName = string.Empty;
          // The WAV target keeps the audio's folder and base name, so dot.Audio must be a path
          // with a directory part.
          FullFileName = Path.Combine(Path.GetDirectoryName(dot.Audio), Path.GetFileNameWithoutExtension(dot.Audio) +".wav");

          if (mp3ToWav)
          {
            // On success the source file is deleted and the hotspot is repointed to the WAV; on
            // failure the original file is kept. Either way exactly one file per audio is queued
            // for encryption.
            if (AudioUtility.AuidoSimple(dot.Audio, FullFileName))
            {
              LogUtil.Log.Debug("电子书截卡片MP3转换成功:" + FullFileName);
              SafeDelete(dot.Audio);
              dot.Audio = FullFileName;
              docList.Add(FullFileName);
            }
            else
            {
              docList.Add(dot.Audio);
            }
          }
          else
          {
            docList.Add(dot.Audio);
          }
          
          // The second audio is optional; when present it goes through the same conversion as the
          // first.
          if (!string.IsNullOrEmpty(dot.SecondAudio))
          {
             FullFileName = Path.Combine(Path.GetDirectoryName(dot.SecondAudio), Path.GetFileNameWithoutExtension(dot.SecondAudio) + ".wav");

             if (mp3ToWav)
             {
               if (AudioUtility.AuidoSimple(dot.SecondAudio, FullFileName))
               {
                 LogUtil.Log.Debug("电子书截卡片MP3转换成功:" + FullFileName);
                 SafeDelete(dot.SecondAudio);
                 dot.SecondAudio = FullFileName;
                 docList.Add(FullFileName);
               }
               else
               {
                 docList.Add(dot.SecondAudio);
               }
             }
             else
             {
               docList.Add(dot.SecondAudio);
             }
          }
          // With one audio, the track is stored with an empty language; with two, both are
          // labelled and kept in separate collections.
          if (string.IsNullOrEmpty(dot.SecondAudio))
          {
            keyObj.FirstLanguageAudioInfoCollection.Add(new AudioInfo
                 {
                   Language = "",
                   FilePath = dot.Audio
                 });
          }
          else
          {
            keyObj.FirstLanguageAudioInfoCollection.Add(new AudioInfo
                {
                  Language = "汉语",
                  FilePath = dot.Audio
                });
            keyObj.SecondLanguageAudioInfoCollection.Add(new AudioInfo
                 {
                   Language = "维吾尔语",
                   FilePath = dot.SecondAudio
                 });
          }
           
          
          // The hotspot's own Z order, raised by one.
          keyObj.SetValue(Panel.ZIndexProperty, dot.ZIndex + 1);
          // A zero translation keeps the geometry at its own coordinates; GeometryTransform only
          // flattens it before it is stored as XAML path data.
          Transform transform = new TranslateTransform(0, 0);
          keyObj.HotAreaPathData = XamlWriter.Save(GeometryTransform(dot.Geometry, transform));
          // The control is placed at the geometry's bounding box, shifted by the same page offsets
          // as the image.
          Canvas.SetLeft(keyObj, dBookLeft + dot.Geometry.Bounds.Left);
          Canvas.SetTop(keyObj, dBookTop + dot.Geometry.Bounds.Top);
          keyObj.Width = dot.Geometry.Bounds.Width;
          keyObj.Height = dot.Geometry.Bounds.Height;
          keyObj.Num = i + 1;
          keyObj.IsSelected = false;
          keyObj.IsGroup = false;
          keyObj.ID = Guid.NewGuid();
          keyObj.ParentID = Guid.Empty;
          课件文件元素列表.Add(keyObj);
          // Pumps UI messages so the window stays responsive during long conversions.
          UIHelper.DoEvents();
        }
        #endregion

        string sXaml;
        #endregion
       
        #region 生成资源
        // Failures while writing files are logged with their own message and return false; the
        // outer catch covers building the elements.
        try
        {

          //生成资源目录
          GeneratorResourceDir(focusres, resPath);
          // Must run after GeneratorResourceDir, which sets LocalFilePath and renames the resource
          // code to "001" used in the path below.
          sXaml = SerializeUtil.SerializeToXaml(课件文件元素列表);

          //保存Resource.xaml
          string sResXamlFilename = focusres.LocalFilePath + "\\" + resource.IndexInfo.Code + "\\" + resource.IndexInfo.Code + ".xaml";
          // The XAML file lands at LocalFilePath\001\001.xaml.
          File.WriteAllText(sResXamlFilename, sXaml, Encoding.Unicode);
          resource.IndexInfo.ResourceFile = sResXamlFilename;

          //获取其他资源
          var files = Directory.GetFiles(resPath);
          // Only files directly inside resPath are added; the package folder is a subfolder and is
          // not picked up.
          if (files != null && files.Length > 0)
            docList.AddRange(files);
         
          LogUtil.Log.Info("-------------电子书截卡片开始生成加密资源----------");
          for (var index = 0; index < docList.Count; index++)
          {
            var codeString = docList[index];
            // Each queued file is encrypted under its own file name into the resource folder, next
            // to the XAML.
            DokanFile.EncryptFile(codeString,
                                  focusres.LocalFilePath + "\\" + resource.IndexInfo.Code + "\\" +
                                  Path.GetFileName(docList[index]), string.Empty);
            UIHelper.DoEvents();
          }
          LogUtil.Log.Info("-------------电子书截卡片加密资源生成完成----------");
          LogUtil.Log.Info("-------------电子书截卡片生成ISO资源包----------");
          // Builds the package file at isoFile from the whole package folder.
          ResourceAccess.MakeResourcePackageFile(isoFile, focusres, focusres.LocalFilePath, null);
          LogUtil.Log.Info("-------------电子书截卡片ISO资源包生成完成----------");
        }
        catch (Exception ex)
        {
          LogUtil.Log.Error("电子书截卡片失败！", ex);
          return false;
          
        }
         return true;
        
        #endregion

        #endregion
      }
      catch(Exception ex)
      {
        LogUtil.Log.Error(ex);
        return false;
      }

    }

    /// <summary>
    /// Deletion failures are swallowed and written to the console only, so a failed delete never
    /// stops the export.
    /// </summary>
    private static void SafeDelete(string file)
    {
      try
      {
        File.Delete(file);
      }
      catch
      {
        Console.WriteLine("Delete file:{0} failed", file);
      }
    }

    /// <summary>
    /// 获取截卡片资源包
    /// </summary>
    private static ResourcePackage GetFoucsResPackage(string imagePath, ResourceType resType = ResourceType.EBookSlice, string title = "新建课件资源包")
    {
      // Builds a package with one image resource. The "00" codes set here are replaced later by
      // GeneratorResourceDir.
      ResourcePackage package = new ResourcePackage();
      ResourceIndex info = new ResourceIndex();
      BookIndex bookIndex = new BookIndex();
      info.ID = Guid.NewGuid().ToString();
      info.Code = "00";
      info.CreateTime = DateTime.Now.ToString();
      info.Author = "匿名";
      info.Category = ResourceCategory.Card;
      // The package code is the package's own ID.
      info.PackageCode = info.ID;
      info.Book = bookIndex;
      info.Unit = "00";
      bookIndex.Code = "00";
      info.Course = "000";
      info.ResourceType = resType;
      info.Title = title;
      package.IndexInfo = info;

      //课件
      ResourceObject res = new ResourceObject();
      ResourceIndex resInfo = new ResourceIndex();
      resInfo.Code = "00";
      resInfo.Thumbnail = imagePath;
      resInfo.ResourceType = ResourceType.Image;
      resInfo.ID = Guid.NewGuid().ToString();
      resInfo.CreateTime = DateTime.Now.ToString();
      resInfo.PackageCode = package.IndexInfo.ID;
      resInfo.Book = bookIndex;
      resInfo.Unit = package.IndexInfo.Unit;
      resInfo.Course = package.IndexInfo.Course;
      resInfo.Category = ResourceCategory.Card;
      resInfo.Author = "匿名";
      resInfo.Title = package.IndexInfo.Title;
      resInfo.Keywords = resInfo.Title;
      // The description joins book fields that this method never sets, followed by the title.
      resInfo.Description = bookIndex.Grade + "," + bookIndex.Subject + "," + bookIndex.Publisher + "," + resInfo.Title;
      res.IndexInfo = resInfo;
      res.Width = bookWidth;
      res.Height = bookHeight; //课件大小
      package.Resources.Add(res);
      return package;
    }

    /// <summary>
    /// Bakes the transform into the coordinates. The transformed shape is saved to XAML, the text
    /// after the 9 characters of Figures=" up to the closing quote is cut out, and that path string
    /// is reparsed into a new geometry without a transform.
    /// </summary>
    public static Geometry GeometryTransform(Geometry shape, Transform transform)
    {
      PathGeometry normal = shape.GetFlattenedPathGeometry();
      PathGeometry clone = new PathGeometry(normal.Figures, normal.FillRule, transform);

      string xml = XamlWriter.Save(clone.GetFlattenedPathGeometry());
      int begin = xml.IndexOf("Figures=") + 9;
      int end = xml.IndexOf('"', begin);
      string data = xml.Substring(begin, end - begin);
      PathGeometry result = Geometry.Parse(data).GetFlattenedPathGeometry();
      // The parsed geometry gets the original fill rule back.
      result.FillRule = normal.FillRule;

      return result;
    }

    private static void GeneratorResourceDir(ResourcePackage resPackage, string TempPath)
    {
      // The package folder is TempPath plus the package ID; an existing one is deleted first so
      // old files do not carry over.
      string strResID = AudioUtility.GetPath(TempPath, resPackage.IndexInfo.ID.ToString());
      if (Directory.Exists(strResID))
      {
        AudioUtility.DeleteDir(strResID);
      }
      // Package code used in the package index.
      resPackage.IndexInfo.Code = "001"; //资源包编码
      if (!Directory.Exists(TempPath))
      {
        Directory.CreateDirectory(TempPath);
      }
      Directory.CreateDirectory(strResID);
      resPackage.LocalFilePath = strResID;

      //创建课件目录
      for (int i = 0, n = resPackage.Resources.Count; i < n; ++i)
      {
        ResourceObject resource = resPackage.Resources[i];
        // Resources are numbered from 001 in order, each in a folder of that name; the single
        // resource here becomes 001.
        resource.IndexInfo.Code = (i + 1).ToString("000"); //课件编码
        Directory.CreateDirectory(AudioUtility.GetPath(resPackage.LocalFilePath,
          resource.IndexInfo.Code));
      }
    }
  }
}
