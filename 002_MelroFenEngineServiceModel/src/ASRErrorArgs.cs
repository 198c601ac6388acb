/*
 * Event arguments that carry one free-text Description, settable after construction.
 */
using System;

namespace MelroFen.EngineService.Model;

[Serializable]
public class ASRErrorArgs : EventArgs
{

    public String Description { get; set; }
}
