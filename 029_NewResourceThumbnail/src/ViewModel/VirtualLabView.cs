/*
 * Shows virtual-lab resources for one phase and subject, fetched from VirLabManager on ViewThread
 * and pushed into ResourceItems on the UI dispatcher. The constructor picks the first phase and
 * subject that have resources and loads them at once. Filtering does not happen in place:
 * HandleFilter reads a "phase|subject" string, reloads from that pair and returns no predicate.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using ComponentBox;
using Model;
using VirLib;
using WhiteboardModel;

namespace NewResourceThumbnail.ViewModel
{
    internal class VirtualLabView : ResourceViewBase
    {
        public string CurrentPhase { get; set; }
        public string CurrentSubject { get; set; }
        public VirtualLabView()
        {
            Init();
            ShowResources(CurrentPhase, CurrentSubject);
        }

        #region Methods

        public override void OpenItem(ResourceItem item)
        {
            OnResourceItemsSelected(new ResourceItemsSelectedEventArgs(new List<ResourceItem> { item },
                FileSource.CustomCourse));
        }

        /// <summary>
        /// Turns off filtering, sorting, path display and management, then picks the defaults; any
        /// exception is logged and the constructor still loads.
        /// </summary>
        private void Init()
        {
            try
            {
                CanFilterByPinYin = false;
                CanFilter = false;
                CanSort = false;
                ShowCureentPath = false;
                CanManageResource = false;
               
                var phases = VirLabManager.GetPhasesWithRes();
                if (phases != null && phases.Count > 0)
                {
                    CurrentPhase = phases[0];
                }
                var subjects = VirLabManager.GetSubjectsWithRes();
                if (subjects != null && subjects.Count > 0)
                {
                    CurrentSubject = VirLabManager.GetSubjectsWithRes()[0];
                }
         
                // If no phase or subject was found, null concatenates as empty, so Filter can be
                // "|".
                Filter = CurrentPhase + "|" + CurrentSubject;

            }
            catch (Exception ex)
            {
                Logger.Log.Error("资源库虚拟实验Init() 异常[{0}].", ex.ToString());
            }
        }

        private void ShowResources(string phase, string subject)
        {
            // IsBusy is set on the calling thread and cleared on the dispatcher once the items are
            // shown.
            IsBusy = true;

            // Assigning ViewThread aborts any earlier load, so only the last requested pair fills
            // the view.
            ViewThread = new Thread(() =>
            {
                List<VirLib.Model.Resource> resources = VirLabManager.GetResources(phase, subject);
                ObservableCollection<ResourceItem> items = GetResoruceItems(resources);
                UIDispatcher.Invoke(new Action(() =>
                {
                    RemotePager = false;
                    CanSort = false;
                    CanFilter = false;
                    RefleshView(items);
                    IsBusy = false;
                }));
            });
            ViewThread.Start();
        }

        private ObservableCollection<ResourceItem> GetResoruceItems(List<VirLib.Model.Resource> resources)
        {
            ObservableCollection<ResourceItem> resourceItems = new ObservableCollection<ResourceItem>();
            foreach (var resource in resources)
            {
                var resourceItem = new ResourceItem(resource);
                resourceItems.Add(resourceItem);
            }
            return resourceItems;
        }

        private void RefleshView(ObservableCollection<ResourceItem> resourceItems)
        {
            ResourceItems = resourceItems;
        }

        public override Predicate<object> HandleFilter(ResourceSelectionMode selectionMode, object filter)
        {
            // A null filter changes nothing and reloads nothing.
            if (filter == null)
            {
                return null;
            }

            Filter = filter;
            var str = filter.ToString();
            // The text must contain '|', otherwise reading the second part throws;
            // "Junior|Physics" reloads phase "Junior" and subject "Physics".
            var strArray = str.Split('|');
            string phase = strArray[0];
            string subject = strArray[1];
            CurrentPhase = phase;
            CurrentSubject = subject;
            ShowResources(phase, subject);
            return null;
        }

        #endregion
    }
}
