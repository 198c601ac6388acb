namespace AdvancedCard.WordEval
{
    /// <summary>
    /// 卡片状态: the All* states act on the whole list, the Single* states on the word open in the
    /// comparer.
    /// </summary>
    public enum WordEvalCardState
    {
        AllWordsNormal,
        AllWordsRecording,
        AllStdReadVoicePlaying,
        AllMyReadVoicePlaying,
        AllWordsScoreShow,
        SingleWordNormal,
        SingleWordRecording,
        SingleStdReadVoicePlaying,
        SingleMyReadVoicePlaying,
        SingleWordComparePlaying
    }

    /// <summary>
    /// 单词等级, from the average score: below 60 Bad, below 80 Normal, else Good.
    /// </summary>
    public enum WordsEvalLevel
    {
        None,
        Bad,
        Normal,
        Good
    }

    public enum RecordMode
    {
        RecordAllWords,
        RecordSingleWord
    }
}
