/*
 * A paragraph is an ordered list of Model.Sentence objects; the list starts empty, but the setter
 * accepts null.
 */
using System;
using System.Collections.Generic;

namespace MelroFen.EngineService.Model;

[Serializable]
public class Paragraph
{
    private IList<Sentence> sens;

    public Paragraph()
    {
        sens = new List<Sentence>();
    }

    public IList<Sentence> Sentences
    {
        get { return sens; }
        set { sens = value; }
    }
}
