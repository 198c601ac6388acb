/*
 * Settings for one speech synthesis request: the text, speaker, speed, output audio path and two
 * flags; WordsType is a bare integer code.
 */
using System;

namespace MelroFen.EngineService.Model;

[Serializable]
public class SynthParams
{
    public String SynthText { get; set; }

    public VoiceSpeecher Speecher { get; set; }

    public WordSpeed Speed { get; set; }

    public int WordsType { get; set; }

    public String AudioPath { get; set; }

    public bool UseCSSML { get; set; }

    public bool IsPinyinSpelling { get; set; }
}
