/*
 * A timed unit of a sentence: float Begin and End, an integer Pitch, a pronunciation string, and
 * its words, whose list starts empty but can be set to null.
 */
using System;
using System.Collections.Generic;

namespace MelroFen.EngineService.Model;

[Serializable]
public class Tone
{
    public Tone()
    {
        words = new List<String>();
    }

    public float Begin { get; set; }

    public float End { get; set; }
    private IList<String> words;
    public int Pitch { get; set; }
    public String Pronounce { get; set; }

    public IList<String> Word
    {
        get { return words; }
        set { words = value; }
    }
}
