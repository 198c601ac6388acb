/*
 * Base of the event sinks: passed by reference over remoting, with a lease that never expires.
 */
using System;

namespace MelroFen.EngineService.Interface
{
    public class EventSink:MarshalByRefObject
    {
        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
