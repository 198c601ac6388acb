/*
 * Event arguments that carry one integer, set by the constructor and settable afterwards.
 */
using System;

namespace MelroFen.EngineService.Model;

[Serializable]
public class ValueChangedArgs : EventArgs
{
    public ValueChangedArgs(int value)
    {
        this.Value = value;
    }
    public int Value { get; set; }
}
