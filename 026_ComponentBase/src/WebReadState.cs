/*
 * Bundles a web request, a read stream, a byte buffer and a memory stream into one internal object
 * with public fields and no behavior.
 */
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using ComponentInterface;
using CommonUtils;

namespace ComponentBase
{
    #region Event class and delegate

    internal class WebReadState
    {
        public WebRequest webRequest;
        public MemoryStream memoryStream;
        public Stream readStream;
        public byte[] buffer;
    }


    #endregion

}
