/*
 * Turns a raw engine result XML string into an event argument by checking the root element and
 * handing the text to the matching MspEvalResultParser method. A root named Data, an xml_result
 * without a known child, or any other root gives null, which OnEvalResult treats as nothing to
 * report.
 */
using System.Linq;
using MelroFen.EngineService.Model;
using MelroFen.EngineService.Model.EmbdEval;
using System.Xml.Linq;
using System.Xml.XPath;

namespace MelroFen.EmbdEvalService
{
    public class EvalResultConverter
    {
        public static EmbdEvalResultArgs ToEmbdEvalResultArg(string result)
        {
            var doc = XDocument.Parse(result);
            if (doc.Elements().First().Name.ToString() == "Data")
                return null;
            if (doc.Elements().First().Name.ToString() == "xml_result")
            {
                // The children are tested in this order, so read_word wins if several are present.
                if (doc.Element("xml_result").Element("read_word") != null)
                {
                    return MspEvalResultParser.ParseWord(result);
                }
                if (doc.Element("xml_result").Element("read_sentence") != null)
                {
                    return MspEvalResultParser.ParseSentence(result);
                }
                if (doc.Element("xml_result").Element("sentence_imitation") != null)
                {
                    return MspEvalResultParser.ParseImitation(result);
                }
            }
            return null;
        }
    }
}
