/*
 * Converts the engine's reference-sentence result into an argument carrying standard pitch and
 * bounds. Unlike EvalResultConverter it does not look at the child element: any xml_result root
 * goes to ParseStdSentence, and a Data root gives null.
 */
using System.Xml.Linq;
using System.Linq;
using MelroFen.EngineService.Model;
using MelroFen.EngineService.Model.EmbdEval;

namespace MelroFen.EmbdEvalService
{
    /// <summary>
    /// 生成句子参考bounds的适配器
    /// </summary>
    public class GenPaperResultConverter
    {
        public static EmbdEvalResultArgs ToEmbdEvalResultArg(string result)
        {
            var doc = XDocument.Parse(result);
            if (doc.Elements().First().Name.ToString() == "Data")
                return null;
            if (doc.Elements().First().Name.ToString() == "xml_result")
            {
                return MspEvalResultParser.ParseStdSentence(result);
            }
            return null;
        }
    }
}
