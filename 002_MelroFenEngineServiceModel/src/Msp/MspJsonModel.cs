using System;
using System.Collections.Generic;

namespace MelroFen.EngineService.Model.Msp;

/// <summary>
/// 讯飞 发音评测的json对象 
/// </summary> 
[Serializable]
public class MspJsonModel
{
    /// <summary>
    /// Wraps the single sentence from the result JSON. This Msp.Sentence shares its name with
    /// MelroFen.EngineService.Model.Sentence, so a file using both namespaces must qualify one.
    /// TxtBegin and TxtEnd are strings and must be parsed before use. WavBegin and WavEnd are
    /// seconds, held as doubles.
    /// </summary>
    public Sentence Sentence { get; set; }
}


/// <summary>
/// 调用SS_GETRESULT获取返回结果中的句子信息
/// </summary>
[Serializable]
public class Sentence
{
    /// <summary>
    /// 输出文本 
    /// </summary>
    public String Hz { get; set; }

    /// <summary>
    /// 单位是秒
    /// </summary>
    public Double WavBegin { get; set; }

    /// <summary>
    ///  单位是秒
    /// </summary>
    public Double WavEnd { get; set; }

    /// <summary>
    /// 在评测文本中的起始位置 
    /// </summary>
    public String TxtBegin { get; set; }

    /// <summary>
    /// 在评测文本中的结束位置 
    /// </summary>
    public String TxtEnd { get; set; }

    /// <summary>
    /// 句子中的词评测结果集
    /// </summary>
    public List<Phrase> Phrase { get; set; }
}


/// <summary>
/// Sentence中的全部的Phrase则是按句子中出现的顺序组成了句子中的词评测结果集。每个Phrase代表了一个词的评测结果，描述了该词的输出文本，
/// 发音，起始位置和终止位置，词性等。可以据此获得词评测专用的评分和文本输出。 
/// </summary>
[Serializable]
public class Phrase
{
    /// <summary>
    /// 输出文本
    /// </summary>
    public String Hz { get; set; }

    /// <summary>
    /// 标准发音的音素序列
    /// </summary>
    public String Py { get; set; }

    /// <summary>
    /// 单位是秒 
    /// </summary>
    public Double WavBegin { get; set; }

    /// <summary>
    /// 单位是秒 
    /// </summary>
    public Double WavEnd { get; set; }

    /// <summary>
    /// 在评测文本中 的起始位置
    /// </summary>
    public String TxtBegin { get; set; }

    /// <summary>
    /// 在评测文本中 的结束位置 
    /// </summary>
    public String TxtEnd { get; set; }
}
