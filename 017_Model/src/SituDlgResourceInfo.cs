/*
 * Holds one line of a situational dialogue: its position, speaking role, text type and a validity
 * flag. Index, Role and TextType raise PropertyChanged with their own names on every assignment,
 * even when the value is unchanged; IsValid raises nothing.
 */
using System;
using System.ComponentModel;
namespace Model
{
	[Serializable]
	public class SituDlgResourceInfo : INotifyPropertyChanged
	{
		private int _Index;
		private StdDlgRole _Role;

		/// <summary>
		/// New items start with TextType None and IsValid true.
		/// </summary>
		private DialogTextType _TextType = DialogTextType.None;
		private bool _IsValid = true;

		public int Index
		{
			get { return _Index; }
			set
			{
				_Index = value;
				if (PropertyChanged != null)
				{
					PropertyChanged(this, new PropertyChangedEventArgs("Index"));
				}
			}
		}

		public StdDlgRole Role
		{
			get { return _Role; }
			set
			{
				_Role = value;
				if (PropertyChanged != null)
				{
					PropertyChanged(this, new PropertyChangedEventArgs("Role"));
				}
			}
		}

		public DialogTextType TextType
		{
			get { return _TextType; }
			set
			{
				_TextType = value;
				if (PropertyChanged != null)
				{
					PropertyChanged(this, new PropertyChangedEventArgs("TextType"));
				}
			}
		}

		public bool IsValid
		{
			get { return _IsValid; }
			set { _IsValid = value; }
		}

		public event PropertyChangedEventHandler PropertyChanged;
	}
}
