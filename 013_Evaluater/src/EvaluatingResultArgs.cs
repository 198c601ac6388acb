/*
 * Bundles an event kind with an evaluation result and tracking info for event handlers.
 */
using System;

namespace Evaluater
{
    [Serializable]
    public class EvaluatingResultArgs : EventArgs
    {
        public EventType EventType { get; set; }
        public EvaluatingResult Result { get; set; }
        public TrackingInfo Tracking { get; set; }
    }
}
