/*
 * Immutable event data pairing a SearchState with an optional message; the one-argument
 * constructor leaves Message null.
 */
using System;

namespace NewResourceThumbnail.Event
{
    class ResourceSearchStateChangedEventArgs : EventArgs
    {
        public ResourceSearchStateChangedEventArgs(SearchState state)
            : this(state, null)
        { }
        public ResourceSearchStateChangedEventArgs(SearchState state, string msg)
        {
            this.SearchState = state;
            this.Message = msg;
        }
        public SearchState SearchState { get; private set; }

        public string Message { get; private set; }
    }
}
