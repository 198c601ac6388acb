/*
 * A user control that lets the user pick a phase and a subject and announces each choice through
 * ViewChangeEvent. The constructor loads both lists from VirLabManager, selects the first entry of
 * each and builds one radio button per entry in the stack_Phase and stack_Subject panels. Each
 * button's IsChecked is bound to the PhaseDP or SubjectDP dependency property through
 * CheckedConverter. The property decides which button shows as checked, and checking a button
 * writes its value back. A change to either property raises ViewChangeEvent with the new value and
 * the other property's current value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Model;
using VirLib;
namespace NewResourceThumbnail
{
    /// <summary>
    /// Stack_VirtualExperiment.xaml 的交互逻辑
    /// </summary>
    public partial class Stack_VirtualExperiment : UserControl
    {
        public event EventHandler<VirLabChangeViewEventArgs> ViewChangeEvent;

        public Stack_VirtualExperiment()
        {
            try
            {
                InitializeComponent();

                // The phase is set before its radios are built, and its change callback fires here
                // while CurrentSubject is still null, the property's default.
                Phases = VirLabManager.GetPhasesWithRes();
                if (Phases != null && Phases.Count > 0)
                {
                    CurrentPhase = Phases[0];
                    InitPhaseRadios();
                }

                // If either list is null or empty, its panel gets no buttons and its property
                // stays null; an exception while building is logged and leaves the control partly
                // filled.
                Subjects = VirLabManager.GetSubjectsWithRes();
                if (Subjects != null && Subjects.Count > 0)
                {
                    InitSubjectRadios();
                    CurrentSubject = Subjects[0];
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Error(ex.ToString());
            }
        }

        private List<string> Phases = new List<string>();
        private List<string> Subjects = new List<string>();
        /// <summary>
        /// Registered under the name PhaseDP, which is the path the radio-button bindings use. No
        /// default value is given, so the property starts as null and its first assignment triggers
        /// the callback.
        /// </summary>
        public static readonly DependencyProperty PhaseProperty = DependencyProperty.Register(
            "PhaseDP",
            typeof(string),
            typeof(Stack_VirtualExperiment),
            new PropertyMetadata((sender, e) =>
                {
                    Stack_VirtualExperiment svle = sender as Stack_VirtualExperiment;
                    string newPhase = (string)e.NewValue;
                    EventArgExtensions.Raise(new VirLabChangeViewEventArgs(newPhase, svle.CurrentSubject), sender, ref svle.ViewChangeEvent);
                }));

        /// <summary>
        /// The subject event carries the current phase and the new subject.
        /// </summary>
        public static readonly DependencyProperty SubjectProperty = DependencyProperty.Register(
           "SubjectDP",
           typeof(string),
           typeof(Stack_VirtualExperiment),
           new PropertyMetadata((sender, e) =>
           {
               Stack_VirtualExperiment svle = sender as Stack_VirtualExperiment;
               string newSubject = (string)e.NewValue;
               EventArgExtensions.Raise(new VirLabChangeViewEventArgs(svle.CurrentPhase, newSubject), sender, ref svle.ViewChangeEvent);
           }));

        public string CurrentPhase
        {
            get
            {
                return (string)GetValue(PhaseProperty);
            }
            set 
            {
                SetValue(PhaseProperty, value);
            }
        }

        public string CurrentSubject
        {
            get
            {
                return (string)GetValue(SubjectProperty);
            }
            set
            {
                SetValue(SubjectProperty, value);
            }
        }

        private List<string> GetPhases()
        {
            return new List<string>() { "初中", "高中"};
        }

        private List<string> GetSubjects()
        {
            return new List<string>() { "物理", "生物", "化学"};
        }

        /// <summary>
        /// Styles follow position: a single phase gets RBtn_gray; otherwise the first gets
        /// RBtn_Roundleft, the last RBtn_Roundright and any between RBtn_Roundcent, so three phases
        /// give left, cent, right.
        /// </summary>
        private void InitPhaseRadios()
        {
            int i = 0;
            string style;
            foreach (string phase in Phases)
            {                
                style = "RBtn_Roundcent";
                if (Phases.Count == 1)
                    style = "RBtn_gray";
                else if (i == 0)
                    style = "RBtn_Roundleft";
                else if (i == Phases.Count() - 1)
                    style = "RBtn_Roundright";
                stack_Phase.Children.Add(CreateRadioButton_Phase(phase, style));
                i++;
            }
        }

        private RadioButton CreateRadioButton_Phase(string phase, string style)
        {
            RadioButton rb = new RadioButton();
            // TryFindResource yields null for an unknown key, which leaves the button with its
            // default style.
            rb.Style = (Style)this.TryFindResource(style);
            rb.Tag = phase;
            rb.Width = 50;
            rb.Height = 27;
            rb.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            rb.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            rb.FontFamily = new FontFamily("Microsoft YaHei");
            rb.FontSize = 14;

            TextBlock tb = new TextBlock();
            tb.HorizontalAlignment = HorizontalAlignment.Stretch;
            tb.Text = phase;
            rb.Content = tb;

            InitBind(ref rb, "PhaseDP", phase);
            return rb;
        }

        /// <summary>
        /// All subject buttons share RBtn_gray and are spaced by a 30-unit left margin instead of
        /// using positional styles.
        /// </summary>
        private void InitSubjectRadios()
        {
            foreach (string subject in Subjects)
            {
                string style = "RBtn_gray";
                stack_Subject.Children.Add(CreateRadioButton_Subject(subject, style));
            }
        }

        private RadioButton CreateRadioButton_Subject(string subject, string style)
        {
            RadioButton rb = new RadioButton();
            rb.Style = (Style)this.TryFindResource(style);
            rb.Tag = subject;
            rb.Width = 50;
            rb.Height = 27;
            rb.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            rb.Margin = new System.Windows.Thickness(30, 0, 0, 0);
            rb.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            rb.FontFamily = new FontFamily("Microsoft YaHei");
            rb.FontSize = 14;

            TextBlock tb = new TextBlock();
            tb.HorizontalAlignment = HorizontalAlignment.Stretch;
            tb.Text = subject;
            rb.Content = tb;

            InitBind(ref rb, "SubjectDP", subject);
            return rb;
        }

        /// <summary>
        /// IsChecked binds two-way by default, so clicking a button runs ConvertBack, sets the
        /// property and so raises ViewChangeEvent; convertParameter is the value the button stands
        /// for. No GroupName is set, so the buttons sharing a panel form one group, and checking
        /// one unchecks the others.
        /// </summary>
        private void InitBind(ref RadioButton rb, string property, object convertParameter)
        {
            Binding bd = new Binding();
            bd.Path = new PropertyPath(property);
            bd.Source = this;
            bd.Converter = new CheckedConverter();
            bd.ConverterParameter = convertParameter;
            rb.SetBinding(RadioButton.IsCheckedProperty, bd);
        }
    }

    /// <summary>
    /// Maps a string property to one radio button's checked state, using the binding's
    /// ConverterParameter as that button's value.
    /// </summary>
    public class CheckedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A button is checked only when the property and the parameter have equal text; a null
            // on either side reads as unchecked.
            if (value != null && parameter != null)
            {
                if (value.ToString() == parameter.ToString())
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// 返回转换值。
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A newly checked button writes its parameter to the property, while an unchecked one
            // returns DoNothing, so the value written by the checked button is kept.
            if (value.Equals(true))
            {
                return parameter;
            }
            else
            {
                return System.Windows.Data.Binding.DoNothing;
            }
        }
    }
}
