/*
 * Holds the tones of one sentence in order; the list starts empty and can be replaced, null
 * included.
 */
using System;
using System.Collections.Generic;

namespace MelroFen.EngineService.Model;

[Serializable]
public class Sentence
{
    private IList<Tone> tones;

    public Sentence()
    {
        tones = new List<Tone>();
    }

    public IList<Tone> Tones
    {
        get { return tones; }
        set { tones = value; }
    }
}
