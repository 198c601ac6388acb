/*
 * Builds a WPF icon button for a content group or a media view. It picks a style resource key and
 * a packed image path in two passes, and applies them only once the template is loaded. Each group
 * constructor runs InitData, which maps the UI type, the attachment's file extension or the media
 * kind to a default key and icon. It then runs LoadStyle, which lets the group's layout values or
 * a poly_-prefixed StyleCollection override them. The Loaded handler finds the named template
 * parts, applies style, icon and title, and widens the control to fit the title. Clicks go through
 * Update, which toggles the shared _buttonDown flag, and UpdateVideoStyle reuses the same fields
 * once the parts have been found.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Runtime.InteropServices;
using ComponentInterface;

namespace ComponentBase
{
    /// <summary>
    /// Button whose style and icon are chosen once from the group's UI type, the attached file's
    /// extension or the media kind. Only audio and Polymer buttons swap icons on click.
    /// </summary>
    [GuidAttribute("19958325-7515-419B-9D87-30EF4EAF1C49")]
    public class PopButton : Button
    {
        private const int BTN_WIDTH = 44;
        private const int BTN_HEIGHT = 46;
        private const int MARGIN_WIDTH = 20;

        /// <summary>
        /// Names of the parts the control template must contain. The Loaded handler casts what
        /// FindName returns to Button, Image and TextBlock.
        /// </summary>
        private const string BUTTON_NAME = "pop_btn";
        private const string IMAGE_NAME = "pop_img";
        private const string TITLE_NAME = "pop_title";

        /// <summary>
        /// Style resource keys, resolved with FindResource from this control's resource scope.
        /// InitData, LoadStyle and UpdateVideoStyle decide which one applies.
        /// </summary>
        private const string STYLE_1 = "mu_btn";
        private const string STYLE_2 = "vi_btn";
        private const string STYLE_2_1 = "vi_inside_btn";
        private const string STYLE_3 = "yx_btn";
        private const string STYLE_4 = "pic_btn";
        private const string STYLE_5 = "jh_btn2";
        private const string STYLE_GREEN = "green_btn";
        private const string STYLE_OFFICE = "office_btn";
        private const string MULTI_CHOICE_STYLE = "m_ic_btn";

        /// <summary>
        /// Icon paths relative to the ComponentBase assembly. Each is appended to the pack URI
        /// prefix for that assembly when it is loaded.
        /// </summary>
        private const string MULTI_CHOICE_IMG = "images/mc_ic.png";
        private const string VIDEO_IMG = "images/f_ic.png";
        private const string IMAGE_IMG = "images/p_ic.png";
        private const string INTERACTIVE_IMG = "images/ys_ic.png";
        private const string AUDIO_PLAY_IMG = "images/y_plaly.png";
        private const string AUDIO_STOP_IMG = "images/y_stop.png";
        private const string JH_OFF_IMG = "images/jh_ic.png";
        private const string JH_ON_IMG = "images/jh_ic2.png";
        private const string WORD_IMG = "images/ic_word.png";
        private const string PPT_IMG = "images/ic_ppt.png";
        private const string EXCEL_IMG = "images/ic_excel.png";
        private const string PDF_IMG = "images/ic_pdf.png";
        private const string TXT_IMG = "images/ic_txt.png";
        private const string FLASH_IMG = "images/ic_flash.png";
        private const string GEOPAD_IMG = "images/ic_geopad.png";
        private const string GALLERY_IMG = "images/ic_gallery.png";
        /*Evaluate Card Type*/
        private const string POETRY_IMG = "images/ic_poetry.png";
        private const string EVALUATE_IMG = "images/ic_card.png";
        private const string READ_IMG = "images/ic_reading.png";
        private const string DIALOGUE_IMG = "images/ic_dialogue.png";
        /*Evaluate Card Type*/
        private const string UNSUPPORT_IMG = "images/f_ic2.png";
        private const string CLASSTEST_IMG = "images/ic_stcs.png";
        /// <summary>
        /// Same file as UNSUPPORT_IMG. It also serves as the icon for attachments whose extension
        /// matches no case in InitData.
        /// </summary>
        private const string STANDCARD_IMG = "images/f_ic2.png";
        private const string CHM_IMG = "images/ic_chm.png";
        private const string HTML_IMG = "images/ic_htm.png";
        private const string RTF_IMG = "images/ic_rtf.png";
        private const string NOTE_IMG = "images/ic_note.png";

        /// <summary>
        /// The icon InitData chose, saved by LoadStyle when a layout icon replaces it, so the
        /// Loaded handler can fall back to it if the layout icon fails to load.
        /// </summary>
        private string _imgSourceOld = string.Empty;
        /// <summary>
        /// Current icon path. InitData and LoadStyle set it, and Update and UpdateVideoStyle
        /// rewrite it. When it is empty, the Loaded handler leaves the template's image untouched.
        /// </summary>
        private string _imgSourceStr = string.Empty;
        /// <summary>
        /// Current style key. When it is empty, the Loaded handler keeps the template's own style.
        /// </summary>
        private string _btnStyle = string.Empty;
        private string _title = string.Empty;

        /// <summary>
        /// Key prefix for StyleCollection entries. Its entry for POP switches LoadStyle over to the
        /// collection's image, css and title.
        /// </summary>
        private static string STYLR_TAG = "poly_";
        private static string CSS_TAG = "css";
        private static string TITLE_TAG = "title";

        private GroupUIType _uitype;
        /// <summary>
        /// True while the down icon is shown (stop for audio, jh_ic2 for Polymer). Only Update
        /// flips it, and SetClicked overwrites it just before Update toggles it.
        /// </summary>
        private bool _buttonDown;

        private Button _button = null;
        private Image _img = null;

        /// <summary>
        /// Set only by the ViewIconType constructor. A mini button gets the mini_btn style, and its
        /// icon is cleared wherever the icon is set.
        /// </summary>
        private bool _isMiniButton;
        /// <summary>
        /// Stays Unknown for group-built buttons, so the media switches in InitData and Update
        /// match only for buttons built from a MediaViewType.
        /// </summary>
        private MediaViewType _mediaType = MediaViewType.Unknown;

        static PopButton()
        {
            // Points the default style key at this type, so WPF takes the template from a style
            // keyed by PopButton in the theme resources. That template must supply the named
            // parts.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PopButton), new FrameworkPropertyMetadata(typeof(PopButton)));
        }

        public PopButton(GroupUIInfo group, StyleCollection styles)
        {
            // Read before InitData, because InitData's switch depends on it.
            _uitype = group.GetUIType();

            // InitData must run before LoadStyle, because LoadStyle overrides InitData's style and
            // icon and saves its icon as the fallback.
            InitData(group);
            LoadStyle(group, styles);

            // Template parts can only be reached after loading, so style, icon and title are
            // applied in the Loaded handler.
            this.Loaded += new RoutedEventHandler(PopButtonLoaded);
            this.Click += new RoutedEventHandler(Button_Click);
        }

        public PopButton(GroupUIInfo group, StyleCollection styles, ViewIconType iconType)
        {
            _uitype = group.GetUIType();

            InitData(group);
            LoadStyle(group, styles);

            if (iconType == ViewIconType.Mini)
            {
                _isMiniButton = true;
            }


            this.Loaded += new RoutedEventHandler(PopButtonLoaded);
            this.Click += new RoutedEventHandler(Button_Click);
        }

        public PopButton(MediaViewType mediaType)
        {
            // Set before InitData so its second switch can pick the media style. _uitype keeps its
            // default value, and no StyleCollection or layout values are read.
            _mediaType = mediaType;

            InitData(null);

            this.Loaded += new RoutedEventHandler(PopButtonLoaded);
            this.Click += new RoutedEventHandler(Button_Click);
        }


        /// <summary>
        /// The template parts exist only after ApplyTemplate, so _button and _img stay null until
        /// this handler runs. It runs on the first Loaded only, so a button re-added to the tree
        /// does not widen its title again.
        /// </summary>
        private void PopButtonLoaded(object sender, RoutedEventArgs e)
        {
            this.Loaded -= new RoutedEventHandler(PopButtonLoaded);
            // Forces the template to be built so FindName can return its parts.
            this.ApplyTemplate();

            // Both casts assume the template holds a Button named pop_btn and an Image named
            // pop_img. Update and UpdateVideoStyle reuse these references.
            _button = (Button)this.Template.FindName(BUTTON_NAME, this);
            _img = (Image)this.Template.FindName(IMAGE_NAME, this);
            
            
           
            

            // The type style goes on first; with none chosen (empty key) the template's style stays.
            // A mini button then replaces it with mini_btn and shows no icon.
            if (!string.IsNullOrEmpty(_btnStyle))
                _button.Style = (Style)this.FindResource(_btnStyle);

            if (_isMiniButton)
            {
                _button.Style = (Style)this.FindResource("mini_btn");
            }

            if (!string.IsNullOrEmpty(_imgSourceStr))
            {

                try
                {
                    // The path resolves to a resource of the ComponentBase assembly, for example
                    // images/y_plaly.png for an audio button.
                    _img.Source = new BitmapImage(new Uri("pack://application:,,,/ComponentBase;component/" + _imgSourceStr, UriKind.RelativeOrAbsolute));

                    // A mini button loads the icon and then clears it, so it shows no icon.
                    if (_isMiniButton)
                    {
                        _img.Source = null;
                    }

                }
                catch
                {
                    // If building the layout icon throws, the InitData icon saved in _imgSourceOld
                    // is tried instead. It is empty when LoadStyle did not replace the icon, and
                    // then the image stays as it was.
                    if (!string.IsNullOrEmpty(_imgSourceOld))
                    {
                        _img.Source = new BitmapImage(new Uri("pack://application:,,,/ComponentBase;component/" + _imgSourceOld, UriKind.RelativeOrAbsolute));
                    }
                }
            }

            // The title comes from the group's layout or from the StyleCollection. An empty title
            // leaves the template's text and width alone.
            if (!string.IsNullOrEmpty(_title))
            {
                TextBlock titlebtn = (TextBlock)this.Template.FindName(TITLE_NAME, this);
                titlebtn.Text = _title;

                // Same element as _button.
                Button bgbtn = (Button)this.Template.FindName(BUTTON_NAME, this);

                // The measured text width plus 20 is added to the inner button, and the whole
                // control is set to twice that. For example, an inner width of 44 and text
                // measuring 60 give 44 + 80 = 124 and a control width of 248.
                double ww = Utils.Utils.TextWidthHelper.MeasureTextWidth(_title, titlebtn.FontSize, titlebtn.FontFamily.ToString()) + 20;
                bgbtn.Width += ww;
                this.Width = bgbtn.Width * 2;
                
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Every click goes through Update, which does nothing for types with no second icon.
            Update();
        }

        private void LoadStyle(GroupUIInfo group, StyleCollection styles)
        {
            // Layout values are read first: the POP entry gives the icon path, css a style key and
            // title the caption.
            string imageSource = group.GetLayoutStyle(LayoutInfo.POP);
            string cssSource = group.GetLayoutStyle(CSS_TAG);
            _title = group.GetLayoutStyle(TITLE_TAG);

            // When the collection has the poly_ POP entry, it wins over the group. Css and title
            // are cleared first, so entries missing from the collection do not fall back to the
            // group's values.
            if (styles != null && styles.ContainsKey(STYLR_TAG + LayoutInfo.POP))
            {
                cssSource = string.Empty;
                _title = string.Empty;

                imageSource = styles[STYLR_TAG + LayoutInfo.POP];

                styles.TryGetValue(STYLR_TAG + CSS_TAG, out cssSource);
                styles.TryGetValue(STYLR_TAG + TITLE_TAG, out _title);
            }

            // An empty icon keeps InitData's icon. Otherwise InitData's icon moves to
            // _imgSourceOld as the load fallback.
            if (!string.IsNullOrEmpty(imageSource))
            {
                _imgSourceOld = _imgSourceStr;
                _imgSourceStr = imageSource;
            }

            // Css overrides the InitData style only when it is non-empty and TryFindResource finds
            // it; an unknown key keeps the InitData style.
            if (!string.IsNullOrEmpty(cssSource) && this.TryFindResource(cssSource) != null)
            {
                _btnStyle = cssSource;
            }
        }

        
        private void InitData(GroupUIInfo uiInfo)
        {
            // Chooses style and icon from the group's UI type. Types not listed leave both empty
            // unless the media switch or LoadStyle sets them.
            switch (_uitype)
            {
                //T_Image
                case GroupUIType.ImageCtrl:
                    _btnStyle = STYLE_GREEN;
                    _imgSourceStr = IMAGE_IMG;
                    break;

                //T_Audio
                case GroupUIType.Audio:
                    _btnStyle = STYLE_1;
                    _imgSourceStr = AUDIO_PLAY_IMG;
                    break;

                //T_Video
                case GroupUIType.Video:
                    _btnStyle = STYLE_1;
                    _imgSourceStr = VIDEO_IMG;
                    break;

                //T_Flash
                case GroupUIType.Flash:
                    _btnStyle = STYLE_1;
                    _imgSourceStr = FLASH_IMG;
                    break;

                //T_Geopad
                case GroupUIType.GeoPad:
                    _btnStyle = STYLE_OFFICE;
                    _imgSourceStr = GEOPAD_IMG;
                    break;

                //T_WhiteBoard
                case GroupUIType.Note:
                    _btnStyle = STYLE_OFFICE;
                    _imgSourceStr = NOTE_IMG;
                    break;

                //T_EvaluateCard
                case GroupUIType.Evaluate:

                    // Evaluate groups must be EvaluateControlInfo for EvalCardType to be read. The
                    // card type is matched ignoring case under the current culture. A null or
                    // unknown type falls through to the generic card icon, and every branch uses
                    // the same style.
                    string type = (uiInfo as EvaluateControlInfo).EvalCardType;

                    if (string.Equals(type, "poem", StringComparison.CurrentCultureIgnoreCase))
                    {
                        _btnStyle = STYLE_2;
                        _imgSourceStr = POETRY_IMG;
                    }
                    else if (string.Equals(type, "immitate", StringComparison.CurrentCultureIgnoreCase))
                    {
                        _btnStyle = STYLE_2;
                        _imgSourceStr = READ_IMG;
                    }
                    else if (string.Equals(type, "classtest", StringComparison.CurrentCultureIgnoreCase))
                    {
                        _btnStyle = STYLE_2;
                        _imgSourceStr = CLASSTEST_IMG;
                    }
                    else if (string.Equals(type, "situ", StringComparison.CurrentCultureIgnoreCase))
                    {
                        _btnStyle = STYLE_2;
                        _imgSourceStr = DIALOGUE_IMG;
                    }
                    else if (string.Equals(type, "standardcard", StringComparison.CurrentCultureIgnoreCase))
                    {
                        _btnStyle = STYLE_2;
                        _imgSourceStr = STANDCARD_IMG;
                    }
                    else
                    {
                        _btnStyle = STYLE_2;
                        _imgSourceStr = EVALUATE_IMG;
                    }
                    break;

                //T_StandardCard
                case GroupUIType.StandardCard:
                    _btnStyle = STYLE_2;
                    _imgSourceStr = EVALUATE_IMG;
                    break;

                //T_MediaPort: a video player's page (MediaViewType)
                case GroupUIType.MediaPort:
                    _btnStyle = STYLE_1;
                    _imgSourceStr = VIDEO_IMG;
                    break;

                //T_Gallery
                case GroupUIType.Gallery:
                    _btnStyle = STYLE_GREEN;
                    _imgSourceStr = GALLERY_IMG;
                    break;

                //T_Attachment
                case GroupUIType.Proc3rd:

                    // A missing or non-Process3rdInfo group, or a source with no extension, leaves
                    // style and icon empty.
                    if (uiInfo == null)
                        break;

                    Process3rdInfo process = uiInfo as Process3rdInfo;

                    if (process == null)
                        break;

                    // GetExtension keeps the dot, and ToLower below makes the match
                    // case-insensitive. A source named report.DOCX gives .docx, so the office
                    // style and the Word icon.
                    string extension = System.IO.Path.GetExtension(process.Source);

                    if (!string.IsNullOrEmpty(extension))
                    {
                        switch (extension.ToLower())
                        {
                            case ".doc":
                            case ".docx":
                                {
                                    _btnStyle = STYLE_OFFICE;
                                    _imgSourceStr = WORD_IMG;
                                }
                                break;

                            case ".ppt":
                            case ".pptx":
                            case ".pps":
                            case ".ppsx":
                                {
                                    _btnStyle = STYLE_OFFICE;
                                    _imgSourceStr = PPT_IMG;
                                }
                                break;

                            //Excel
                            case ".xls":
                            case ".xlsx":
                                {
                                    _btnStyle = STYLE_OFFICE;
                                    _imgSourceStr = EXCEL_IMG;
                                }
                                break;

                            //PDF
                            case ".pdf":
                                {
                                    _btnStyle = STYLE_OFFICE;
                                    _imgSourceStr = PDF_IMG;
                                }
                                break;

                            //Text
                            case ".txt":
                                {
                                    _btnStyle = STYLE_OFFICE;
                                    _imgSourceStr = TXT_IMG;
                                }
                                break;

                            case ".chm":
                                {
                                    _btnStyle = STYLE_OFFICE;
                                    _imgSourceStr = CHM_IMG;
                                }
                                break;

                            case ".rtf":
                                {
                                    _btnStyle = STYLE_OFFICE;
                                    _imgSourceStr = RTF_IMG;
                                }
                                break;

                            case ".html":
                            case ".htm":
                            case ".mht":
                                {
                                    _btnStyle = STYLE_OFFICE;
                                    _imgSourceStr = HTML_IMG;
                                }
                                break;

                            // Any other extension still gets the office style, with the icon
                            // shared with standard cards.
                            default:
                                {
                                    _btnStyle = STYLE_OFFICE;
                                    _imgSourceStr = STANDCARD_IMG;
                                }
                                break;
                        }
                    }

                    break;
            }

            // Runs after the UI-type switch, so for a media-built button the media kind has the
            // last word. With MediaViewType.Unknown, neither case matches.
            switch (_mediaType)
            {
                //MultiChoice Button
                case MediaViewType.MultiChoice:
                    _btnStyle = MULTI_CHOICE_STYLE;
                    _imgSourceStr = MULTI_CHOICE_IMG;
                    break;

                //JH Button
                case MediaViewType.Polymer:
                    _btnStyle = STYLE_5;
                    _imgSourceStr = JH_OFF_IMG;
                    break;
            }
        }

        /// <summary>
        /// Toggles between the up and down icons. Only Audio and Polymer change anything.
        /// For other types, and before the Loaded handler has found _button, _buttonDown never
        /// flips.
        /// </summary>
        private void Update()
        {
            bool isUpdated = false;
            // Trace for audio starting up: the first click sets the stop icon and _buttonDown
            // true, and the second sets the play icon and false. For Polymer the same happens with
            // jh_ic2 and jh_ic.
            if (!_buttonDown)
            {
                switch (_uitype)
                {
                    //T_Audio
                    case GroupUIType.Audio:
                        _imgSourceStr = AUDIO_STOP_IMG;
                        isUpdated = true;
                        break;
                }

                switch (_mediaType)
                {
                    case MediaViewType.Polymer:
                        _imgSourceStr = JH_ON_IMG;
                        isUpdated = true;
                        break;
                }
            }
            else
            {
                switch (_uitype)
                {
                    //T_Audio
                    case GroupUIType.Audio:
                        _imgSourceStr = AUDIO_PLAY_IMG;
                        isUpdated = true;
                        break;
                }

                switch (_mediaType)
                {
                    case MediaViewType.Polymer:
                        _imgSourceStr = JH_OFF_IMG;
                        isUpdated = true;
                        break;
                }
            }

            // The style is reapplied along with the icon so a mini button keeps mini_btn. A click
            // before Loaded rewrites _imgSourceStr, which the Loaded handler then shows, but
            // leaves _buttonDown as it was.
            if (isUpdated)
            {
                if (_button != null)
                {
                    _button.Style = (Style)this.FindResource(_btnStyle);
                    _img.Source = new BitmapImage(new Uri("pack://application:,,,/ComponentBase;component/" + _imgSourceStr, UriKind.RelativeOrAbsolute));
                    if (_isMiniButton)
                    {
                        _img.Source = null;
                        _button.Style = (Style)this.FindResource("mini_btn");
                    }

                    _buttonDown = !_buttonDown;
                }
                
            }
        }

        /// <summary>
        /// Call only after the Loaded handler, since _img and _button are used directly. Inside
        /// gives a 100x100 button with no icon. Any other play type gives 58x60 with the video icon
        /// for Video and the flash icon for every other UI type.
        /// </summary>
        public void UpdateVideoStyle(ViewPlayType playtype,GroupUIType uitype)
        {
            //inside
            if (playtype == ViewPlayType.Inside)
            {
                // The fields are updated too, keeping them in line with what is shown. An empty
                // path means no icon.
                _btnStyle = STYLE_2_1;
                _imgSourceStr = string.Empty;
                _img.Source = null;

                this.Height = 100;
                this.Width = 100;
            }
            else
            {
                this.Height = 60;
                this.Width = 58;

                _btnStyle = STYLE_1;
                _imgSourceStr = uitype == GroupUIType.Video ? VIDEO_IMG : FLASH_IMG;

                // Loaded as a ComponentBase resource, the same way as in the Loaded handler.
                _img.Source = new BitmapImage(new Uri("pack://application:,,,/ComponentBase;component/" + _imgSourceStr, UriKind.RelativeOrAbsolute));

            }
           // One style assignment serves both branches. FindResource throws if the key cannot be
           // resolved from this control.
           _button.Style = (Style)this.FindResource(_btnStyle);
        }

        public void Reset()
        {
            // Only a down button is toggled back. A button that is already up is left alone, so a
            // second call does nothing.
            if (_buttonDown) 
                Update();
        }

        public void SetClicked(bool isClicked)
        {
            // The argument is the state Update toggles from. On an audio button, SetClicked(true)
            // shows the play icon and leaves _buttonDown false, while SetClicked(false) shows the
            // stop icon and leaves it true. For other types, or before Loaded, the flag stays as
            // passed.
            _buttonDown = isClicked;
            Update();
        }
    }
}
