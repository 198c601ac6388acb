/*
 * Turns calls on the _DiAudioX2Events interface into calls on plain delegate fields, one field per
 * event method. Each method checks its own field, calls the handler with the same arguments when
 * one is set, and otherwise returns having done nothing. Each instance starts with a cookie of 0
 * and no handlers. Code that holds the instance fills in the handlers it needs and any cookie
 * through the public fields. The fields can be changed at any time, and each call uses whatever is
 * stored at that moment.
 */
using System.Runtime.InteropServices;
namespace IAUDIOX2Lib
{
	//================================================================================
	// Event sink helpers
	// The event interface methods are implemented by a helper object,
//     _DiAudioX2Events_SinkHelper.
	// This object contains delegates, which refer to the final sink that handles
//     events.
	// Events are forwarded to the specified delegate by the helper object interface
//     methods.
	//================================================================================
	
	[ClassInterface(ClassInterfaceType.None)]
	[TypeLibType(TypeLibTypeFlags.FHidden)]
	public  sealed class _DiAudioX2Events_SinkHelper:_DiAudioX2Events
	{
		
		/// <summary>
		/// The constructor sets this to 0, and no method in this class reads it or writes it.
		/// </summary>
		public int m_dwCookie;
		
		public _DiAudioX2Events_EndPlayEventHandler m_EndPlayDelegate;
		/// <summary>
		/// With no handler assigned, the call returns at once and the event is dropped without any
		/// error.
		/// </summary>
		public void EndPlay()
		{
			if ((this.m_EndPlayDelegate != null))
			{

				this.m_EndPlayDelegate();
			}
		}
		
		public _DiAudioX2Events_ChangeSelPosEventHandler m_ChangeSelPosDelegate;
		public void ChangeSelPos(int a, int b)
		{
			if ((this.m_ChangeSelPosDelegate != null))
			{

				this.m_ChangeSelPosDelegate(a, b);
			}
		}
		
		public _DiAudioX2Events_ChangeShowPosEventHandler m_ChangeShowPosDelegate;
		public void ChangeShowPos(int a, int b)
		{
			if ((this.m_ChangeShowPosDelegate != null))
			{

				this.m_ChangeShowPosDelegate(a, b);
			}
		}
		
		public _DiAudioX2Events_MouseDownEventHandler m_MouseDownDelegate;
		/// <summary>
		/// The arguments are passed by value, so if the handler changes them, the caller never sees
		/// the new values.
		/// </summary>
		public void MouseDown(short a, short b, int c, int d)
		{
			if ((this.m_MouseDownDelegate != null))
			{

				this.m_MouseDownDelegate(a, b, c, d);
			}
		}
		
		public _DiAudioX2Events_MouseMoveEventHandler m_MouseMoveDelegate;
		public void MouseMove(short a, short b, int c, int d)
		{
			if ((this.m_MouseMoveDelegate != null))
			{

				this.m_MouseMoveDelegate(a, b, c, d);
			}
		}
		
		public _DiAudioX2Events_MouseUpEventHandler m_MouseUpDelegate;
		public void MouseUp(short a, short b, int c, int d)
		{
			if ((this.m_MouseUpDelegate != null))
			{

				this.m_MouseUpDelegate(a, b, c, d);
			}
		}
		
		public _DiAudioX2Events_KeyDownEventHandler m_KeyDownDelegate;
		/// <summary>
		/// The first argument is passed by ref into the handler, so any value the handler stores in
		/// it goes back to whoever raised the event; the second argument is passed by value.
		/// </summary>
		public void KeyDown(ref short a, short b)
		{
			if ((this.m_KeyDownDelegate != null))
			{

				this.m_KeyDownDelegate(ref a, b);
			}
		}
		
		public _DiAudioX2Events_KeyPressEventHandler m_KeyPressDelegate;
		/// <summary>
		/// Like KeyDown, the handler can replace the value through ref, and the caller sees the new
		/// value after the call returns.
		/// </summary>
		public void KeyPress(ref short a)
		{
			if ((this.m_KeyPressDelegate != null))
			{

				this.m_KeyPressDelegate(ref a);
			}
		}
		
		public _DiAudioX2Events_KeyUpEventHandler m_KeyUpDelegate;
		public void KeyUp(ref short a, short b)
		{
			if ((this.m_KeyUpDelegate != null))
			{

				this.m_KeyUpDelegate(ref a, b);
			}
		}
		
		public _DiAudioX2Events_MessageEventHandler m_MessageDelegate;
		public void Message(string a)
		{
			if ((this.m_MessageDelegate != null))
			{

				this.m_MessageDelegate(a);
			}
		}
		
		public _DiAudioX2Events_ProgressIndicatorEventHandler m_ProgressIndicatorDelegate;
		public void ProgressIndicator(int a, int b, int c)
		{
			if ((this.m_ProgressIndicatorDelegate != null))
			{

				this.m_ProgressIndicatorDelegate(a, b, c);
			}
		}
		
		public _DiAudioX2Events_ValidShowRangeEventHandler m_ValidShowRangeDelegate;
		public void ValidShowRange(float a, float b)
		{
			if ((this.m_ValidShowRangeDelegate != null))
			{

				this.m_ValidShowRangeDelegate(a, b);
			}
		}
		
		public _DiAudioX2Events_NewDataComingEventHandler m_NewDataComingDelegate;
		public void NewDataComing(int a)
		{
			if ((this.m_NewDataComingDelegate != null))
			{

				this.m_NewDataComingDelegate(a);
			}
		}
		
		public _DiAudioX2Events_IsPCMEventHandler m_IsPCMDelegate;
		public void IsPCM()
		{
			if ((this.m_IsPCMDelegate != null))
			{

				this.m_IsPCMDelegate();
			}
		}
		
		public _DiAudioX2Events_NewDataEnergyEventHandler m_NewDataEnergyDelegate;
		public void NewDataEnergy()
		{
			if ((this.m_NewDataEnergyDelegate != null))
			{

				this.m_NewDataEnergyDelegate();
			}
		}
		
		public _DiAudioX2Events_RightChannelDataComingEventHandler m_RightChannelDataComingDelegate;
		/// <summary>
		/// The object is passed by ref, so the handler can put a different object in place of it
		/// and the caller gets that object back; the int is passed by value.
		/// </summary>
		public void RightChannelDataComing(ref object a, int b)
		{
			if ((this.m_RightChannelDataComingDelegate != null))
			{

				this.m_RightChannelDataComingDelegate(ref a, b);
			}
		}
		
		/// <summary>
		/// Because the constructor is internal, only code in this assembly can create an instance,
		/// and it starts with no handlers until the fields are set.
		/// </summary>
		internal _DiAudioX2Events_SinkHelper()
		{
			m_dwCookie = 0;
			m_EndPlayDelegate = null;
			m_ChangeSelPosDelegate = null;
			m_ChangeShowPosDelegate = null;
			m_MouseDownDelegate = null;
			m_MouseMoveDelegate = null;
			m_MouseUpDelegate = null;
			m_KeyDownDelegate = null;
			m_KeyPressDelegate = null;
			m_KeyUpDelegate = null;
			m_MessageDelegate = null;
			m_ProgressIndicatorDelegate = null;
			m_ValidShowRangeDelegate = null;
			m_NewDataComingDelegate = null;
			m_IsPCMDelegate = null;
			m_NewDataEnergyDelegate = null;
			m_RightChannelDataComingDelegate = null;
		}
	}
}
