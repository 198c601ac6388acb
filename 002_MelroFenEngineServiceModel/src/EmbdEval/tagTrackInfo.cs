/*
 * Serializable struct pairing an ivReadStatus value with a 16-bit (short) word index.
 */
using System;
namespace MelroFen.EngineService.Model.EmbdEval
{
    [Serializable]
    public struct tagTrackInfo
    {
        public ivReadStatus eReadStatus;
        public short nWordIndex;
    }
}
