/*
 * Holds two settable path strings, a recording file and a grammar file.
 */
using System;

namespace MelroFen.EngineService.Model;

[Serializable]
public class ASRParams
{
    public String RecordFile { get; set; }
    public String GrammarFile { get; set; }
}
