/*
 * Holds pitch curves and alignment bounds for a standard reference and for the user, kept in four
 * lists of ints and tagBoundInfo. The constructor makes all four lists empty, and the setters can
 * swap any of them, null included.
 */
using System;
using System.Collections.Generic;

namespace MelroFen.EngineService.Model.EmbdEval;

[Serializable]
public class PitchResult
{
    private IList<int> stdPitch;
    private IList<int> userPitch;

    private IList<tagBoundInfo> stdBounds;
    private IList<tagBoundInfo> userBounds;

    public IList<int> StdPitch
    {
        get { return stdPitch; }
        set { stdPitch = value; }
    }

    public IList<int> UserPitch
    {
        get { return userPitch; }
        set { userPitch = value; }
    }

    public IList<tagBoundInfo> StdBounds
    {
        get { return stdBounds; }
        set { stdBounds = value; }
    }

    public IList<tagBoundInfo> UserBounds
    {
        get { return userBounds; }
        set { userBounds = value; }
    }

    public PitchResult()
    {
        stdPitch = new List<int>();
        userPitch = new List<int>();
        stdBounds = new List<tagBoundInfo>();
        userBounds = new List<tagBoundInfo>();
    }

    public void Clear()
    {
        // Empties the current lists in place, so any other holder of the same list object sees it
        // emptied; the null checks cover lists that were set to null.
        stdPitch?.Clear();
        userPitch?.Clear();

        stdBounds?.Clear();
        userBounds?.Clear();
    }
}
