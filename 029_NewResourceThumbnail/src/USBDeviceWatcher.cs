/*
 * Keeps an observable list of ready USB-disk and CD-ROM drives, refreshed whenever a USBDetector
 * hooked into a window's message loop reports a state change. The constructor hooks the window,
 * registers device notification and starts the first refresh. Each refresh runs on a new thread
 * under a static lock, rebuilds DriveList and raises DriveListChangedEvent with the list as
 * sender, even after an error.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Threading;
using System.Windows.Interop;

namespace NewResourceThumbnail
{
	public class USBDeviceWatcher
	{
		/// <summary>
		/// Static, so refreshes from all watcher instances run one at a time.
		/// </summary>
		private static readonly object _locker = new object();

		private readonly USBDetector _usbDetector;

		/// <summary>
		/// Cleared and filled on refresh worker threads, not on the thread that created it, so its
		/// collection-changed notifications arrive on those threads.
		/// </summary>
		public ObservableCollection<DriveInfo> DriveList;

		public event EventHandler DriveListChangedEvent;

		public USBDeviceWatcher(IntPtr handle)
		{
			DriveList = new ObservableCollection<DriveInfo>();
			_usbDetector = new USBDetector();
			_usbDetector.StateChanged += USBDetectorStateChanged;
			InitUSBDeviceNotification(handle);
		}

		private void InitUSBDeviceNotification(IntPtr handle)
		{
			// A zero handle falls back to the process's main window; if that is also zero, it
			// throws.
			if (handle == IntPtr.Zero)
			{
				handle = Process.GetCurrentProcess().MainWindowHandle;
			}
			if (handle == IntPtr.Zero)
			{
				throw new Exception("can not get window handle!");
			}
			HwndSource hwndSource = HwndSource.FromHwnd(handle);
			HwndSourceHook hwndSourceHook = _usbDetector.HwndHandler;
			// FromHwnd gives null for a window that has no HwndSource, which throws. The hook is
			// added before device notification is registered.
			if (hwndSource != null)
			{
				hwndSource.AddHook(hwndSourceHook);
				_usbDetector.RegisterDeviceNotification(handle);
			}
			else
			{
				throw new Exception("hook is null");
			}
			RefreshDriveList();
		}

		public void RefreshDriveList()
		{
			new Thread(delegate ()
			{
				lock (_locker)
				{
					try
					{
						// After an error the list can stay partly filled.
						DriveList.Clear();
						Stopwatch stopwatch = new Stopwatch();
						stopwatch.Start();
						List<string> uSBDriveNameList = GetUSBDriveNameList();
						// Combines the drive names found through WMI with every CD-ROM drive and
						// sorts them by name, so "F:" follows "D:\". Only ready drives are kept,
						// so an empty CD drive is left out.
						List<DriveInfo> list = uSBDriveNameList.Select((string usbDriveName) => new DriveInfo(usbDriveName)).ToList();
						DriveInfo[] drives = DriveInfo.GetDrives();
						DriveInfo[] array = drives.Where((DriveInfo driveInfo) => driveInfo.DriveType == DriveType.CDRom).ToArray();
						list.AddRange(array);
						list.Sort((DriveInfo driveA, DriveInfo driveB) => driveA.Name.CompareTo(driveB.Name));
						foreach (DriveInfo item in list)
						{
							if (item.IsReady)
							{
								DriveList.Add(item);
							}
						}
						stopwatch.Stop();
					}
					catch (Exception err)
					{
						Logger.Log.Error("ResourcePanel.RefreshDriveList Error[{0}]", err.Message);
					}
					// Raised once the refresh is done, on the worker thread, which holds the lock
					// (and so the refreshed list) until the listeners return.
					new EventArgs().Raise(DriveList, ref DriveListChangedEvent);
				}
			}).Start();
		}

		/// <summary>
		/// Follows each USB disk drive to its partitions and their logical disks and collects the
		/// disk names. On an error it logs and returns whatever was collected so far.
		/// </summary>
		private List<string> GetUSBDriveNameList()
		{
			List<string> list = new List<string>();
			try
			{
				using (ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher("SELECT Caption, DeviceID, Status, Name, Description FROM Win32_DiskDrive WHERE InterfaceType='USB'"))
				{
					ManagementObjectCollection managementObjectCollection = managementObjectSearcher.Get();
					try
					{
						foreach (ManagementObject item in managementObjectCollection)
						{
							ManagementObject managementObject = item;
							foreach (ManagementObject item2 in managementObject.GetRelated("Win32_DiskPartition"))
							{
								list.AddRange(item2.GetRelated("Win32_LogicalDisk").Cast<ManagementBaseObject>().Select((ManagementBaseObject logicalDisk) => logicalDisk["Name"].ToString()));
							}
						}
					}
					finally
					{
						if (managementObjectCollection != null)
						{
							((IDisposable)managementObjectCollection).Dispose();
						}
					}
				}
			}
			catch (Exception err)
			{
				Logger.Log.Error("ResourcePanel.GetUSBDriveNameList Error[{0}]", err.Message);
			}
			return list;
		}

		/// <summary>
		/// Any detector state change triggers a full refresh on a new thread.
		/// </summary>
		private void USBDetectorStateChanged(object sender, USBStateChangedEventArgs e)
		{
			RefreshDriveList();
		}
	}
}
