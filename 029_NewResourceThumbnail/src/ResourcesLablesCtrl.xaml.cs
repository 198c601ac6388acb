/*
 * Builds one ResourceLableItemCtrl per ViewCategory member at construction, stacks them in
 * stackPanel and keeps them in a list.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Reflection;

namespace NewResourceThumbnail
{
    /// <summary>
    /// ResourcesLabelCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class ResourcesLabelCtrl : UserControl
    {
        List<ResourceLableItemCtrl> radios = new List<ResourceLableItemCtrl>();
        public ResourcesLabelCtrl()
        {
            InitializeComponent();
            InitRadios();
        }

        private void InitRadios()
        {
            // The public static fields of an enum are its members, so this yields one control per
            // value, in the order reflection returns them. Each control gets a fresh GUID string
            // as its ID.
            FieldInfo[] fs = typeof(ViewCategory).GetFields(BindingFlags.Public | BindingFlags.Static);
            foreach (FieldInfo f in fs)
            {
                ViewCategory cg = (ViewCategory)Enum.Parse(typeof(ViewCategory), f.Name, true);
                string ID = Guid.NewGuid().ToString();
                ResourceLableItemCtrl rd = new ResourceLableItemCtrl(cg,ID);
                radios.Add(rd);
                this.stackPanel.Children.Add(rd);
            }
        }
     }
}
