/*
 * Serializable value type of four integers, including a start position and a length.
 */
using System;
namespace MelroFen.EngineService.Model.EmbdEval
{
    [Serializable]
    public struct tagErrPhoneInfo
    {
        public int nIndex;
        public int nErrInfo;
        public int nBeginPos;
        public int nLen;
    }
}
