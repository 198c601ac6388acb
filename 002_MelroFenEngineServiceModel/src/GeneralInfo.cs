/*
 * Serializable song metadata: a name, a singer and an integer type code.
 */
using System;

namespace MelroFen.EngineService.Model;

[Serializable]
public class GeneralInfo
{
    public String SongName { get; set; }

    public String Singer { get; set; }

    public int SongType { get; set; }
}
