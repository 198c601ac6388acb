/*
 * Serializable struct holding a content string, a word count and a first-word index.
 */
using System;
namespace MelroFen.EngineService.Model.EmbdEval
{
    [Serializable]
    public struct tagSentInfoInChapter
    {
        public string strContent;
        public int nWordCnt;
        public int n1stWordIndex;
    }
}
