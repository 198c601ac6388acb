/*
 * Event arguments that wrap an ISEResult together with an AudioHint derived from the result's
 * AudioInfo code.
 */
using System;

namespace MelroFen.EngineService.Model;

[Serializable]
public class ISEResultArgs : EventArgs
{


    const int ISE_ERROR_ENERGY_TOO_LOW = 30137;
    const int ISE_ERROR_TRUNCATED = 30136;

    /// <summary>
    /// Starts with an empty ISEResult; Hint stays None without any check.
    /// </summary>
    public ISEResultArgs()
    {
        detail = new ISEResult();
    }
    /// <summary>
    /// Checks for too-low energy first, then for truncation, otherwise gives None; a null result
    /// leaves the field default None. For example, AudioInfo 30136 gives Truncated.
    /// </summary>
    public ISEResultArgs(ISEResult result)
    {
        Detail = result;
        if (result != null)
        {
            if (result.AudioInfo == ISE_ERROR_ENERGY_TOO_LOW)
            {
                hint = AudioHint.TooLow;
                return;
            }
            if (result.AudioInfo == ISE_ERROR_TRUNCATED)
            {
                hint = AudioHint.Truncated;
                return;
            }

            hint = AudioHint.None;
        }

    }

    private ISEResult detail;

    public ISEResult Detail
    {
        get { return detail; }
        set { detail = value; }
    }

    private AudioHint hint = AudioHint.None;

    public AudioHint Hint
    {
        get { return hint; }
        set { hint = value; }
    }

}
