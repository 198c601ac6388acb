// Stand-in for the type library of the audio editor ActiveX control (AudioEditor.ocx): the event
// interface and its delegates, as the type library importer gives them. Not the real control.
namespace IAUDIOX2Lib
{
    /// <summary>
    /// The type library importer gives an event interface COM attributes: ComImport, a Guid, the
    /// dispatch interface type and a DispId on each method. This one has none of them, so COM
    /// cannot deliver the control's events through it.
    /// </summary>
    public interface _DiAudioX2Events
    {
        void EndPlay();
        void ChangeSelPos(int a, int b);
        void ChangeShowPos(int a, int b);
        void MouseDown(short a, short b, int c, int d);
        void MouseMove(short a, short b, int c, int d);
        void MouseUp(short a, short b, int c, int d);
        void KeyDown(ref short a, short b);
        void KeyPress(ref short a);
        void KeyUp(ref short a, short b);
        void Message(string a);
        void ProgressIndicator(int a, int b, int c);
        void ValidShowRange(float a, float b);
        void NewDataComing(int a);
        void IsPCM();
        void NewDataEnergy();
        void RightChannelDataComing(ref object a, int b);
    }

    public delegate void _DiAudioX2Events_EndPlayEventHandler();
    public delegate void _DiAudioX2Events_ChangeSelPosEventHandler(int a, int b);
    public delegate void _DiAudioX2Events_ChangeShowPosEventHandler(int a, int b);
    public delegate void _DiAudioX2Events_MouseDownEventHandler(short a, short b, int c, int d);
    public delegate void _DiAudioX2Events_MouseMoveEventHandler(short a, short b, int c, int d);
    public delegate void _DiAudioX2Events_MouseUpEventHandler(short a, short b, int c, int d);
    public delegate void _DiAudioX2Events_KeyDownEventHandler(ref short a, short b);
    public delegate void _DiAudioX2Events_KeyPressEventHandler(ref short a);
    public delegate void _DiAudioX2Events_KeyUpEventHandler(ref short a, short b);
    public delegate void _DiAudioX2Events_MessageEventHandler(string a);
    public delegate void _DiAudioX2Events_ProgressIndicatorEventHandler(int a, int b, int c);
    public delegate void _DiAudioX2Events_ValidShowRangeEventHandler(float a, float b);
    public delegate void _DiAudioX2Events_NewDataComingEventHandler(int a);
    public delegate void _DiAudioX2Events_IsPCMEventHandler();
    public delegate void _DiAudioX2Events_NewDataEnergyEventHandler();
    public delegate void _DiAudioX2Events_RightChannelDataComingEventHandler(ref object a, int b);
}
