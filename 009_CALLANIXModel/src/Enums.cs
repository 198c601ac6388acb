/*
 * Enumerations for synthesis granularity, phrase-handling options, input text markup and audio
 * output format; phrase options and audio types use distinct powers of two, so several can be
 * OR-ed into one value.
 */
namespace CALLANIX.Model
{
    public enum EnumSynthType
    {
        Default=0,
        Character =1,
        Word = 2,
        Sentence = 3,
        Passage =4,

        //语音测评
        Evaluate = 1000,

    }
    public enum EnumPhraseOption
    {
        DefaultOption = 0,
        CustomPhrase = 1,
        CustomSentence = 2,
        TextWYSWYG = 4,
        DigitWYSWYG = 8,
        KeepOrder = 16,

    }
    public enum EnumTextType
    {
        PlainText = 0x1,
        CSSML = 0x2,
    }
    public enum EnumAudioType
    {
        
        Wav = 1,                //WAV格式
        WavNoHead = 2,         //无文件头的WAV格式
        Mp3 = 4,                //MP3格式
        Audio22K = 8,           //22 kHz
        Audio44K = 16,         //44 kHz
    }
}
