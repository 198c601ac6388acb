/*
 * Keeps a browser-style navigation history as a list of HistoryDirItem values plus a current
 * index. PushDir either adds a level, dropping forward entries, or swaps the current entry when
 * moving between two books or two units. PopDir removes the current level, while Previous and Next
 * only move the index. Every change goes through the CurrentDir setter, which refreshes
 * PreviousDir, NextDir and CurrentShowDir from the list and index, so the index must be updated
 * before CurrentDir is assigned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using Model;

namespace NewResourceThumbnail
{
    /// <summary>
    /// Immutable history entry holding the text to show, the underlying directory object, its type
    /// and the result page. Equality ignores PageIndex, so the same directory on another page
    /// counts as equal.
    /// </summary>
    public sealed class HistoryDirItem
    {
        public HistoryDirItem(string showName, object realDir, DirType dirType, int pageIndex)
        {
            ShowName = showName;
            RealDir = realDir;
            DirType = dirType;
            PageIndex = pageIndex;
        }
        /// <summary>
        /// 用于界面显示的当前目录
        /// </summary>
        public string ShowName
        {
            get;
            private set;
        }
        /// <summary>
        /// 当前目录的真正数据
        /// </summary>
        public object RealDir
        {
            get;
            private set;
        }
        /// <summary>
        /// 当前显示的结果的是第几页
        /// </summary>
        public int PageIndex
        {
            get;
            private set;
        }

        /// <summary>
        /// 目录类型
        /// </summary>
        public DirType DirType
        {
            get;
            private set;
        }

        #region IEquatable<HistoryDirItem> Members
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != typeof(HistoryDirItem)) return false;
            return Equals((HistoryDirItem)obj);
        }
        public bool Equals(HistoryDirItem other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return Equals(other.ShowName, ShowName) && Equals(other.RealDir, RealDir) && Equals(other.DirType, DirType);
        }
        /// <summary>
        /// Hashes the same three fields that Equals compares, mixing them with the multiplier 397.
        /// The unchecked block lets the products wrap on overflow instead of throwing.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int result = (ShowName != null ? ShowName.GetHashCode() : 0);
                result = (result * 397) ^ (RealDir != null ? RealDir.GetHashCode() : 0);
                result = (result * 397) ^ DirType.GetHashCode();
                return result;
            }
        }
        #endregion

    }

    public class HistoryDirManager
    {

        /// <summary>
        /// History entries in visit order.
        /// </summary>
        private readonly List<HistoryDirItem> _historyList;

        public HistoryDirManager()
        {
            _historyList = new List<HistoryDirItem>();
        }


        /// <summary>
        /// 当前显示的
        /// </summary>
        public string CurrentShowDir
        {
            get;
            private set;
        }


        /// <summary>
        /// Joins the ShowName of each entry from 0 up to the current index with Path.Combine. For
        /// example, "Grade", "Book", "Unit" at index 2 give "Grade\Book\Unit", and an index of -1
        /// gives an empty string.
        /// </summary>
        private string GetCurrentShowDir()
        {
            string result = string.Empty;
            for (int i = 0; i <= _currentIndex; i++)
            {
                result = Path.Combine(result, _historyList[i].ShowName);
            }

            return result;
        }



        private HistoryDirItem _currentDir;

        public HistoryDirItem CurrentDir
        {
            get
            {
                return _currentDir;
            }
            private set
            {
                // The neighbours and the show path are recomputed only when a different reference
                // is assigned, so assigning the same item again does nothing.
                if (!ReferenceEquals(value, _currentDir))
                {
                    _currentDir = value;

                    if (_currentIndex > 0 && _historyList.Count > 1)
                    {
                        PreviousDir = _historyList[_currentIndex - 1];
                    }
                    else
                    {
                        PreviousDir = null;
                    }

                    // NextDir is the entry right after the current index whenever one exists; for
                    // example, index 0 in a three-entry list gives entry 1.
                    if (_currentIndex > -2 && _currentIndex < _historyList.Count - 1)
                    {
                        NextDir = _historyList[_currentIndex + 1];
                    }
                    else
                    {
                        NextDir = null;
                    }

                    CurrentShowDir = GetCurrentShowDir() ;
                }

            }
        }
        public HistoryDirItem PreviousDir
        {
            get;
            private set;
        }
        public HistoryDirItem NextDir
        {
            get;
            private set;
        }

        /// <summary>
        /// -1 means nothing has been pushed yet; the first PushDir makes it 0.
        /// </summary>
        private int _currentIndex = -1;

        public void PushDir(HistoryDirItem historyDirItem)
        {
            if (historyDirItem == null)
            {
                throw new ArgumentNullException("historyDirItem");
            }

            // Going from one book to another, or one unit to another, replaces the current entry
            // instead of adding a level. Forward entries are dropped, the new item takes the current
            // slot, and _currentIndex stays as it is.
            if (CurrentDir != null && ((CurrentDir.RealDir is BookIndex && historyDirItem.RealDir is BookIndex) || (CurrentDir.RealDir is Unit && historyDirItem.RealDir is Unit)))
            {
                // Example: with entries A, B, C and index 1 on book B, pushing book D removes B
                // and C, leaving A, then appends D at index 1.
                _historyList.RemoveRange(_currentIndex, _historyList.Count - _currentIndex);
                _historyList.Add(historyDirItem);
                CurrentDir = historyDirItem;
                return;
            }

            //也全原来的前进和后退的记录
            if (_historyList.Count > _currentIndex + 1)
            {
                // Drops every entry after the current one. For example, four entries at index 1
                // lose entries 2 and 3 before the new item is appended at index 2.
                _historyList.RemoveRange(_currentIndex + 1, _historyList.Count - _currentIndex - 1);
            }

            _historyList.Add(historyDirItem);
            _currentIndex++;
            CurrentDir = historyDirItem;
        }

        /// <summary>
        /// Below index 1 returns null and clears CurrentDir, leaving the root entry in place.
        /// Otherwise the popped entry is removed from its position and the previous entry becomes
        /// current.
        /// </summary>
        public HistoryDirItem PopDir()
        {
            HistoryDirItem result = null;
            if (_currentIndex < 1)
            {
                CurrentDir = null;
            }
            else
            {
                result = _historyList[_currentIndex];
                _historyList.RemoveAt(_currentIndex);
                if (_currentIndex >= 1)
                {
                    // The index is decremented before the lookup, so the entry before the removed
                    // one becomes current. Entries after the removed one shift down and stay
                    // reachable through Next.
                    CurrentDir = _historyList[_currentIndex -= 1];

                }
                else
                {
                    CurrentDir = null;
                }
            }

            return result;
        }

        public HistoryDirItem Previous()
        {
            // At index 0 or below, CurrentDir is cleared but the index stays, so a following Next
            // moves to entry 1, when it exists, rather than back to entry 0.
            if (_currentIndex < 1)
            {
                CurrentDir = null;
            }
            else
            {
                CurrentDir = _historyList[_currentIndex -= 1];
            }

            return CurrentDir;
        }

        public HistoryDirItem Next()
        {
            // True at the last entry (index Count - 1) or with an empty list; CurrentDir is then
            // cleared and the index stays.
            if (_currentIndex > _historyList.Count - 2)
            {
                CurrentDir = null;
            }
            else
            {
                CurrentDir = _historyList[_currentIndex += 1];
            }
            return CurrentDir;
        }

        public void ClearHistory()
        {
            // The list and index are reset before CurrentDir is cleared, so when CurrentDir was
            // set, the setter computes null neighbours and an empty show path.
            _historyList.Clear();
            _currentIndex = -1;
            CurrentDir = null;
        }


        public bool Exist(DirType dirType)
        {
            foreach (var historyDirItem in _historyList)
            {
                if (dirType == historyDirItem.DirType)
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Joins the ShowNames with an em dash, from the first entry up to and including the entry
        /// that is the same reference as CurrentDir; for example, "Grade—Book" when Book is
        /// current. If CurrentDir is null or not in the list, every entry is joined. A single entry
        /// is returned as it is.
        /// </summary>
        public override string ToString()
        {
            string result = string.Empty;
            string joinString = "—";
            var sb = new StringBuilder();
            if (_historyList.Count == 1)
            {
                result = _historyList[0].ShowName;
                return result;
            }
            if (_historyList.Count < 1)
            {
                return string.Empty;
            }

            for (int i = 0, count = _historyList.Count; i < count; i++)
            {
                if (i == 0)
                {
                    sb.Append(_historyList[i].ShowName);
                }
                else
                {
                    sb.Append(joinString);
                    sb.Append(_historyList[i].ShowName);
                }
                if (ReferenceEquals(_historyList[i], CurrentDir))
                {
                    break;
                }
            }

            return sb.ToString();
        }
    }
}
