namespace AdvancedCard.CnWordEval
{
    /// <summary>
    /// The All* states act on the whole list, the Single* states on the word open in the comparer.
    /// </summary>
    public enum CardState
    {
        AllWordsNormal,
        AllWordsRecording,
        AllStdReadVoicePlaying,
        AllMyReadVoicePlaying,
        SingleWordNormal,
        SingleWordRecording,
        SingleStdReadVoicePlaying,
        SingleMyReadVoicePlaying,
        SingleWordComparePlaying
    }

    public enum RecordMode
    {
        RecordAllWords,
        RecordSingleWord
    }
}
