/*
 * Audio and player-thread state enums, plus a struct whose two array fields overlap at offset 0.
 */
using System.Runtime.InteropServices;

namespace EBookLib.NAudioPlayer
{
    public enum AudioState
    {
        Uninitialized = 0, Prepared, Playing, Pausing, Stopped
    }

    public enum PlayerThreadState
    {
        Uninitialized = 0, Prepared, Running, Abort
    }

    [StructLayout(LayoutKind.Explicit)]
    public struct ByteAndFloatsConverter
    {
        /// <summary>
        /// Both fields share one slot, so setting Bytes makes Floats refer to the same array
        /// object.
        /// </summary>
        [FieldOffset(0)]
        public byte[] Bytes;
        [FieldOffset(0)]
        public float[] Floats;
    }
}
