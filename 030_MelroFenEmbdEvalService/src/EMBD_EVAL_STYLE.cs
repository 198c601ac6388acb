using MelroFen.EngineService.Model.EmbdEval;

namespace MelroFen.EmbdEvalService
{
    /// <summary>
    /// Evaluation styles of EmbdEvalEngineParam.nFunctionStyle, the ConstVar values.
    /// </summary>
    public enum EMBD_EVAL_STYLE
    {
        Paragraph = ConstVar.READ_CHAPTER,
        Sentence = ConstVar.READ_SENTENCE,
        ImiSentence = ConstVar.FOLLOW_SENTENCE,
        Word = ConstVar.READ_WORD
    }
}
