/*
 * Top of a score tree: Midi holds song info and paragraphs, each Paragraph holds Model.Sentence
 * objects, and each Sentence holds Tone entries. BeginPos and EndPos are plain floats.
 */
using System;
using System.Collections.Generic;

namespace MelroFen.EngineService.Model;

[Serializable]
public class Midi
{
    private GeneralInfo generalInfo;
    private IList<Paragraph> paragraphs;
    private float beginPos;
    private float endPos;

    /// <summary>
    /// General and Paragraphs start non-null, but their setters accept null, so readers can't rely
    /// on either being set.
    /// </summary>
    public Midi()
    {
        generalInfo = new GeneralInfo();
        paragraphs = new List<Paragraph>();
    }
    public String MidiFile { get; set; } //文件（全路径）
    public GeneralInfo General
    {
        get { return generalInfo; }
        set { generalInfo = value; }
    }

    public IList<Paragraph> Paragraphs
    {
        get { return paragraphs; }
        set { paragraphs = value; }
    }

    public float BeginPos
    {
        get { return beginPos; }
        set { beginPos = value; }
    }

    public float EndPos
    {
        get { return endPos; }
        set { endPos = value; }
    }
}
