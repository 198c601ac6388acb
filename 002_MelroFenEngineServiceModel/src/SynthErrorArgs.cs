/*
 * Event arguments that carry a text description of a synthesis error.
 */
using System;

namespace MelroFen.EngineService.Model;

[Serializable]
public class SynthErrorArgs : EventArgs
{

    public String Description { get; set; }
}
